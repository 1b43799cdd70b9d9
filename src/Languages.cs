/*
 * Supported language codes, where en is zero and so the default.
 */
using UnityEngine;

public enum Languages
{
	en,
	ru,
	de,
}
