// Stand-in for Unity's Android bridge (AndroidJNI, AndroidJavaObject, AndroidJavaClass,
// AndroidJavaRunnable) and for the two Java classes the game reaches through it: the game's native
// helper class (alerts, notifications, toasts, the rotation lock) and UnityPlayer's current activity.
// An alert opens through Host.ShowAlert; the button pressed reaches the game as UnitySendMessage does,
// GameObject.Find(objectName).SendMessage(methodName, ""). Notifications and toasts are recorded.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public delegate void AndroidJavaRunnable();

	public static class AndroidJNI
	{
		public static int AttachCurrentThread() { return 0; }
	}

	public class AndroidJavaException : Exception
	{
		public AndroidJavaException(string message) : base(message) { }
	}

	public class AndroidJavaObject
	{
		protected readonly string className;

		public AndroidJavaObject(string className) { this.className = className; }

		/// <summary>The activity's runOnUiThread runs the runnable; the stand-in has one thread.</summary>
		public void Call(string methodName, params object[] args)
		{
			if (className == "android.app.Activity" && methodName == "runOnUiThread" && args.Length == 1 && args[0] is AndroidJavaRunnable)
				((AndroidJavaRunnable)args[0])();
			else
				throw new AndroidJavaException("java.lang.NoSuchMethodError: " + className + "." + methodName);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		const string UnityPlayer = "com.unity3d.player.UnityPlayer";
		const string Bridge = "com.fennefen.androidnative.Bridge";

		/// <summary>A notification the helper class was asked to post.</summary>
		public sealed class Notification
		{
			public readonly string title, message, icon;
			public readonly DateTime due;
			public Notification(string title, string message, DateTime due, string icon) { this.title = title; this.message = message; this.due = due; this.icon = icon; }
			public override string ToString() { return "\"" + title + "\" " + message + " at " + due.ToString("u") + " (" + icon + ")"; }
		}

		/// <summary>Posted notifications: waiting until their time, then shown in the tray until cleared.</summary>
		public static readonly List<Notification> Notifications = new List<Notification>();
		public static readonly List<string> Toasts = new List<string>();
		/// <summary>The device's rotation lock setting, read by the helper's IsRotationLocked.</summary>
		public static bool RotationLocked;

		static readonly List<Host.Alert> shown = new List<Host.Alert>();

		internal static void Reset()
		{
			Notifications.Clear();
			Toasts.Clear();
			shown.Clear();
			RotationLocked = false;
		}

		public AndroidJavaClass(string className) : base(className)
		{
			if (className != UnityPlayer && className != Bridge)
				throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);
		}

		public T GetStatic<T>(string fieldName)
		{
			if (className == UnityPlayer && fieldName == "currentActivity" && typeof(T) == typeof(AndroidJavaObject))
				return (T)(object)new AndroidJavaObject("android.app.Activity");
			throw new AndroidJavaException("java.lang.NoSuchFieldError: " + className + "." + fieldName);
		}

		public T CallStatic<T>(string methodName, params object[] args)
		{
			if (className == Bridge && methodName == "IsRotationLocked" && typeof(T) == typeof(bool))
				return (T)(object)RotationLocked;
			throw new AndroidJavaException("java.lang.NoSuchMethodError: " + className + "." + methodName);
		}

		public void CallStatic(string methodName, params object[] args)
		{
			string[] a = args.Select(x => x == null ? "" : Convert.ToString(x, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
			switch (className == Bridge ? methodName + "/" + a.Length : "")
			{
			case "ShowAlertView/5":
				Show(a[0], a[1], new[] { a[2] }, i => UnitySendMessage(a[3], a[4], ""));
				break;
			case "ShowYesNoPopup/7":
				Show(a[0], a[1], new[] { a[2], a[3] }, i => UnitySendMessage(a[4], i == 0 ? a[5] : a[6], ""));
				break;
			case "DismissLastPopup/0":
				Host.Alert last = shown.LastOrDefault(x => Host.Alerts.Contains(x));
				if (last != null) Host.Alerts.Remove(last);
				break;
			case "SendNotification/4":
				Notifications.Add(new Notification(a[0], a[1], DateTime.Now.AddMilliseconds((long)args[2]), a[3]));
				break;
			case "CancelAllLocalNotifications/0":
				Notifications.RemoveAll(n => n.due > DateTime.Now);
				break;
			case "ClearLocalNotifications/0":
				Notifications.RemoveAll(n => n.due <= DateTime.Now);
				break;
			case "ShowToast/1":
				Toasts.Add(a[0]);
				break;
			case "TestUnityMessage/3":
				UnitySendMessage(a[0], a[1], a[2]);
				break;
			case "SendMessageToHandler/0":
				break;
			default:
				throw new AndroidJavaException("java.lang.NoSuchMethodError: " + className + "." + methodName);
			}
		}

		static void Show(string title, string message, string[] buttons, Action<int> answer)
		{
			Host.Alert alert = new Host.Alert(title, message, buttons, answer);
			shown.Add(alert);
			Host.ShowAlert(alert);
		}

		/// <summary>UnitySendMessage: an empty object or method name sends nothing.</summary>
		static void UnitySendMessage(string objectName, string methodName, string message)
		{
			if (objectName.Length == 0 || methodName.Length == 0) return;
			GameObject target = GameObject.Find(objectName);
			if (target == null) Debug.LogWarning("UnitySendMessage: no object named " + objectName);
			else target.SendMessage(methodName, message);
		}
	}
}
