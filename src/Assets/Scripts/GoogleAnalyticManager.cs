/*
 * Reports each analytics event by writing its category and label to the log.
 */
using UnityEngine;

public class GoogleAnalyticManager : Singleton<GoogleAnalyticManager>
{
    public void ReportEvent(EventCategory category, string label)
    {
        Debug.Log("ANALYTICS EVENT " + category + ": " + label);
    }
}
