/*
 * Type tags for binary JSON nodes; numbering starts at 1, so 0 matches no tag.
 */
namespace UTNotifications
{
	public enum JSONBinaryTag
	{
		Array = 1,
		Class = 2,
		Value = 3,
		IntValue = 4,
		DoubleValue = 5,
		BoolValue = 6,
		FloatValue = 7
	}
}
