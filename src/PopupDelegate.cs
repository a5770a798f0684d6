using U3DXT.iOS.Native.UIKit;

/// <summary>
/// The delegate of the iOS alerts GameManager opens: the action given for the button pressed runs
/// when the alert is dismissed (button 0 is the alert's cancel button). A null action does nothing.
/// </summary>
public class PopupDelegate : UIAlertViewDelegate
{
	System.Action[] m_buttonActions;
	
	public PopupDelegate(params System.Action[] buttonActions)
	{
		m_buttonActions = buttonActions;
	}
	
	public override void DidDismissWithButtonIndex(UIAlertView alertView, int buttonIndex)
	{
		if (buttonIndex >= 0 && buttonIndex < m_buttonActions.Length && m_buttonActions[buttonIndex] != null)
		{
			m_buttonActions[buttonIndex]();
		}
	}
}
