/*
 * Polls for a WorldScreenController, searching once per frequency seconds, then runs the callback
 * once with it and destroys itself; NewFireWhenExists creates the poller on a GameObject kept
 * across scene loads so it can wait through a scene change.
 */
using UnityEngine;
using System;

using QuameVio.Emoji;

public class FireWhenExists : MonoBehaviour {

    public float frequency = 1f;

    private QuameVio.Emoji.WorldScreenController target;

    public Action<QuameVio.Emoji.WorldScreenController> callback;

    private float nextCheck;
	
    private void Update()
    {
        // nextCheck starts at 0, so the first search happens on the first Update.
        if (Time.time > nextCheck)
        {
            target = FindObjectOfType<QuameVio.Emoji.WorldScreenController>();
            nextCheck = Time.time + frequency;
        }

        if (target != null)
        {
            callback(target);
            Destroy(this.gameObject);
        }
    }

    public static void NewFireWhenExists(Action<QuameVio.Emoji.WorldScreenController> call, float delay = 1f)
    {
        GameObject g = new GameObject();
        var c = g.AddComponent<FireWhenExists>();
        c.callback = call;
        c.frequency = delay;
        DontDestroyOnLoad(g);
    }
}
