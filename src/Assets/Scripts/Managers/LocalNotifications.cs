/*
 * Schedules Android local notifications for a heart refill and a retention reminder through one
 * static instance, which is set by the first Init. Init uses the PlayerPrefs entry Day0PushTime to
 * decide whether the reminder may be set. RefreshTimedNotifications and SetHeartsRefilledTimer
 * both go through ScheduleNotification, which cancels any pending notification with the same id
 * before scheduling the new one.
 */
using System;
using Area730.Notifications;
using UnityEngine;

public class LocalNotifications : MonoBehaviour {
	private static LocalNotifications instance;
	/// <summary>
	/// The values double as Android notification ids, so each kind replaces its own earlier
	/// notification.
	/// </summary>
	enum Ids {
		HeartRefill = 100,
		RetentionDay0 = 101
	}

	bool isInEditor = false;

	void Awake(){
		Init ();
	}

	public void Init () {
		if (instance != null) return;

		instance = this;

		// The reminder is allowed on first run and while the stored time is still in the future.
		// Once that time has passed, or if parsing fails and time stays at
		// DateTimeOffset.MinValue, it is not set again.
		if (PlayerPrefs.HasKey("Day0PushTime")) {
			DateTimeOffset time;
			DateTimeOffset.TryParse(PlayerPrefs.GetString("Day0PushTime"), out time);
			if (DateTimeOffset.Now < time) {
				shouldSetDay0Notif = true;
			}
		}
		else {
			shouldSetDay0Notif = true;
		}
	}

    bool WillCancelNotification (Ids notificationId, System.DateTime triggerTime) {
        Debug.Log("LocalNotifications.CancelNotification(): Did not find notification of matching type. Allowing to schedule...");
        return true;
    }
		
	private bool shouldSetDay0Notif = false;

	void ScheduleNotification(TimeSpan delay, Ids notificationId, string message, TimeSpan devDelay = default(TimeSpan)) {

		TimeSpan triggerTime = delay;
		DateTimeOffset trigger = DateTimeOffset.Now + triggerTime;
		string title = "Pop Frenzy: Emoji Movie Game";

		// To make sure we don't display the same type of notification multiple times in the Android notification tray
		LogIt.David("LocalNotifications.ScheduleNotification(): Cancelling scheduled notification of type: " + notificationId);
		AndroidNotifications.cancelNotification ((int)notificationId);

		NotificationBuilder builder = new NotificationBuilder ((int)notificationId, title, message);
		builder.setDelay(trigger - DateTimeOffset.Now);
		builder.setAutoCancel (true);
		builder.setId ((int)notificationId);
		if (!isInEditor) {
			AndroidNotifications.scheduleNotification (builder.build ());
		}
		PlayerPrefs.SetString (GetNotePrefsKey (message), notificationId.ToString ());
		LogIt.David("LocalNotifications.ScheduleNotification(): Scheduled notification of type: " + notificationId + " to fire at: " + trigger);
		
	}

	/// <summary>
	/// Keys on the first ten characters of the body, so a message shorter than ten characters makes
	/// Substring throw ArgumentOutOfRangeException.
	/// </summary>
	string GetNotePrefsKey(string noteBody) {
		return "notif_" + noteBody.Substring (0, 10);
	}

	/// <summary>
	/// Needs Init to have run, because instance is dereferenced with no null check. Each call made
	/// while the reminder is allowed moves it to three hours from now and stores that time.
	/// </summary>
	public static void RefreshTimedNotifications () {
		
		if (instance.shouldSetDay0Notif) {
			// 3 Hours from now
			DateTimeOffset retentionTime = DateTimeOffset.Now.AddHours (3);
			PlayerPrefs.SetString ("Day0PushTime", retentionTime.ToString ());
			TimeSpan retentionDelay = new TimeSpan (3, 0, 0);
			string retentionMessage = "Hi-5 is ready, are you? Show off your skills!";
			TimeSpan retentionDevDelay = new TimeSpan (0, 15, 0);
			instance.ScheduleNotification (retentionDelay, Ids.RetentionDay0, retentionMessage, retentionDevDelay);
		}
	}

	public static void SetHeartsRefilledTimer (DateTimeOffset startTime, int amountToRefill) {
		string heartMessage = "All heart slots are full, it's time to return to Textopolis!";
		// Ten minutes for each missing heart slot
		int remaining = 10 * amountToRefill;
		DateTimeOffset fullRefillTime = startTime.AddMinutes((double)remaining);
		TimeSpan refillDelay = fullRefillTime - DateTimeOffset.Now;
		instance.ScheduleNotification (refillDelay, Ids.HeartRefill, heartMessage);
	}
}
