using System;

/// <summary>
/// Marks a method that the editor offers as a button.
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
public class ExposeMethodInEditor : Attribute
{
}
