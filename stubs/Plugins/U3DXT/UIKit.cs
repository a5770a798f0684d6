// Stand-in for the U3DXT iOS plugin's UIKit alert (U3DXT.iOS.Native.UIKit.UIAlertView and its
// delegate). Show opens the alert through Host.ShowAlert: the cancel button is button 0, the other
// buttons follow; the button the host presses reaches the delegate's DidDismissWithButtonIndex.
using System.Collections.Generic;
using U3DXT.iOS.Native.Foundation;
using UnityEngine;

namespace U3DXT.iOS.Native.UIKit
{
	public class UIAlertViewDelegate : NSObject
	{
		/// <summary>The system dismissed the alert without a button press (never in the stand-in).</summary>
		public virtual void Cancel(UIAlertView alertView) { }
		public virtual void DidDismissWithButtonIndex(UIAlertView alertView, int buttonIndex) { }
	}

	public class UIAlertView : NSObject
	{
		readonly string title, message;
		readonly UIAlertViewDelegate del;
		readonly List<string> buttons = new List<string>();

		public UIAlertView(string title, string message, UIAlertViewDelegate del, string cancelButtonTitle, params string[] otherButtonTitles)
		{
			this.title = title;
			this.message = message;
			this.del = del;
			if (cancelButtonTitle != null) buttons.Add(cancelButtonTitle);
			buttons.AddRange(otherButtonTitles);
		}

		public void Show()
		{
			Host.ShowAlert(new Host.Alert(title, message, buttons.ToArray(), i => { if (del != null) del.DidDismissWithButtonIndex(this, i); }));
		}
	}
}
