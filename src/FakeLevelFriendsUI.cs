/*
 * Shows a two-page highscore panel for the current level. Enabling the component sets the level to
 * LevelStateMachine.levelIndex minus one, loads page 0 and turns drawing on. Disabling it turns
 * drawing off. SetPage asks GameManager to fill three parallel rank, score and name slots and
 * three avatar textures. OnGUI draws them in the lower third of the screen.
 */
using UnityEngine;
using System.Collections.Generic;

public class FakeLevelFriendsUI : MonoBehaviour
{
    public bool m_drawGUI = false;
    List<FriendPlayerData> m_friendsData = new List<FriendPlayerData>();
    /// <summary>
    /// These three arrays are parallel and indexed by slot 0 to 2. GameManager can replace or fill
    /// them through ref in SetPage.
    /// </summary>
    public int[] ranks = new int[3];
    public int[] scores = new int[3];
    public string[] names = new string[3];
    public Texture2D firstPlayerAvatar;
    public Texture2D secondPlayerAvatar;
    public Texture2D thirdPlayerAvatar;
    public Texture2D m_defaultPicture;
    public int m_page = 0;
    public int m_level = 15;
    private int m_playerRank = 0;

    void OnEnable()
    {
        Debug.Log("ACTIVATE POPUP LEVEL");
        m_level = LevelStateMachine.levelIndex - 1;
        SetPage(0);
        m_drawGUI = true;
    }

    void OnDisable()
    {
        Debug.Log("DE-ACTIVATE POPUP LEVEL");
        m_drawGUI = false;
    }

    void SetPage(int page)
    {
        m_page = page;
        // Each page refresh overwrites all six outputs, so stale entries from the other page do
        // not remain unless GameManager leaves them untouched.
        GameManager.Instance.GetHighscoreData(m_level, m_page, ref firstPlayerAvatar, ref secondPlayerAvatar, ref thirdPlayerAvatar, ref ranks, ref scores, ref names);
    }

    void OnGUI()
    {
        if (m_drawGUI)
        {
            // The area starts 10 px from the left and two thirds of the way down, 400 px wide. On
            // a 960 px tall screen it spans y 640 to 950, which is 310 px high.
            GUILayout.BeginArea(new Rect(10, Screen.height * 2f / 3f, 400, Screen.height / 3f - 10));
            GUILayout.BeginVertical();

            //##Begin Navigation bar
            GUILayout.BeginHorizontal();
            //##<
            if (GUILayout.Button("<")) { if (m_page == 1) { SetPage(0); } }
            GUILayout.TextArea("Highscore");
            // The page count is fixed at two; the arrow buttons only switch between page 0 and
            // page 1.
            GUILayout.TextArea((m_page + 1).ToString() + " / 2");
            //##>
            if (GUILayout.Button(">")) { if (m_page == 0) { SetPage(1); } }

            GUILayout.EndHorizontal();
            //##End Navigation bar

            //##Begin Content
            GUILayout.BeginHorizontal();
            for (int i = 0; i < 3; i++)
            {
                // A slot with a negative rank or score draws nothing, so fewer than three columns
                // can appear.
                if (ranks[i] >= 0 && scores[i] >= 0)
                {
                    GUILayout.BeginVertical();

                    // The slot index picks the matching avatar field. A null avatar omits the
                    // image but still shows rank, name and score.
                    switch(i)
                    {
                        case 0:
                            if (firstPlayerAvatar != null)
                            {
                                GUILayout.Box(firstPlayerAvatar, GUILayout.Width(100), GUILayout.Height(100));
                            }
                            break;
                        case 1:
                            if (secondPlayerAvatar != null)
                            {
                                GUILayout.Box(secondPlayerAvatar, GUILayout.Width(100), GUILayout.Height(100));
                            }
                            break;
                        case 2:
                            if (thirdPlayerAvatar != null)
                            {
                                GUILayout.Box(thirdPlayerAvatar, GUILayout.Width(100), GUILayout.Height(100));
                            }
                            break;
                    }

                    GUILayout.BeginHorizontal();

                    GUILayout.TextArea(ranks[i].ToString());
                    GUILayout.BeginVertical();
                    GUILayout.TextArea(names[i]);
                    GUILayout.TextArea(scores[i].ToString());
                    GUILayout.EndVertical();

                    GUILayout.EndHorizontal();

                    GUILayout.EndVertical();
                }
            }

            GUILayout.EndHorizontal();
            //##End Content

            GUILayout.EndVertical();
            GUILayout.EndArea();
        }
    }
}
