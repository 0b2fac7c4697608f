/*
 * Tracks internet reachability by downloading a page chosen at random from a list of public sites
 * with Unity's WWW, counting an empty error as connected. After InitService, Loop runs a check,
 * waits 30 seconds after it finishes and repeats, updating HasConnection each time.
 * ForceInternetCheckNow runs an extra check alongside that also updates HasConnection and passes
 * the result to its callback.
 */
using QuameVio.ServerService;
using UnityEngine;
using System.Collections;
using System;

public class InternetChecker : MonoBehaviour, IService, IAutoInitService {

    private bool m_hasConnection = false;
    
    private string[] m_urlList = { "http://www.yahoo.com/", "http://www.msn.com/", "http://www.facebook.com/", "http://www.twitter.com/",
                                   "http://www.instagram.com/", "http://www.nintendo.com/", "http://www.google.com/", "http://www.sony.com/",
                                   "http://www.walmart.com/", "http://www.playstation.com/", "http://www.xbox.com/", "http://www.intel.com/",
                                   "http://www.amd.com/", "http://www.mlb.com/", "http://www.nfl.com/", "http://www.nhl.com/", "http://www.nba.com/",
                                   "http://www.nascar.com/", "http://www.amazon.com/", "http://www.weather.com/", "http://www.apple.com/",
                                   "http://www.ford.com/", "http://www.cadillac.com/", "http://www.budweiser.com/",
                                   "http://www.target.com", "http://www.walmart.com", "http://www.samsclub.com/"};
    
    private const float checkInterval = 30.0f;

    public void InitService () {
        StartCoroutine(Loop());
    }

    public bool HasConnection {
        get { return m_hasConnection; }
        // Writable from outside, but the next check overwrites it.
        set { m_hasConnection = value; }
    }
    
    public void ForceInternetCheckNow(Action<bool> callback)
    {
        StartCoroutine(PingAWebsite(callback));
    }

    private IEnumerator Loop() {
        while (true) {
            yield return StartCoroutine(PingAWebsite ());
            yield return new WaitForSeconds(checkInterval);
        }
    }

    private IEnumerator PingAWebsite(Action<bool> callback = null)
    {
        // The integer Random.Range excludes its upper bound, so every list index can come up.
        string uriToCheck = m_urlList[UnityEngine.Random.Range(0, m_urlList.Length)];
        WWW www = new WWW(uriToCheck);
        yield return www;

        if (string.IsNullOrEmpty(www.error)) {
            HasConnection = true;
            if (callback != null) callback(true);
        }
        else {
            LogIt.Warn (this, "InternetChecker is setting HasConnection to false. uriToCheck: " + uriToCheck + " and error: " + www.error);
            HasConnection = false;
            if (callback != null) callback(false);
        }
    }

    /// <summary>
    /// Pausing stops every coroutine here, forced checks included, so their callbacks never run;
    /// resuming restarts Loop with a fresh check.
    /// </summary>
    private void OnApplicationPause (bool paused) {
        if (paused) {
            StopAllCoroutines ();
        }
        else {
            StopAllCoroutines ();
            StartCoroutine (Loop ());
        }
    }
}
