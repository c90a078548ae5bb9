// Stand-in for the Firebase Analytics service: prints each call and event as one line.
using System;

namespace Firebase.Analytics
{
	public class Parameter
	{
		internal string text;

		public Parameter(string name, long value)
		{
			text = name + "=" + value;
		}
	}

	public static class FirebaseAnalytics
	{
		public const string EventLogin = "login";
		public const string UserPropertySignUpMethod = "sign_up_method";

		public static void SetAnalyticsCollectionEnabled(bool enabled)
		{
			// Only prints here: later events still print, while Firebase Analytics stops
			// collecting once collection is disabled.
			Console.WriteLine("Analytics: collection " + (enabled ? "enabled" : "disabled"));
		}

		public static void SetUserProperty(string name, string property)
		{
			Console.WriteLine("Analytics: user property " + name + "=" + property);
		}

		public static void SetUserId(string userId)
		{
			Console.WriteLine("Analytics: user id " + userId);
		}

		public static void LogEvent(string name, string parameterName, int parameterValue)
		{
			Console.WriteLine("Analytics: event " + name + " " + parameterName + "=" + parameterValue);
		}

		public static void LogEvent(string name, params Parameter[] parameters)
		{
			string line = "Analytics: event " + name;
			foreach (Parameter p in parameters)
				line += " " + p.text;
			Console.WriteLine(line);
		}
	}
}
