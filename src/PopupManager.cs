/// <summary>
/// popup &amp; notification manager. Contain many methods that relate to
/// showing pop up box and sending notification/controling it
/// </summary>
using UnityEngine;
using System;

public class PopupManager
{
    public static void ShowAlertView(string title, string message, string okText, Action okCallback = null)
    {
#if UNITY_ANDROID
        AndroidJavaClass ajc = new AndroidJavaClass("com.fennefen.androidnative.Bridge");

        object[] args = new object[5];
        args[0] = title;
        args[1] = message;
        args[2] = okText;

        // The answer comes back by object name, so only a MonoBehaviour's method can be called back.
        if (okCallback != null && okCallback.Target is MonoBehaviour)
        {
            var target = okCallback.Target as MonoBehaviour;
            args[3] = target.gameObject.name;
            args[4] = okCallback.Method.Name;
        }
        else
        {
            args[3] = string.Empty;
            args[4] = string.Empty;
        }

		AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		
		currentActivity.Call("runOnUiThread",  new AndroidJavaRunnable(() => {
			ajc.CallStatic("ShowAlertView", args);
		}));
#endif
	}
	
		
    public static void ShowYesNoPopup(string title, string message, string okText, string cancelText, Action okCallback = null, Action cancelCallback = null)
    {
#if UNITY_ANDROID
        AndroidJavaClass ajc = new AndroidJavaClass("com.fennefen.androidnative.Bridge");

        object[] args = new object[7];
        args[0] = title;
        args[1] = message;
        args[2] = okText;
        args[3] = cancelText;

        if (okCallback != null && okCallback.Target is MonoBehaviour)
        {
            var target = okCallback.Target as MonoBehaviour;
            args[4] = target.gameObject.name;
            args[5] = okCallback.Method.Name;

            if (cancelCallback != null)
                args[6] = cancelCallback.Method.Name;
            else
                args[6] = string.Empty;
        }
        else if (cancelCallback != null && cancelCallback.Target is MonoBehaviour)
        {
            args[4] = (cancelCallback.Target as MonoBehaviour).gameObject.name;
            args[5] = string.Empty;
            args[6] = cancelCallback.Method.Name;
        }
        else
        {
            args[4] = string.Empty;
            args[5] = string.Empty;
            args[6] = string.Empty;
        }

        AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		
        currentActivity.Call("runOnUiThread",  new AndroidJavaRunnable(() => {
            ajc.CallStatic("ShowYesNoPopup", args);
        }));
#endif
    }

    public static void DismissLastPopup()
    {
#if UNITY_ANDROID
        //Android Only
        AndroidJavaClass ajc = new AndroidJavaClass("com.fennefen.androidnative.Bridge");
        ajc.CallStatic("DismissLastPopup");
#endif
    }

    public static void SendNotification(string title, string message, DateTime time)
    {
#if UNITY_ANDROID
        string icon = "icon24";
        if (Screen.dpi > 200)
        {
            icon = "icon36";
        }
        if (Screen.dpi > 300)
        {
            icon = "icon48";
        }
        if (Screen.dpi > 450)
        {
            icon = "icon72";
        }
        if (Screen.dpi > 600)
        {
            icon = "icon96";
        }

        AndroidJavaClass ajc = new AndroidJavaClass("com.fennefen.androidnative.Bridge");
        object[] args = new object[4];
        args[0] = title;
        args[1] = message;
        args[2] = (long)time.Subtract(System.DateTime.Now).TotalMilliseconds;
        args[3] = icon;

        ajc.CallStatic("SendNotification", args);
#endif
    }

    public static void CancelAllLocalNotifications()
    {
#if UNITY_ANDROID
        AndroidJavaClass ajc = new AndroidJavaClass("com.fennefen.androidnative.Bridge");
        ajc.CallStatic("CancelAllLocalNotifications");
#endif
    }


	
	public static void ClearLocalNotifications() {
		#if UNITY_ANDROID
		AndroidJavaClass ajc = new AndroidJavaClass("com.fennefen.androidnative.Bridge");
		ajc.CallStatic("ClearLocalNotifications");
		#endif
	}

    public static void ShowToast(string message)
    {
#if UNITY_ANDROID
        AndroidJavaClass ajc = new AndroidJavaClass("com.fennefen.androidnative.Bridge");
        object[] args = new object[1];
        args[0] = message;
		
        AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		
        currentActivity.Call("runOnUiThread",  new AndroidJavaRunnable(() => {
            ajc.CallStatic("ShowToast", args);
        }));
#endif
    }

    public static void TestSendMessage(string objName, string methodName, string paramText)
    {
#if UNITY_ANDROID
        object[] args = new object[3];
        args[0] = objName;
        args[1] = methodName;
        args[2] = paramText;

        AndroidJavaClass ajc = new AndroidJavaClass("com.fennefen.androidnative.Bridge");
        ajc.CallStatic("TestUnityMessage", args);
#endif
    }

    public static bool IsRotationLocked()
    {
#if UNITY_ANDROID
        AndroidJavaClass ajc = new AndroidJavaClass("com.fennefen.androidnative.Bridge");
        bool isLocked = ajc.CallStatic<bool>("IsRotationLocked");
		
        return isLocked;
#else
        return true;
#endif
    }
    
    public static void SendMessageToHandler()
    {
#if UNITY_ANDROID
        AndroidJavaClass ajc = new AndroidJavaClass("com.fennefen.androidnative.Bridge");
        ajc.CallStatic("SendMessageToHandler");
#endif
    }
}
