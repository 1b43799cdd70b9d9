/// <summary>
/// Window layers
/// </summary>
public enum WindowLayer
{
	/// <summary>
	/// Draws on top of the canvas, does not lock canvas
	/// </summary>
	Canvas,

	/// <summary>
	/// Draws on top of the canvas, locks it from input if opened
	/// </summary>
	Popup
}
