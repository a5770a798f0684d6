/*
 * Draws an immediate-mode test panel for the Facebook social integration and routes every action
 * to SocialManager. OnGUI picks one of three layouts from SocialManager's state. Before Facebook
 * is initialized it shows setup controls (INIT and XML loading). Once initialized but unconnected
 * it shows a single CONNECT button. Once connected, or whenever LoadFromXML is set, it shows the
 * full panel with profile, actions and a scrolling friend list. The public callback methods are
 * handed to SocialManager as completion delegates and only write a tagged line to its log, which
 * the bottom panel shows through LogString.
 */
using UnityEngine;

using System.Collections.Generic;
    
public class SocialTestUI : MonoBehaviour
{
	public GUIStyle m_guiSkin;
    public bool m_loadFromXML = false;

	public SocialPublishData m_publishData;
	
	/// <summary>
	/// Row height and the gap between rows and around the edges, in pixels; every rectangle in
	/// OnGUI is derived from these two values.
	/// </summary>
	public float m_lineHeight = 20;
	public float m_margin = 5;
	
	/// <summary>
	/// Scroll offsets kept between OnGUI calls; BeginScrollView returns the new offset, which must
	/// be stored back or the view snaps to the top every frame.
	/// </summary>
	private Vector2 friendsScrollPos = Vector2.zero;

	private Vector2 logScrollPos = Vector2.zero;

	/// <summary>
	/// Completion delegate for Connect; like the other callbacks below, it only logs, tagging the
	/// social type.
	/// </summary>
	public void ConnectSuccess(SocialType type)
	{
		SocialManager.Instance.Log("SocialTestGUI ConnectSuccessCB " + type);
	}
	
	public void ConnectFail(SocialType type, string text)
	{
		SocialManager.Instance.Log("SocialTestGUI ConnectFailCB " + type + "\n" + text);
	}

	public void PublishSuccess(bool cancelled)
	{
		SocialManager.Instance.Log("SocialTestGUI PublishSuccessCB" + (cancelled ? " User cancelled" : string.Empty));
	}

	public void PublishFail(string text)
	{
		SocialManager.Instance.Log("SocialTestGUI PublishFailCB " + text);
	}

	/// <summary>
	/// The friend list passed in is not shown.
	/// </summary>
	public void RequestSuccess(bool cancelled, List<string> friends)
	{
		SocialManager.Instance.Log("SocialTestGUI RequestSuccessCB" + (cancelled ? " User cancelled" : string.Empty));
    }

	public void RequestFail(string text)
	{
		SocialManager.Instance.Log("SocialTestGUI RequestFailCB " + text);
	}

	public void GetFriendsSuccess(bool cancelled)
	{
		SocialManager.Instance.Log("SocialTestGUI GetFriendsSuccessCB" + (cancelled ? " User cancelled" : string.Empty));
	}

	public void GetFriendsFail(string text)
	{
		SocialManager.Instance.Log("SocialTestGUI GetFriendsFailCB " + text);
	}

	private void OnGUI()
	{
		// The SocialManager calls below assume the game is set up, so nothing is drawn until
		// GameManager exists and reports m_isInit.
		if(GameManager.Instance == null || !GameManager.Instance.m_isInit)
			return;
        Rect rowRect = new Rect(m_margin, m_margin, Screen.width - 2 * m_margin, m_lineHeight);

		GUI.Box(rowRect, SocialType.FACEBOOK.ToString());
		rowRect.y += m_lineHeight + m_margin;

		if(!SocialManager.Instance.IsInit(SocialType.FACEBOOK) && !SocialManager.Instance.LoadFromXML)
		{
			// Leaves room on the right for the toggle. With defaults and an 800 px screen, the
			// INIT button is 790 - 60 = 730 wide and the 40 px toggle sits at x = 800 - 5 - 40 =
			// 755.
			rowRect.width = Screen.width - 2 * m_margin - m_lineHeight * 3;
			if(GUI.Button(rowRect, "INIT"))
			{
				SocialManager.Instance.Initialize(SocialType.FACEBOOK, null, null);
			}

			rowRect.x = Screen.width - m_margin - m_lineHeight * 2;
			rowRect.width = m_lineHeight * 2;
            m_loadFromXML = GUI.Toggle(rowRect, m_loadFromXML, "From\n" + "XML");

            rowRect.x = m_margin;
            rowRect.y += m_lineHeight + m_margin;
            rowRect.width = Screen.width - 2 * m_margin;
            if (GUI.Button(rowRect, "Load XML"))
            {
                SocialManager.Instance.FromXML();
            }
        }
		else if(!SocialManager.Instance.IsConnected(SocialType.FACEBOOK) && !SocialManager.Instance.LoadFromXML)
		{

			// Reached when Facebook is initialized but not connected and the data was not loaded
			// from XML.
			if(GUI.Button(rowRect, "CONNECT"))
			{
				SocialManager.Instance.Connect(SocialType.FACEBOOK, ConnectSuccess, ConnectFail);
			}
		}
		else
		{
			// This branch also runs for XML-loaded data with no live connection, so it offers a
			// connect button instead of DISCONNECT.
			if(!SocialManager.Instance.IsConnected(SocialType.FACEBOOK))
			{
	            if(GUI.Button(rowRect, "CONNECT AND REFRESH"))
				{
					SocialManager.Instance.Connect(SocialType.FACEBOOK, ConnectSuccess, ConnectFail);
				}
			}
			else if(GUI.Button(rowRect, "DISCONNECT"))
			{
				SocialManager.Instance.Disconnect(SocialType.FACEBOOK);
			}
			
			rowRect.y += m_lineHeight + m_margin;
			// The profile row is three lines tall: an info box on the left and a square picture
			// box of side 3 * m_lineHeight on the right.
			rowRect.height = m_lineHeight * 3;
			rowRect.x = m_margin;
			rowRect.width = Screen.width - m_lineHeight * 3 - 2 * m_margin;
            GUI.Box(rowRect, "NAME : " + SocialManager.Instance.GetUserData(SocialType.FACEBOOK).GetInfoString());
            rowRect.x = Screen.width - m_lineHeight * 3 - m_margin;
            rowRect.width = m_lineHeight * 3;
			GUI.Box(rowRect, SocialManager.Instance.GetUserPicture(SocialType.FACEBOOK));

			rowRect.x = m_margin;
			// Two buttons per row, each half the screen minus 1.5 margins. With 800 px and 5 px
			// margins they are 392.5 wide at x = 5 and x = 402.5, ending at 795 so both edge
			// margins match.
			rowRect.width = Screen.width/2 - 1.5f * m_margin;
			rowRect.height = m_lineHeight;
			// Moves below the three-line profile row.
			rowRect.y += m_lineHeight * 3 + m_margin;
			if(GUI.Button(rowRect, "Publish"))
			{
				SocialManager.Instance.PublishOnWall(SocialType.FACEBOOK, m_publishData, PublishSuccess, PublishFail);
			}
			
			rowRect.x += rowRect.width + m_margin;
			if(GUI.Button(rowRect, "Send request"))
			{
				SocialManager.Instance.SendRequest(SocialType.FACEBOOK, m_publishData, RequestSuccess, RequestFail);
			}

             

            rowRect.x = m_margin;
			rowRect.width = Screen.width/2 - 1.5f * m_margin;
			rowRect.height = m_lineHeight;
			rowRect.y += m_lineHeight + m_margin;
			if(GUI.Button(rowRect, "Get Friends"))
			{
				SocialManager.Instance.GetFriendsRequest(SocialType.FACEBOOK, GetFriendsSuccess, GetFriendsFail);
			}

            rowRect.x += rowRect.width + m_margin;
            if (GUI.Button(rowRect, "To XML"))
            {
                SocialManager.Instance.ToXML();
            }
                       

            rowRect.x = m_margin;
			rowRect.y += m_lineHeight + m_margin;
			rowRect.height = m_lineHeight * 3;
			rowRect.width = Screen.width - 2 * m_margin;
            // The area and the scroll view must be closed in reverse order (EndScrollView, then
            // EndArea) or Unity reports a GUILayout mismatch.
            GUILayout.BeginArea(rowRect);
            friendsScrollPos = GUILayout.BeginScrollView(friendsScrollPos, GUILayout.Width(rowRect.width), GUILayout.Height(rowRect.height));
            foreach (KeyValuePair<string, SocialUserData> pair in SocialManager.Instance.GetFriends(SocialType.FACEBOOK))
            {
                GUILayout.BeginHorizontal(GUILayout.Width(Screen.width - 6 * m_margin));
                // The info box leaves room for the square picture and the margins: 790 - 60 - 30 =
                // 700 wide with defaults.
                GUILayout.Box(pair.Value.GetInfoString(), GUILayout.Width(rowRect.width - m_lineHeight * 3 - m_margin * 6), GUILayout.Height(m_lineHeight * 3));
                GUILayout.Box(pair.Value.Picture, GUILayout.Width(m_lineHeight * 3), GUILayout.Height(m_lineHeight * 3));
                GUILayout.EndHorizontal();
            }
            GUILayout.EndScrollView();
            GUILayout.EndArea();
        } 
		
		// Skips a three-line block; the log box then stretches from here to one margin above the
		// bottom of the screen.
		rowRect.y += m_lineHeight * 3 + m_margin;
		rowRect = new Rect(m_margin, rowRect.y, Screen.width - 2 * m_margin, Screen.height - rowRect.y - m_margin);
		
		GUI.Box(rowRect, string.Empty);

		GUILayout.BeginArea(rowRect);
		logScrollPos = GUILayout.BeginScrollView(logScrollPos, GUILayout.Width(rowRect.width), GUILayout.Height(rowRect.height));
		GUILayout.Label(SocialManager.Instance.LogString);
		GUILayout.EndScrollView();
		GUILayout.EndArea();
		
	}
}
