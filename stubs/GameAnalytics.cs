// Stand-in for the GameAnalytics SDK, an analytics service that is not rebuilt here: a design event
// is written to the log instead of being sent.
using UnityEngine;

public class GA
{
    public static readonly GA_API API = new GA_API();
}

public class GA_API
{
    public readonly GA_Design Design = new GA_Design();
}

public class GA_Design
{
    public void NewEvent(string eventName, float eventValue) => Debug.Log("GA design event " + eventName + " " + eventValue);
}
