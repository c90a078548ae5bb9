/*
 * Sends game analytics events through Firebase Analytics and echoes each one to the Unity console.
 * Each level method sends a training_ prefixed event with info.num for training levels. Otherwise
 * it sends the unprefixed event with info.id. Either value goes under the level_id parameter.
 */
using UnityEngine;
using Firebase;
using Firebase.Analytics;

public class FirebaseManager
{
	public static void Init()
	{
		// Turns collection on, sets a fixed sign-up method property, uses the device's unique
		// identifier as the user id and logs a login event.
		FirebaseAnalytics.SetAnalyticsCollectionEnabled(true);

		FirebaseAnalytics.SetUserProperty(FirebaseAnalytics.UserPropertySignUpMethod, "Google");
		FirebaseAnalytics.SetUserId(SystemInfo.deviceUniqueIdentifier);
		FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventLogin);
	}

	public static void FireLevelStarted(LevelInfo info)
	{
		if (info.isTraining)
		{
			Debug.Log("Fire: training_level_started, level_id = " + info.num);
			FirebaseAnalytics.LogEvent("training_level_started", "level_id", info.num);
		}
		else
		{
			Debug.Log("Fire: level_started, level_id = " + info.id);
			FirebaseAnalytics.LogEvent("level_started", "level_id", info.id);
		}
	}

	public static void FireLevelCompleted(LevelInfo info)
	{
		if (info.isTraining)
		{
			Debug.Log("Fire: training_level_completed, level_id = " + info.num);
			FirebaseAnalytics.LogEvent("training_level_completed", "level_id", info.num);
		}
		else
		{
			Debug.Log("Fire: level_completed, level_id = " + info.id);
			FirebaseAnalytics.LogEvent("level_completed", "level_id", info.id);
		}
	}

	public static void FireHintUsed(LevelInfo info)
	{
		if (info.isTraining)
		{
			Debug.Log("Fire: training_hint_used, level_id = " + info.num);
			FirebaseAnalytics.LogEvent("training_hint_used", "level_id", info.num);
		}
		else
		{
			Debug.Log("Fire: hint_used, level_id = " + info.id);
			FirebaseAnalytics.LogEvent("hint_used", "level_id", info.id);
		}
	}

	public static void FireClearPressed(LevelInfo info)
	{
		if (info.isTraining)
		{
			Debug.Log("Fire: training_clear_pressed, level_id = " + info.num);
			FirebaseAnalytics.LogEvent("training_clear_pressed", "level_id", info.num);
		}
		else
		{
			Debug.Log("Fire: clear_pressed, level_id = " + info.id);
			FirebaseAnalytics.LogEvent("clear_pressed", "level_id", info.id);
		}
	}

	public static void FireLevelDuration(LevelInfo info, int seconds)
	{
		if (info.isTraining)
		{
			Debug.Log("Fire: training_level_duration, level_id = " + info.num + ", seconds = " + seconds);
			// Parameter objects let level_id and seconds travel together in one event.
			FirebaseAnalytics.LogEvent("training_level_duration", new Parameter("level_id", info.num), new Parameter("seconds", seconds));
		}
		else
		{
			Debug.Log("Fire: level_duration, level_id = " + info.id + ", seconds = " + seconds);
			FirebaseAnalytics.LogEvent("level_duration", new Parameter("level_id", info.id), new Parameter("seconds", seconds));
		}
	}
}
