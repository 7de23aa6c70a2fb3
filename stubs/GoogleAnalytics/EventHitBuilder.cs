// Stand-in for the Google Analytics v4 Unity plugin's EventHitBuilder: collects an event's fields for
// GoogleAnalyticsV4.LogEvent. Analytics is not rebuilt here.
public class EventHitBuilder
{
    internal string EventCategory = "";
    internal string EventAction = "";
    internal string EventLabel = "";
    internal long EventValue;

    public EventHitBuilder SetEventCategory(string eventCategory)
    {
        EventCategory = eventCategory;
        return this;
    }

    public EventHitBuilder SetEventAction(string eventAction)
    {
        EventAction = eventAction;
        return this;
    }

    public EventHitBuilder SetEventLabel(string eventLabel)
    {
        EventLabel = eventLabel;
        return this;
    }

    public EventHitBuilder SetEventValue(long eventValue)
    {
        EventValue = eventValue;
        return this;
    }
}
