using UnityEngine;

/// <summary>
/// The older map: a column of map nodes (the MapItem children, node i holding levels i*15+1 to
/// i*15+15) that the player drags between one at a time. Nodes from MapStreaming.streamStart on are
/// streamed in and out around the current one; snoopy stands on the node of the player's progress.
/// </summary>
public class MapManager : Manager<MapItem>
{
	public static new MapManager Instance {
		get {
			return instance as MapManager;
		}
	}

	public MapStreaming m_streaming;
	public AnimationManager m_snoopy;
	public AnimationManager m_woodstock;

	public int m_currentMap = 0;
	public int m_snoopyMap = 0;

	/// <summary>
	/// No new drag starts before this time; MapStreaming moves it on while it streams nodes in.
	/// </summary>
	public float nextScroll = 0;

	/// <summary>
	/// How far the current turn has gone: 0 at rest, growing to ±m_dragThreshold, where the next (+)
	/// or previous (-) node becomes the current one.
	/// </summary>
	public float m_dragValue = 0.0f;
	public float m_dragThreshold = 100.0f;
	/// <summary>
	/// Pixels a touch must travel before it counts as a drag; set in Init to 5% of the longer screen side.
	/// </summary>
	public float m_touchThreshold = 10.0f;
	public float m_autoDragSpeed = 2.0f;
	public bool m_dragging = false;
	public bool m_autoDragging = false;
	public Vector3 m_dragOrigin = Vector3.zero;

	private bool m_pressed = false;
	private string m_mapScene = null;

	/// <summary>
	/// Runs at Start and after every level load. The manager lives on through other scenes, where its
	/// nodes are hidden; back in its own scene it starts at snoopy's node.
	/// </summary>
	public override void Init()
	{
		base.Init();

		if (m_mapScene == null)
			m_mapScene = Application.loadedLevelName;

		if (!IsShown())
		{
			foreach (MapItem item in m_items)
				item.gameObject.SetActive(false);
			return;
		}

		if (m_items.Count == 0)
			return;

		m_touchThreshold = ( Screen.width >= Screen.height ? Screen.width * 0.05f : Screen.height * 0.05f );
		StopDrag();
		m_pressed = false;

		m_snoopyMap = Mathf.Clamp((PlayerProfile.progress - 1) / 15, 0, m_items.Count - 1);
		m_currentMap = m_snoopyMap;
		// The current map is set first: the text of a node streamed in is read only for the current one.
		m_streaming.UpdateStreaming(m_currentMap);
		m_items[m_snoopyMap].m_charSetup = false;

		UpdateNodes();
	}

	bool IsShown()
	{
		return Application.loadedLevelName == m_mapScene;
	}

	void Update()
	{
		if (!IsShown() || m_items.Count == 0)
			return;

		// Capped so one slow frame cannot jump a turn forward.
		float deltaTime = Mathf.Min(Time.deltaTime, 1.0f / 15.0f);

		if (m_autoDragging)
		{
			float dragDir = m_dragValue >= 0 ? 1.0f : -1.0f;
			m_dragValue += deltaTime * m_dragThreshold * m_autoDragSpeed * dragDir;

			if (Mathf.Abs(m_dragValue) >= m_dragThreshold)
			{
				m_currentMap += (int)dragDir;
				StopDrag();
				m_streaming.UpdateStreaming(m_currentMap);
			}
		}
		else
		{
			CheckInput();
		}

		UpdateNodes();
	}

	/// <summary>
	/// A press becomes a drag once it has moved m_touchThreshold pixels up or down: dragging down
	/// brings the next node, up the previous one. A shorter press is left to the clickable animations.
	/// </summary>
	void CheckInput()
	{
		if (Input.GetMouseButtonDown(0) && Time.time >= nextScroll)
		{
			m_pressed = true;
			m_dragOrigin = Input.mousePosition;
		}

		if (!m_pressed)
			return;

		if (!Input.GetMouseButton(0))
		{
			m_pressed = false;
			return;
		}

		float yOffset = m_dragOrigin.y - Input.mousePosition.y;
		if (Mathf.Abs(yOffset) >= m_touchThreshold)
		{
			m_pressed = false;
			if (yOffset > 0)
				DragForward();
			else
				DragBackward();
		}
	}

	/// <summary>
	/// Starts a turn to the next node; refused on the last node, during a turn and before nextScroll.
	/// </summary>
	public void DragForward()
	{
		if (m_currentMap >= m_items.Count - 1 || m_autoDragging || Time.time < nextScroll)
			return;

		m_autoDragging = true;
		m_dragging = true;
		// The small seed fixes the direction the turn runs in.
		m_dragValue = 0.01f;
	}

	public void DragBackward()
	{
		if (m_currentMap <= 0 || m_autoDragging || Time.time < nextScroll)
			return;

		m_autoDragging = true;
		m_dragging = true;
		m_dragValue = -0.01f;
	}

	void StopDrag()
	{
		m_dragging = false;
		m_autoDragging = false;
		m_dragValue = 0;
	}

	/// <summary>
	/// Shows the current node, and during a turn the one it turns to, and pans the map between them.
	/// </summary>
	void UpdateNodes()
	{
		int target = m_currentMap;
		if (m_dragValue > 0 && m_currentMap < m_items.Count - 1)
			target++;
		else if (m_dragValue < 0 && m_currentMap > 0)
			target--;

		for (int i = 0; i < m_items.Count; i++)
			m_items[i].gameObject.SetActive(i == m_currentMap || i == target);

		float t = Mathf.Clamp01(Mathf.Abs(m_dragValue) / m_dragThreshold);
		transform.localPosition = -Vector3.Lerp(m_items[m_currentMap].transform.localPosition, m_items[target].transform.localPosition, t);
	}

	/// <summary>
	/// Plays the level at the player's progress the way the map starts a level: the level statics,
	/// then the level scene through the memory cleaning scene.
	/// </summary>
	public void PlayLastLevel()
	{
		LevelStateMachine.levelIndex = PlayerProfile.progress;
		LevelStateMachine.levelID = "" + PlayerProfile.progress;
		LevelStateMachine.levelFileName = "level_" + PlayerProfile.progress;
		PlayerProfile.isPlayingLastLevel = true;

		MemoryCleaner.targetScene = "BasicScene";
		Application.LoadLevel("MemoryCleaningScene");
	}
}
