using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One node of the older map (MapManager): a map section whose children are its art, held in the
/// scene or streamed in by MapStreaming. A clicked clickable animation plays its tapped clip
/// (AnimClips clip 1) and then returns to rest. On snoopy's node, snoopy stands here with woodstock,
/// when owned, at the sidekick position and scale.
/// </summary>
public class MapItem : ManagedItem
{
	public List<ClickableAnimation> m_buttons = new List<ClickableAnimation>();
	/// <summary>
	/// Whether m_buttons has been filled from the children; MapStreaming clears it when it unloads them.
	/// </summary>
	public bool m_setup = false;
	/// <summary>
	/// Whether the characters have been placed on this node since its art came in.
	/// </summary>
	public bool m_charSetup = false;

	public AnimationManager m_background;
	public AnimationManager m_character;
	public Vector3 m_sidekickPos = Vector3.zero;
	public float m_sidekickScale = 1.0f;

	void Update()
	{
		// A streamed node is empty until its prefab's children have been moved in.
		if (!m_setup && transform.childCount > 0)
		{
			m_buttons.Clear();
			m_buttons.AddRange(GetComponentsInChildren<ClickableAnimation>());
			m_setup = true;
		}

		if (!m_charSetup && m_character != null)
		{
			SetupCharacters();
		}

		foreach (ClickableAnimation button in m_buttons)
		{
			button.IsGettingTouch();

			if (Input.GetMouseButtonUp(0) && button.IsClicked())
			{
				AnimClips clips = button.GetComponent<AnimClips>();
				if (clips != null)
				{
					clips.Play(1, 0f, 0f);
				}
			}
		}
	}

	void SetupCharacters()
	{
		MapManager map = MapManager.Instance;
		m_charSetup = true;

		if (map.m_items.IndexOf(this) != map.m_snoopyMap)
			return;

		// Reparented with their local positions kept, as MapStreaming moves a prefab's children.
		Vector3 pos = map.m_snoopy.transform.localPosition;
		map.m_snoopy.transform.parent = transform;
		map.m_snoopy.transform.localPosition = pos;

		map.m_woodstock.transform.parent = map.m_snoopy.transform;
		map.m_woodstock.transform.localPosition = m_sidekickPos;
		map.m_woodstock.gameObject.SetActive(PlayerProfile.itemWoodstock > 0);
		if (PlayerProfile.itemWoodstock > 0)
		{
			map.m_woodstock.SetScale(m_sidekickScale, true);
		}
	}
}
