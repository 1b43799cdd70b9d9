/// <summary>
/// Wraps one named analytics event with at most one typed payload (none, string, int or float), and
/// the constructor used fixes which kind it is. The value property renders that payload as text,
/// and analyticsNameValue joins it to the name; the analytics wrappers send that joined string as
/// the event identifier.
/// </summary>
public class AnalyticsEvent
{
	public AnalyticsEvent(string eventName)
	{
		EventName = eventName;
		EventType = EEventyType.None;
	}
	
	public AnalyticsEvent(string eventName, string stringValue)
	{
		EventName = eventName;
		StringValue = stringValue;
		EventType = EEventyType.String;
	}

	public AnalyticsEvent(string eventName,int intValue)
	{
		EventName = eventName;
		IntValue = intValue;
		EventType = EEventyType.Int;
	}

	public AnalyticsEvent(string eventName,float floatValue)
	{
		EventName = eventName;
		FloatValue = floatValue;
		EventType = EEventyType.Float;
	}

	public string EventName{get;private set;}
	public string StringValue{get;private set;}
	public int IntValue{get;private set;}
	public float FloatValue{get;private set;}
	public EEventyType EventType{get;private set;}

    public string value
    {
        get
        {
            switch (EventType)
            {
                case EEventyType.None:
                    return string.Empty;
                case EEventyType.String:
                    return StringValue;
                case EEventyType.Int:
                    return IntValue.ToString();
                case EEventyType.Float:
                    // Uses one decimal place in the current culture, so 3.14f renders as "3.1" and
                    // may use a comma as separator.
                    return FloatValue.ToString("F1");
                default:
                    // Reached only for an EventType value outside the four listed cases.
                    return "wrong event";
            }
        }
    }

    public string analyticsNameValue
    {
        get
        {
            string result = null;
            // A None event, or a String event with null or empty text, reports only its name;
            // otherwise name and value are joined, e.g. "level" with int 3 gives "level_3".
            if (string.IsNullOrEmpty(value))
            {
                result = EventName;
            }
            else
            {
                result = EventName + "_" + value;
            }
            return result;
        }
    }
}
