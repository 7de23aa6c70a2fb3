// Stand-in for the Google Analytics v4 Unity plugin's GoogleAnalyticsV4 component. Analytics is not
// rebuilt here: nothing goes over the network; every call is recorded as one line in Hits, for tests.
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
    // Stand-in only: what the game told analytics, oldest first, e.g. "event UI/OpenApp/IsByNotification/0".
    public static readonly List<string> Hits = new List<string>();

    static GoogleAnalyticsV4()
    {
        Engine.Resetting += () => Hits.Clear();
    }

    public void StartSession()
    {
        Hits.Add("session start");
    }

    public void StopSession()
    {
        Hits.Add("session stop");
    }

    public void LogScreen(string title)
    {
        Hits.Add("screen " + title);
    }

    public void LogException(string exceptionDescription, bool isFatal)
    {
        Hits.Add("exception " + (isFatal ? "fatal " : "") + exceptionDescription);
    }

    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
    {
        Hits.Add("event " + eventCategory + "/" + eventAction + "/" + eventLabel + "/" + value);
    }

    public void LogEvent(EventHitBuilder builder)
    {
        LogEvent(builder.EventCategory, builder.EventAction, builder.EventLabel, builder.EventValue);
    }

    public void LogItem(string transID, string name, string sku, string category, double price, long quantity)
    {
        Hits.Add("item " + transID + "/" + name + "/" + sku + "/" + category + "/" + price + "/" + quantity);
    }

    public void LogTransaction(string transID, string affiliation, double revenue, double tax, double shipping)
    {
        Hits.Add("transaction " + transID + "/" + affiliation + "/" + revenue + "/" + tax + "/" + shipping);
    }
}
