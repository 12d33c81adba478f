// Stand-in for the Google Analytics plug-in: sends nothing, prints a line for each hit it would send.
using UnityEngine;

/// <summary>
/// Holds no tracking settings or session state; every call only writes one Debug.Log line.
/// </summary>
public class GoogleAnalyticsV4 : MonoBehaviour
{
    static void Send(string hit) { Debug.Log("GoogleAnalyticsV4 would send " + hit); }

    public void StartSession() { Send("session start"); }
    public void StopSession() { Send("session end"); }
    public void LogScreen(string title) { Send("screen " + title); }
    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value = 0) { Send("event " + eventCategory + "/" + eventAction + ": " + eventLabel + " (" + value + ")"); }
    public void LogTiming(string timingCategory, long timingInterval, string timingName, string timingLabel) { Send("timing " + timingCategory + " " + timingInterval + " " + timingName + ": " + timingLabel); }
    public void LogException(string exceptionDescription, bool isFatal) { Send("exception " + (isFatal ? "fatal " : "") + exceptionDescription); }
}
