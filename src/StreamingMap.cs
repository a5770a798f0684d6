/*
 * Runs a vertically scrolling map screen built from four recycled map slots, where slot 1 holds
 * the map at mapIndex and each map covers 15 levels. Each frame, Update turns mouse and touch
 * drags into m_dragValue. ClampPhase converts that into phase in the range -1..1, and when phase
 * reaches ±1 it steps mapIndex, rotates the slots with CycleMaps and rebuilds them through SetMap.
 * UpdatePositions and CheckHiddenMaps move, scale and fade the slots by phase. Map textures are
 * swapped by group using two rows read from mapGroupingFile in Awake. CheckSnoopy places the
 * snoopy, woodstock and spike animations on the slot holding the player's current level.
 */
using UnityEngine;

public class StreamingMap : MonoBehaviour
{
	/// <summary>
	/// Assigned in Awake, so Instance returns the last StreamingMap to wake and is null before any
	/// has woken.
	/// </summary>
	private static StreamingMap instance = null;
	
	public static StreamingMap Instance
	{
		get
		{
			return instance;
		}
		set
		{
			instance = value;
		}
	}
	
	public TextAsset mapGroupingFile;
	
	public MapButtons mapButtons;
	
	/// <summary>
	/// Texture slots, kept parallel to mapGroups and packedImages: ReplaceMapGroup overwrites the
	/// same index in all three.
	/// </summary>
	public Texture[] textures;
	/// <summary>
	/// Group number currently loaded in each texture slot, searched by ScanForMapGroup and
	/// overwritten by ReplaceMapGroup.
	/// </summary>
	public int[] mapGroups;
	public PackedImage[] packedImages;
	/// <summary>
	/// Four slot transforms, rotated together with mapData by CycleMaps. SetupMaps gives slot i the
	/// levels of map mapIndex-1+i, so slot 0 is the previous map, slot 1 the current one and slots
	/// 2 and 3 the following ones.
	/// </summary>
	public Transform[] maps;
	public MapData[] mapData;
	/// <summary>
	/// Anchor transforms that UpdatePositions interpolates the slots between; it reads at least
	/// four entries.
	/// </summary>
	public Transform[] dummies;
	
	public AnimationManager snoopy;
	public AnimationManager woodstock;
	public AnimationManager spike;
	
	public TextAsset[] snoopySpikeAnims;
	
	public Transform parallax;
	
	/// <summary>
	/// Zero-based map number; map n covers levels 15n+1 to 15n+15. maxIndex is the last reachable
	/// map and, if left at 0, is computed in Start.
	/// </summary>
	public int mapIndex = 0;
	public int maxIndex = 0;
	
	public bool canDrag = true;
	
	/// <summary>
	/// Fraction of the transition to a neighbouring map: positive values move toward the next map
	/// and negative values toward the previous one.
	/// </summary>
	public float phase = 0;
	
	private float uiScale = 1;
	/// <summary>
	/// Velocity that ApplyForces adds to phase and damps each frame, and that ApplySnapping pushes
	/// toward rest positions.
	/// </summary>
	private float v = 0;
	
	private float offset = 100;
	/// <summary>
	/// Rest scale per slot, used by UpdatePositions, which lerps each slot from its own entry
	/// toward a neighbouring one as phase moves.
	/// </summary>
	private float[] scales = {3.1f, 1, .85f, .5f};
	private float accel = 0.025f;
	private float damping = 0.1f;
	private float spring = 0.01f;
	private float maxDelta =0.1f;
	/// <summary>
	/// Width of the phase window used to fade slot 0 and slot 1 in CheckHiddenMaps.
	/// </summary>
	private float fadeRange = 0.5f;
	private float MAX_V = 0.07f;
	
	private bool frameInput = false;
	
	private float lastClick;
	
	private int lastStaticIndex;
	
	private bool clickedOnChar = false;
	private bool clickedOnSpike = false;
	private bool clickedOnSnoopy = false;
	
	// woodstock is considered part of snoopy, so no need for a flag
	
	private bool isSnoopy = true;
	private bool isSnoopyAnimating = false;
	
	private float lastMemoryCleaning = 0;
	
	private int snoopyAnimRoller = 0;
	private float nextRandomAnim = 1000;
	
	/// <summary>
	/// First row of the grouping file: map indices compared against mapIndex to find the texture
	/// group a map belongs to.
	/// </summary>
	private int[] mapGrouping;
	/// <summary>
	/// Second row of the grouping file: per-group map thresholds that decide whether the group
	/// before or after the current one is loaded alongside it.
	/// </summary>
	private int[] mapSplitter;

	public bool m_dragEnabled = true;
	public float m_dragValue = 0.0f;
	public float m_oldDragValue = 0.0f;
	public float m_dragThreshold = 100.0f;
	public float m_touchThreshold = 10.0f;
	public float m_autoDragSpeed = 2.0f;
	public bool m_dragging = false;
	public bool m_autoDragging = false;
	public Vector3 m_dragOrigin = Vector3.zero;
	public float spikeScaleTmp = 1.0f;
	public bool spikeMirrorXTmp = true;

	private float lastMultiTouch;
	private bool autoForward;
	private bool autoBack;

	/// <summary>
	/// Counts the grouping entries whose start level (entry × 15) lies below firstLevel, plus one.
	/// For example, mapGrouping {3, 6} and firstLevel 46 gives 2, because 46 &gt; 45 but not &gt;
	/// 90. It needs mapGrouping to have been read in Awake.
	/// </summary>
	public int GetMapGroupIndex ( int firstLevel )
	{
		int result = 1;

		for ( int i = 0; i < mapGrouping.Length; ++i )
		{
			if ( firstLevel > mapGrouping[ i ] * 15 )
			{
				++result;
			}
		}

		return result;

	}
	
	void Awake()
	{	
		// Random.Range with int bounds excludes the maximum, so the roller starts at 0 or 1 and
		// picks which of the two search animations plays first.
		snoopyAnimRoller = Random.Range(0,2);
		
		// The first idle search animation is due 7 to 12 seconds after waking.
		nextRandomAnim = 7 + Random.value * 5;
		
		// The grouping file is read first because SetMap and CheckTextures index mapGrouping and
		// mapSplitter later.
		ReadMapGroupingFile();		
		ResetAlpha();
		ResetTextures();
		
		Instance = this;
	}
	
	// Use this for initialization
	void Start () 
	{
		// A fresh profile with progress 0 is raised to level 1 and saved, so the first map counts
		// as reached.
		if (PlayerProfile.progress == 0)
		{
			PlayerProfile.progress = 1;
			PlayerProfile.Save();
		}
		
		// Drag threshold is 5% of the larger screen side, for example 96 pixels on a 1920×1080
		// screen.
		m_touchThreshold = ( Screen.width >= Screen.height ? Screen.width * 0.05f : Screen.height * 0.05f );

		ChooseAnimations();
		
		if (maxIndex == 0)
		{
			// Integer division: the maximum level divided by 15, rounded down.
			maxIndex = PlayerProfile.MAX_LEVEL / 15;
		}
	
		uiScale = UI.GetScale() * UI.GetUIScale();
		
		SetupMaps();

		// Delayed calls run in order: the jump to the starting map, then character placement, then
		// the prev/next labels.
		Invoke( "CheckStartingMap", 0.05f );
		Invoke( "CheckCharacters", 0.1f );
		Invoke( "UpdatePrevNextButtons", 0.35f ); // Allow time for the map difficulty stuff to init
	}

	void CheckStartingMap()
	{
		// A last played map takes precedence. Otherwise the map is derived from progress: progress
		// 31 gives floor(30/15) = 2, the map holding levels 31 to 45. Players at level 15 or below
		// stay on map 0.
		if ( MapButtons.lastPlayedMapIndex > -1 )
		{
			SetMap( MapButtons.lastPlayedMapIndex, true, true );
		}
		else if ( PlayerProfile.progress > 15 )
		{
			SetMap( Mathf.FloorToInt( ( PlayerProfile.progress - 1 ) * 1.0f / 15.0f ), true, true );
		}
		
		// After SetMap, slot 1 is the current map.
		mapData[ 1 ].CleanMapNow();
	}
	
	void ChooseAnimations()
	{
		// snoopySpikeAnims holds one snoopy/spike idle pair at 0 and 1, another at 2 and 3, and
		// two search animations per set at 4 to 5 and 6 to 7. The first set is chosen when the
		// spike item is not owned or lives exceed 3.
		if (PlayerProfile.itemSpike < 1 || PlayerProfile.nLives > 3)
		{
			isSnoopy = true;
			snoopy.textAsset = snoopySpikeAnims[0];
			spike.textAsset = snoopySpikeAnims[1];
		}
		else
		{
			isSnoopy = false;
			snoopy.textAsset = snoopySpikeAnims[2];
			spike.textAsset = snoopySpikeAnims[3];
		}
	}
	
	void ReadMapGroupingFile()
	{
		// Trailing line breaks are trimmed first, so a file ending in a newline still has two rows.
		string[] lines = mapGroupingFile.text.TrimEnd().Split("\n"[0]);
		
		// Any row count other than two logs a warning and leaves mapGrouping and mapSplitter null.
		if (lines.Length != 2)
		{
			Debug.LogWarning("Warning! Map grouping file not in the correct format! 2 column delimited rows expected! " + lines.Length + " rows detected!");
			return;
		}
		
		string[] elements = lines[0].Split(","[0]);
		mapGrouping = new int[elements.Length];
		
		for (int i = 0; i < elements.Length; i++)
		{
			// int.Parse throws on any entry that is not a plain integer, including an empty entry
			// left by a trailing comma.
			mapGrouping[i] = int.Parse(elements[i]);
		}
		
		elements = lines[1].Split(","[0]);
		mapSplitter = new int[elements.Length];
		
		for (int i = 0; i < elements.Length; i++)
		{
			mapSplitter[i] = int.Parse(elements[i]);
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Input runs before movement so this frame's drag value is already in m_dragValue when
		// ClampPhase turns it into phase.
		CheckInput();
		CheckRandomAnim();
		
		UpdateMovement();
		
		Optimize();
		
		UpdateDebug();
	}
	
	void CheckRandomAnim()
	{
		// The idle countdown only runs while dragging is allowed and the player's current level is
		// on the centre slot. The timer is rearmed to 7 to 12 seconds even when an animation is
		// already playing.
		if (canDrag)
		{
			if (PlayerProfile.progress >= mapData[ 1 ].firstLevel && PlayerProfile.progress <= mapData[ 1 ].firstLevel + 14)
			{
				nextRandomAnim -= Time.deltaTime;
				
				if (nextRandomAnim <= 0)
				{
					nextRandomAnim = 7 + Random.value * 5;
					
					if (!isSnoopyAnimating)
					{
						SnoopySearchingAnimation();
					}
				}
			}
		}
	}

    void SetDrag( bool drag )
    {
        if ( m_autoDragging == drag )
        {
            return;
        }

        m_autoDragging = drag;
    }

	void StopDrag()
	{
        // Clears all drag state. It is called when a character is hit so a tap does not also
        // scroll, and when a transition completes in ClampPhase.
        m_dragging = false;
        m_autoDragging = false;
        m_dragValue = 0;
	}
	void CheckInput()
	{
        // Input is ignored whenever the map buttons are in any state other than Default, for
        // example while a bubble or shop is open.
        if ( mapButtons.GetState() != MapButtons.GameState.Default )
        {
            return;
        }

		// Character hit tests run on both press and release, and a release only acts when the
		// matching press hit the same character.
		if (Input.GetMouseButtonDown(0) && canDrag)
		{
			CheckMouseOverCharacter(true);		
			lastClick = Time.time;
		}
		
		if (Input.GetMouseButtonUp(0) && canDrag)
		{
			CheckMouseOverCharacter(false);
			lastClick = Time.time;
		}

		// A second finger cancels the drag, and the check below then blocks new drags for 0.25
		// seconds after the last multi-touch frame.
		if ( Input.touchCount > 1 )
        {
            lastMultiTouch = Time.time;
            m_dragging = false;
        }
			
		// Frame time is capped at 1/15 s so a long frame cannot jump the auto-drag forward.
		float deltaTime = Mathf.Min(Time.deltaTime, 1.0f / 15.0f);
		
        if ( m_dragEnabled && ( Time.time > lastMultiTouch + 0.25f ) )
        {
            if ( m_autoDragging )
            {
                // Auto-drag grows m_dragValue in the direction of its sign at m_dragThreshold ×
                // m_autoDragSpeed per second. With the defaults, 100 × 2 = 200 per second, and
                // since ClampPhase uses value × 0.01, reaching phase 1 takes about half a second.
                float dragDir = m_dragValue >= 0 ? 1.0f : -1.0f;
                float deltaDrag = deltaTime * m_dragThreshold * m_autoDragSpeed * dragDir;
                m_dragValue += deltaDrag;

            }
            else if ( mapButtons != null && mapButtons.GetState() == MapButtons.GameState.Default )
            {
                if ( Input.GetMouseButtonUp( 0 ) )
                {
                    // On release, a drag that passed the threshold starts the automatic
                    // transition. An upward drag (positive value) goes back, and a downward drag
                    // goes forward.
                    if ( m_dragging && Mathf.Abs( m_dragValue ) >= m_touchThreshold )
                    {
                        if ( m_dragValue > 0 )
                        {
                            AutoBack();
                        }
                        else
                        {
                            AutoForward();
                        }
                    }

                    m_dragging = false;
                }
                if ( Input.GetMouseButtonDown( 0 ) )
                {
                    if ( !m_dragging && !m_autoDragging )
                    {
                        if ( mapButtons == null || !mapButtons.isButtonDown )
                        {
                            if ( !m_dragging )
                            {
                                m_dragging = true;
                            }
                            // The press position is the origin that later vertical offsets are
                            // measured from.
                            m_dragOrigin = Input.mousePosition;
                        }
                        else
                        {
                            Debug.Log("mapButtons.isButtonDown" );
                        }
                    }
                    else
                    {
                        Debug.Log( "Can't drag!" );
                    }
                }

                // While dragging by hand, ClampPhase keeps phase at 0, so the map does not follow
                // the finger. Only crossing the threshold starts the animated move.
                if ( m_dragging && !m_autoDragging )
                {
                    float yOffset = Input.mousePosition.y - m_dragOrigin.y;
                    // Offsets are only accepted toward a neighbour that exists: upward needs
                    // mapIndex > 0, and downward needs mapIndex < maxIndex.
                    if ( ( yOffset > 0 && mapIndex > 0 ) || ( yOffset < 0 && mapIndex < this.maxIndex ) )
                    {
                        m_dragValue = yOffset;
                        // For example, with a 96-pixel threshold, a drag 120 pixels down gives
                        // yOffset -120, and AutoForward starts at once.
                        if ( Mathf.Abs( m_dragValue ) >= m_touchThreshold )
                        {
                            if ( m_dragValue > 0 )
                            {
                                AutoBack();
                            }
                            else
                            {
                                AutoForward();
                            }
                        }
                    }
                }
            }
        }
	}

	public void AutoForward()
	{
        // Does nothing on the last map or while a transition is already running.
        if ( mapIndex == maxIndex || m_autoDragging )
        {
            return;
        }

        m_autoDragging = true;
        if ( !m_dragging )
        {
            m_dragging = true;
        }
        // The small seed only fixes the sign that CheckInput's auto-drag step uses. A positive
        // value raises phase toward 1 and the next map.
        m_dragValue = 0.01f;
	}

    public void AutoBack()
    {
        // Mirror of AutoForward: the negative seed drives phase toward -1 and the previous map,
        // and nothing happens on map 0.
        if ( mapIndex == 0 || m_autoDragging )
        {
            return;
        }

        m_autoDragging = true;
        if ( !m_dragging )
        {
            m_dragging = true;
        }
        m_dragValue = -0.01f;
    }

	void CheckMouseOverCharacter(bool mouseDown)
	{
		// Characters are only hit-tested while the map is almost at rest, with phase within ±0.05.
		if (Mathf.Abs(phase) > 0.05f)
		{
			return;
		}
		
		// Hit size and offset passed to UI.IsMouseOverButton for every character test below.
		Vector2 scale = new Vector2(25, 50);
		Vector3 offset = new Vector3(0, 50, 0);
		
		// && binds tighter than ||, so this reads (progress reached and firstLevel > 1) or
		// firstLevel == 16, the same visibility rule as CheckCharacters.
		if (PlayerProfile.progress >= mapData[1].firstLevel && mapData[1].firstLevel > 1 || mapData[1].firstLevel == 16)
		{
			if (UI.IsMouseOverButton(mapData[1].character.transform, 25, scale, offset))
			{
				StopDrag();

				if (mouseDown)
				{
					clickedOnChar = true;
					mapButtons.clickedOnCharacter = true;
					mapData[1].PlayTappedAnimation();
				}
				else if (clickedOnChar)
				{
					// Releasing on the centre map's character while the player is on that map's
					// last level, which is also an active blocker level, opens the thought bubble.
					if (mapData[1].firstLevel + 14 == PlayerProfile.progress)
					{
						 if ( PlayerProfile.progress == PlayerProfile.blockerLevel && PlayerProfile.blockerProgress > -1)
						{
							mapButtons.showSecondBubble = false;
                            mapButtons.SetState(MapButtons.GameState.ThoughtBubble);
						}
					}
				}
			}
		}
		
		// Spike and snoopy are only hit-tested when the player's current level lies on the centre
		// slot, where CheckSnoopy placed them.
		if (PlayerProfile.progress >= mapData[1].firstLevel && PlayerProfile.progress <= mapData[1].firstLevel + 14)
		{
			if (UI.IsMouseOverButton(spike.transform, 25, scale, offset))
			{
				StopDrag();

				if (mouseDown)
				{
					clickedOnSpike = true;
					mapButtons.clickedOnCharacter = true;
				}
				else if (clickedOnSpike)
				{
					// Releasing on spike without owning the spike item opens the special purchase
					// screen and asks to return to Default afterwards.
					if (PlayerProfile.itemSpike == 0)
					{
						mapButtons.returnToDefault = true;
						mapButtons.SetState(MapButtons.GameState.BuySpecial);	
					}
				}
			}

			if (!mapButtons.isButtonDown)
			{
				if (UI.IsMouseOverButton(snoopy.transform, 25, scale, offset))
				{
					StopDrag();

					if (mouseDown)
					{
						// Pressing snoopy clears the spike flag, so where the two overlap, the
						// release is treated as a snoopy tap.
						clickedOnSpike = false;
						clickedOnSnoopy = true;
						mapButtons.clickedOnCharacter = true;
	
						SnoopySearchingAnimation();
					}
					else if (clickedOnSnoopy)
					{
						if (isSnoopyAnimating)
						{
							mapButtons.ClickedOnSnoopy();
						}
						else
						{
							mapButtons.ClickedOnSnoopy();
						}
					}
				}
			}
		}
		

		// Every release clears the press flags, so the next release needs a fresh press on a
		// character.
		if (!mouseDown)
		{
			clickedOnChar = false;
			clickedOnSpike = false;
			clickedOnSnoopy = false;
		}
	}
	
	/// <summary>
	/// The guard stops a second search animation from starting while one is playing;
	/// ResetSnoopyAnimation clears the flag.
	/// </summary>
	void SnoopySearchingAnimation()
	{
		if (!isSnoopyAnimating)
		{
			isSnoopyAnimating = true;
			
			if (isSnoopy)
			{
				// The roller picks between the two search animations of the active set: 4 or 5 for
				// one set, 6 or 7 for the other.
				snoopy.SwitchAnimation(ref snoopySpikeAnims[4 + snoopyAnimRoller]);
			}
			else
			{
				snoopy.SwitchAnimation(ref snoopySpikeAnims[6 + snoopyAnimRoller]);
			}
			
			// The roller wraps from 1 back to 0, so the two animations alternate.
			snoopyAnimRoller++;
			
			if (snoopyAnimRoller > 1)
			{
				snoopyAnimRoller = 0;
			}
			
			// Frame count minus one divided by 30 frames per second; for example, 61 frames gives
			// 2 seconds until the idle animation is restored.
			float animLength = (snoopy.anim.GetFrames() - 1) / 30.0f;
			
			Invoke("ResetSnoopyAnimation", animLength);
		}
	}
	
	bool clickedOnSnoopy2 = false;
	
	void ResetSnoopyAnimation()
	{
		// Restores the idle animation of whichever set ChooseAnimations picked (index 0 or 2).
		isSnoopyAnimating = false;
		
		if (isSnoopy)
		{
			snoopy.SwitchAnimation(ref snoopySpikeAnims[0]);
		}
		else
		{
			snoopy.SwitchAnimation(ref snoopySpikeAnims[2]);
		}
		
		if (clickedOnSnoopy2)
		{
			clickedOnSnoopy2 = false;
			mapButtons.ClickedOnSnoopy();
		}
		else
		{
			// Memory cleanup is tried after the animation ends; CleanMemory limits it to once
			// every 30 seconds.
			CleanMemory();
		}
		
		clickedOnSnoopy2 = false;
	}
	
	void CheckCharacters()
	{
		// Each slot's character is hidden unless the player has reached that slot's first level
		// beyond map 0, or the slot starts at level 16.
		for (int i = 0; i < mapData.Length; i++)
		{
			bool hide = true;
			
			if ((PlayerProfile.progress >= mapData[i].firstLevel && mapData[i].firstLevel > 1) || mapData[i].firstLevel == 16)
			{
				hide = false;
			}
			mapData[i].HideCharacter(hide);
		}
		
		CheckSnoopy();
	}
	
	public Vector3 spikePosTmp = new Vector3();
	
	public bool liveUpdate;
	
	private float lastDrag;
	private float lastAuto;
	
	void CheckSnoopy()
	{
		bool foundMap = false;
		
		// Finds the first slot whose 15-level range contains the player's progress, places the
		// characters there and stops at the break.
		for (int i = 0; i < mapData.Length; i++)
		{
			if (IsSnoopyOnMap(i))
			{
				foundMap = true;
				
				Transform anchor;
				
				// Offset of the current level within its map, 0 to 14, used both as a child index
				// and as the key into GetSnoopyMirrorX.
				int index = PlayerProfile.progress - mapData[i].firstLevel;
				
				bool snoopyMirrorX;
				
				// On an active blocker level, snoopy stands at that level's number object;
				// otherwise it stands at the map's red button.
				if (PlayerProfile.progress == PlayerProfile.blockerLevel && PlayerProfile.blockerProgress > -1)
				{	
					anchor = mapData[i].numberObj.GetChild(index);
					snoopyMirrorX = GetSnoopyMirrorX(index);
					
					// A mirrored map flips the facing from the table, so the same table serves
					// both orientations.
					if (mapData[i].mirrorX)
					{
						snoopyMirrorX = !snoopyMirrorX;
					}
				}
				else
				{
					anchor = mapData[i].redButton.transform;
					
					snoopyMirrorX = GetSnoopyMirrorX(index);
					if (mapData[i].mirrorX)
					{
						snoopyMirrorX = !snoopyMirrorX;
					}
				}
				
				float facingDirection = 1;
				
				if (snoopyMirrorX)
				{
					facingDirection = -1.0f;
				}
				
				ScreenScale screenScale = anchor.GetComponent<ScreenScale>();
				// Scale shrinks by up to a quarter across a map: offset 0 gives factor 1.0, and
				// offset 12 gives 1 - 0.8 × 0.25 = 0.8.
				float forcedScale = screenScale.scale * screenScale.corr * (1.0f - (index * 1.0f / 15.0f) * 0.25f);				
				
				snoopy.forcedScale = forcedScale;
				snoopy.mirrorX = snoopyMirrorX;
				
				snoopy.enabled = true;
				// Setting Transform.parent keeps world position. Parenting to the anchor and
				// setting a local position places snoopy at the anchor; reparenting to the slot
				// then keeps that spot while letting snoopy move with the slot.
				snoopy.transform.parent = anchor;
				
				snoopy.transform.localPosition = new Vector3(0, -0.5f, 0);
				
				snoopy.transform.localScale = Vector3.one;
				
				snoopy.transform.parent = maps[i]; // Parent to the map
				
				snoopy.Play();
			
				if (PlayerProfile.itemWoodstock > 0)
				{
					woodstock.forcedScale = forcedScale;	
					woodstock.mirrorX = snoopyMirrorX;
					
					woodstock.enabled = true;
					woodstock.transform.parent = anchor; // Parent to the button
					// Woodstock sits 75 UI units to the side snoopy faces, scaled like snoopy,
					// with a small downward offset.
					woodstock.transform.localPosition = new Vector3(facingDirection * 75.0f * UI.GetScale() * UI.GetUIScale() * forcedScale, -0.11f, 0.0f);
					woodstock.transform.localScale = Vector3.one;
					
					woodstock.transform.parent = maps[i]; // Parent to the map
					
					woodstock.Play();
				}
				
				// mapNumber is the 1-based number of the map that the spike tables are keyed by, not
				// the mapIndex field. For example, firstLevel 16 gives 2.
				int mapNumber = Mathf.FloorToInt( mapData[ i ].firstLevel * 1.0f / 15.0f ) + 1;
				
				// The spike tables only define map numbers 1 to 15.
				if ( IsSpikeDefinedForMap( mapNumber ) )
				{
					spike.forcedScale = GetSpikeScale( mapNumber );
					spike.mirrorX = GetSpikeMirrorX( mapNumber );
					
					spike.enabled = true;
					spike.transform.parent = maps[ i ]; // Parent to the map
					// Spike's position is local to the slot, not the anchor, so it comes straight
					// from the per-map table.
					spike.transform.localPosition = GetSpikePosition( mapNumber );
					spike.transform.localScale = Vector3.one;
				}
				else
				{
					Debug.LogWarning( "StreamingMap: Spike Position, Scale and MirrorX are not defined for Map " + mapNumber );
				}
				
				break;
			}
		}
		
		// With no slot holding the current level, the characters are detached and parked far off
		// screen. The y < 1000 check skips this when they are already parked.
		if (!foundMap)
		{
			if (snoopy.transform.position.y < 1000f)
			{
				snoopy.enabled = false;
				snoopy.transform.parent = transform;
				snoopy.transform.position = new Vector3(0, 20000, 20000);
				
				spike.enabled = false;
				spike.transform.parent = transform;
				spike.transform.position = new Vector3(0, 20000, 20000);
			}
		}
		
		
		// Woodstock is also parked when the woodstock item is not owned, even if snoopy was
		// placed.
		if (!foundMap || PlayerProfile.itemWoodstock < 1)
		{
			if (woodstock.transform.position.y < 1000f)
			{
				woodstock.enabled = false;
				woodstock.transform.parent = transform;
				woodstock.transform.position = new Vector3(0, 20000, 20000);
			}
		}
	}

	bool IsSpikeDefinedForMap( int index )
	{
		return index >= 1 && index <= 15;
	}

	Vector3 GetSpikePosition( int index )
	{
		// Per-map offsets in UI units, multiplied by the UI scale. Map numbers outside 1 to 15
		// stay at the origin.
		Vector3 result = new Vector3( 0.0f, 0.0f, 0.0f );

		switch ( index )
		{
			case 1:
				result.x = 265;
				result.y = -16;
				break;
			case 2:
				result.x = -287;
				result.y = -10;
				break;
			case 3:
				result.x = 226;
				result.y = 2;
				break;
			case 4:
				result.x = -217;
				result.y = -44;
				break;
			case 5:
				result.x = 186;
				result.y = 14;
				break;
			case 6:
				result.x = -230;
				result.y = -35f;
				break;
			case 7:
				result.x = 289;
				result.y = 164f;
				break;
			case 8:
				result.x = -282;
				result.y = 15;
				break;
			case 9:
				result.x = -258;
				result.y = 225;
				break;
			case 10:
				result.x = -237;
				result.y = 44;
				break;
			case 11:
				result.x = -275;
				result.y = 195;
				break;
			case 12:
				result.x = 170;
				result.y = 231;
				break;
			case 13:
				result.x = -170;
				result.y = 233;
				break;
			case 14:
				result.x = 270;
				result.y = 170;
				break;
			case 15:
				result.x = -165;
				result.y = 231;
				break;
		}
		result *= UI.GetScale() * UI.GetUIScale();
		// Depth is set after scaling so it stays -0.1 regardless of UI scale.
		result.z = -0.1f;
		
		return result;
	}
	float GetSpikeScale( int index )
	{
		// Per-map spike scale; map numbers outside 1 to 15 use 1.
		float result = 1.0f;

		switch ( index )
		{
			case 1:
				result = 0.65f;
				break;
			case 2:
				result = 0.73f;
				break;
			case 3:
				result = 0.67f;
				break;
			case 4:
				result = 0.72f;
				break;
			case 5:
				result = 0.65f;
				break;
			case 6:
				result = 0.75f;
				break;
			case 7:
				result = 0.45f;
				break;
			case 8:
				result = 0.7f;
				break;
			case 9:
				result = 0.4f;
				break;
			case 10:
				result = 0.63f;
				break;
			case 11:
				result = 0.5f;
				break;
			case 12:
				result = 0.4f;
				break;
			case 13:
				result = 0.4f;
				break;
			case 14:
				result = 0.43f;
				break;
			case 15:
				result = 0.43f;
				break;
		}

		return result;
	}
	bool GetSpikeMirrorX( int index )
	{
		// Per-map spike facing; map numbers outside 1 to 15 are not mirrored.
		bool result = false;

		switch ( index )
		{
			case 1:
				result = true;
				break;
			case 2:
				result = false;
				break;
			case 3:
				result = false;
				break;
			case 4:
				result = true;
				break;
			case 5:
				result = false;
				break;
			case 6:
				result = true;
				break;
			case 7:
				result = false;
				break;
			case 8:
				result = false;
				break;
			case 9:
				result = false;
				break;
			case 10:
				result = true;
				break;
			case 11:
				result = true;
				break;
			case 12:
				result = false;
				break;
			case 13:
				result = true;
				break;
			case 14:
				result = true;
				break;
			case 15:
				result = false;
				break;
		}

		return result;
	}

	void UpdateDebug()
	{
	}

	/// <summary>
	/// Keyed by the level offset 0 to 14 within a map. The default label shares case 0, so any
	/// other offset is not mirrored.
	/// </summary>
	bool GetSnoopyMirrorX( int index )
	{
		bool result = false;

		switch ( index )
		{
			default:
			case 0:
				result = false;
				break;
			case 1:
				result = true;
				break;
			case 2:
				result = true;
				break;
			case 3:
				result = true;
				break;
			case 4:
				result = true;
				break;
			case 5:
				result = false;
				break;
			case 6:
				result = false;
				break;
			case 7:
				result = false;
				break;
			case 8:
				result = true;
				break;
			case 9:
				result = true;
				break;
			case 10:
				result = true;
				break;
			case 11:
				result = false;
				break;
			case 12:
				result = false;
				break;
			case 13:
				result = false;
				break;
			case 14:
				result = false;
				break;
		}

		return result;
	}
	
	public void MapTextureNotFound(int mapGroupIndex)
	{
		Debug.LogWarning("Map group texture not ready! " + mapGroupIndex);
	}
	
	void UpdateMovement()
	{
		// Order matters: ClampPhase may step to another map and reset phase before snapping,
		// friction and positioning use it.
		ApplyForces();
		ClampPhase();
		ApplySnapping();
		ApplyStaticFriction();
		UpdatePositions();
		CheckHiddenMaps();
	}
	
	void CheckHiddenMaps()
	{
		// Slot 0 (the previous map) is only shown while moving back, with phase below 0. Slot 3 is
		// hidden past phase -0.5.
		if (mapData[0].hideMap && phase < 0)
		{
			mapData[0].HideMap(false);
		}
		else if (!mapData[0].hideMap && phase >= 0)
		{
			mapData[0].HideMap(true);
		}
		
		if (!mapData[3].hideMap && phase < -0.5f)
		{
			mapData[3].HideMap(true);
		}
		else if (mapData[3].hideMap && phase >= -0.5f)
		{
			mapData[3].HideMap(false);
		}
		
		// Fades the centre slot as phase nears 1, starting from phase 0.25. Alpha is clamp01(1 -
		// (phase - 0.5) / 0.5): 1 up to phase 0.5, 0.5 at 0.75 and 0 at 1.
		if (phase > 1 - fadeRange * 1.5f)
		{
			mapData[ 1 ].mapSection.sharedMaterial.SetFloat("_Alpha", Mathf.Clamp01(1 - (phase - (1 - fadeRange)) / fadeRange));
		}
		else if (phase < 0)
		{
			// Moving back fades the previous slot in with alpha -phase / 0.5, for example 0.5 at
			// phase -0.25. On map 0 there is no previous map, so it stays invisible.
			if (mapIndex <= 0)
			{
				mapData[ 0 ].mapSection.sharedMaterial.SetFloat("_Alpha", 0);
			}
			else
			{
				mapData[ 0 ].mapSection.sharedMaterial.SetFloat("_Alpha", Mathf.Clamp01(-phase / fadeRange));
			}
		}
	}
	
	void ClampPhase()
	{
        // Phase is taken from the auto-drag value each frame, or held at 0 otherwise. This
        // replaces whatever ApplyForces added, so slot positions follow the auto-drag.
        if ( m_autoDragging )
        {
            phase = m_dragValue * 0.01f;
        }
        else
        {
            phase = 0f;
        }
		
		bool shouldUseRestDicts = false;
		
		// Reaching phase 1 ends the transition. Drag state is cleared, the index moves on, the
		// slots rotate so the new map is in slot 1, and SetMap rebuilds their levels and textures.
		if (phase >= 1)
		{
			if (shouldUseRestDicts)
			{
				phase -= 1;
			}
			else
			{
				phase = 0;
				v = 0;
				
				autoForward = false;
				StopDrag();
			}
			
			this.mapIndex++;
			
			CycleMaps(true);
			SetMap(this.mapIndex, true, false);
		}
		else if (phase <= -1)
		{
			if (shouldUseRestDicts)
			{
				phase += 1;
			}
			else
			{
				phase = 0;
				v = 0;
				
				autoBack = false;
				StopDrag();
			}
			
			this.mapIndex--;
			
			CycleMaps(false);
			SetMap(this.mapIndex, false, false);
		}
		
		// At either end, phase is not allowed past the missing neighbour, and the drag value is
		// zeroed along with it.
		if (this.mapIndex <= 0)
		{
			if (phase < 0)
			{
				phase = 0;
                m_dragValue = 0.0f;
			}
		}
		else if (this.mapIndex >= maxIndex)
		{
			if (phase > 0)
			{
				phase = 0;
                m_dragValue = 0.0f;
			}
		}
		
		bool enableStuff = false;
		
		// The characters stay active when the player's level is on the current map, on the next
		// map while moving forward, or on the previous map while moving back. For example,
		// mapIndex 2 covers 31 to 45, and with phase > 0 it also accepts 45 to 60.
		if (PlayerProfile.progress > mapIndex * 15 && PlayerProfile.progress <= mapIndex * 15 + 15)
		{
			enableStuff = true;
		}
		else if (phase > 0 && PlayerProfile.progress >= mapIndex * 15 + 15 && PlayerProfile.progress <= mapIndex * 15 + 30)
		{
			enableStuff = true;
		}
		else if (phase < 0 && PlayerProfile.progress >= mapIndex * 15 - 15 && PlayerProfile.progress <= mapIndex * 15)
		{
			enableStuff = true;
		}
		
		// SetActive is only called on a change, to avoid toggling every frame.
		if (spike.gameObject.activeSelf != enableStuff)
		{
			spike.gameObject.SetActive(enableStuff);
		}
		
		if (snoopy.gameObject.activeSelf != enableStuff)
		{
			snoopy.gameObject.SetActive(enableStuff);
		}
		
		if (woodstock.gameObject.activeSelf != enableStuff)
		{
			woodstock.gameObject.SetActive(enableStuff);
		}
	}
	
	void ApplyForces()
	{
        // Frame time is capped at 1/30 s, and timeFactor rescales steps to 60 fps: 1 at 60 fps and
        // 2 at 30 fps.
        float deltaTime = Mathf.Min(Time.deltaTime, 1.0f / 30.0f);

        float timeFactor = deltaTime * 60.0f;
		
		if (autoForward)
		{
			// A forced push adds 0.2 per second to v until the last or first map is reached, where
			// the flag clears itself.
			if (mapIndex < maxIndex)
			{
				v += 0.2f * deltaTime;
			}
			else
			{
				autoForward = false;
			}
		}
		else if (autoBack)
		{
			if (mapIndex > 0)
			{
				v -= 0.2f * deltaTime;
			}
			else
			{
				autoBack = false;
			}
		}
		
		
		phase += v * timeFactor;
		// Damping removes 10% of the velocity per 60-fps frame.
		v -= v * damping * timeFactor;
	}
	
	void ApplySnapping()
	{
        float deltaTime = Mathf.Min( Time.deltaTime, 1.0f / 30.0f );
        float timeFactor = deltaTime * 60.0f;

		// Near rest (|phase| < 0.2), a spring pulls back toward 0 with the pull capped by
		// maxDelta. At phase 0.15, the clamp gives 0.1, so v drops by 0.1 × 0.01 = 0.001 per
		// 60-fps frame.
		if (Mathf.Abs(phase) < 0.2f)
		{	
			v += -Mathf.Clamp(phase, -maxDelta, maxDelta) * spring * timeFactor;
		}
		else if (phase > 0)
		{
			// Further out, the pull is toward ±1 at 2.5 times the strength, and it stays constant
			// until phase enters the last 0.1. At phase 0.5, the clamp gives 0.9, and v gains 0.1
			// × 0.01 × 2.5 = 0.0025.
			v += (1 - Mathf.Clamp(phase, 1 - maxDelta, 1)) * spring * timeFactor * 2.5f;
		}
		else
		{
			v += (-1 - Mathf.Clamp(phase, -1, -1 + maxDelta)) * spring * timeFactor * 2.5f;
		}
	}
	
	Transform tmp;
	
	MapData tmpData;
	
	void CycleMaps(bool forward)
	{
		// A forward rotation shifts every slot down one index, so the old centre becomes slot 0
		// and the old slot 0 wraps round to slot 3.
		if (forward)
		{
			tmp = maps[0];
			maps[0] = maps[1];
			maps[1] = maps[2];
			maps[2] = maps[3];
			maps[3] = tmp;
			
			tmpData = mapData[0];
			mapData[0] = mapData[1];
			mapData[1] = mapData[2];
			mapData[2] = mapData[3];
			mapData[3] = tmpData;
		}
		else
		{
			tmp = maps[3];
			maps[3] = maps[2];
			maps[2] = maps[1];
			maps[1] = maps[0];
			maps[0] = tmp;
			
			tmpData = mapData[3];
			mapData[3] = mapData[2];
			mapData[2] = mapData[1];
			mapData[1] = mapData[0];
			mapData[0] = tmpData;
		}
		
		// Slot indices now refer to different maps, so per-slot character visibility is reapplied.
		SetOptimizationState(optimizationState);
		
		// isOdd counts rotations modulo 2 so SetMap can keep it equal to the parity of mapIndex.
		isOdd = !isOdd;
	}
	
	bool isOdd = false;
	
	void ResetAlpha()
	{
		// These are shared materials, so the alpha applies to every renderer using them. Slot 0
		// starts invisible, and the rest start opaque.
		mapData[ 0 ].mapSection.sharedMaterial.SetFloat("_Alpha", 0);
		mapData[ 1 ].mapSection.sharedMaterial.SetFloat("_Alpha", 1);
		mapData[ 2 ].mapSection.sharedMaterial.SetFloat("_Alpha", 1);
		mapData[ 3 ].mapSection.sharedMaterial.SetFloat("_Alpha", 1);
	}
	
	void ResetTextures()
	{
		mapData[ 0 ].mapSection.sharedMaterial.mainTexture = textures[0];
		mapData[ 1 ].mapSection.sharedMaterial.mainTexture = textures[0];
		mapData[ 2 ].mapSection.sharedMaterial.mainTexture = textures[0];
		mapData[ 3 ].mapSection.sharedMaterial.mainTexture = textures[0];
	}
	
	void SetupMaps()
	{
		for ( int i = 0; i < mapData.Length; i++ )
		{
			// Only slot 0, the previous map, starts hidden; CheckHiddenMaps shows it while moving
			// back.
			mapData[i].HideMap((i == 0));
			
			// For example, mapIndex 2 gives first levels 16, 31, 46 and 61. On map 0, slot 0 would
			// get -14, and that value is replaced.
			int firstLevel = ((mapIndex - 1 + i) * 15) + 1;
			if (firstLevel < 0)
			{
				firstLevel = 46;
			}
			
			mapData[i].SetLevel(firstLevel);
		}
	}
	
	public void SetMap( int index, bool forward = true, bool carefulCheck = true )
	{
		mapIndex = index;
		
		bool odd = false;
		// Textures are checked before the slots are rebuilt, using the new mapIndex set just
		// above.
		CheckTextures( forward, carefulCheck );
		
		// Floor of half the index, doubled, minus the index is non-zero only for odd indices:
		// index 5 gives 4 - 5 = -1.
		if (Mathf.FloorToInt(index / 2.0f) * 2 - index != 0)
		{
			odd = true;
		}
		
		// One extra forward rotation when parities differ keeps isOdd matched to mapIndex after a
		// direct jump.
		if (odd != isOdd)
		{
			CycleMaps(true);
		}
		
		SetupMaps();
		ResetAlpha();
		
		CheckCharacters();
		
		UpdatePrevNextButtons();
	}
	
	public void UnlockNextMap()
	{
        // Starts the animated forward transition, which does nothing on the last map or while
        // already moving.
        AutoForward();
	}
	
	void CheckTextures( bool forward, bool carefulCheck = false)
	{
		// prevIndex becomes one more than the last mapGrouping entry that is at or below mapIndex.
		// nextIndex is the neighbouring group that should also be resident, chosen from the
		// mapSplitter threshold. Both groups are then loaded if they are not already present.
		int prevIndex = -1;
		int nextIndex = -1;
		
		// For example, mapGrouping {0, 4, 8} and mapIndex 5 give prevIndex 2. With mapSplitter {2,
		// 6}, 5 is not below 2, so nextIndex is 3.
		prevIndex = 0;
		for (int i = 0; i < mapGrouping.Length; i++)
		{
			if (mapGrouping[i] <= mapIndex)
			{
				prevIndex = i + 1;
			}
		}
		
		// Maps in the first group always pair group 1 with group 2.
		if (prevIndex == 0 || prevIndex == 1)
		{
			prevIndex = 1;
			nextIndex = 2;
		}
		else if (mapIndex < mapSplitter[prevIndex - 2])
		{
			nextIndex = prevIndex - 1;
		}
		else
		{
			nextIndex = prevIndex + 1;
		}
		
		if (prevIndex > -1 && !ScanForMapGroup(prevIndex))
		{
			// Missing groups are loaded, each one protecting the other needed group from eviction.
			ReplaceMapGroup(prevIndex, nextIndex);
		}
		
		if (nextIndex > -1 && !ScanForMapGroup(nextIndex))
		{
			ReplaceMapGroup(nextIndex, prevIndex);
		}
	}
	
	bool ScanForMapGroup(int mapGroup)
	{
		bool foundGroup = false;
		
		for (int i = 0; i < mapGroups.Length; i++)
		{
			if (mapGroups[i] == mapGroup)
			{
				foundGroup = true;
				break;
			}
		}
		
		return foundGroup;
	}
	
	void ReplaceMapGroup(int mapGroup, int protect)
	{
		int evictSlot = -1;
		int evictDistance = -1;
		
		// Evicts the slot whose group number is farthest from the wanted group; ties keep the
		// earlier slot. For example, mapGroups {1, 2, 3} loading 5 with 4 protected evicts slot 0
		// (distance 4).
		for (int i = 0; i < mapGroups.Length; i++)
		{
			if (mapGroups[i] != mapGroup && mapGroups[i] != protect)
			{
				int distance = Mathf.Abs(mapGroups[i] - mapGroup);
				if (distance > evictDistance)
				{
					evictDistance = distance;
					evictSlot = i;
				}
			}
		}
		
		if (evictSlot > -1)
		{
			mapGroups[evictSlot] = mapGroup;
			// Resource names are built from the group number. Resources.Load returns null for a
			// missing asset, which leaves a null texture in the slot.
			textures[evictSlot] = Resources.Load("MapGroup_" + mapGroup) as Texture;
			
			packedImages[evictSlot].LoadBin("PackedImage_" + mapGroup);
		}
		else
		{
			// Reached when every slot holds either the wanted group or the protected one.
			Debug.LogWarning("Unable to find a valid map group to replace");
		}
	}
	
	private float specialPixelOffset;
	private float oldPhase;
	
	void UpdatePositions()
	{
		// Parallax only shifts the anchors of slots 1 and 2, by 6 and 4 times the parallax
		// position.
		Vector3 pos1Offset = parallax.position * 0.0f;
		Vector3 pos2Offset = parallax.position * 6.0f;
		Vector3 pos3Offset = parallax.position * 4.0f;
		Vector3 pos4Offset = parallax.position * 0.0f;
		
		// Arch lift is 75 × uiScale × |sin(π × phase)|: zero at rest and at ±1, and at its peak
		// midway. With uiScale 1 and phase 0.5, it is 75.
		Vector3 posArchOffset = new Vector3(0, uiScale * 75 * Mathf.Abs(Mathf.Sin(Mathf.PI * phase)), 0);
		
		// Copies of the anchor positions let x be mirrored as 1 - x without moving the anchor
		// transforms.
		Vector3[] dummiesVector3 = new Vector3[4];
		
		for (int i = 0; i < 4; i++)
		{
			dummiesVector3[i] = dummies[i].position;
		}
		
		string debugString = "";
		
		if (phase >= 0)
		{
			Vector3 mapDummyOffset1 = new Vector3(0, 0, 0);
			Vector3 mapDummyOffset2 = new Vector3(0, 0, 0);
			Vector3 mapOffset1 = new Vector3(0, 0, 0);
			Vector3 mapOffset2 = new Vector3(0, 0, 0);
			
			if (!mapData[2].mirrorX)
			{
				mapDummyOffset1.x = -uiScale * specialPixelOffset;
			}
			if (!mapData[3].mirrorX)
			{
				mapDummyOffset2.x = -uiScale * specialPixelOffset;
			}
			
			if (!mapData[1].mirrorX)
			{
				mapOffset1.x = -uiScale * specialPixelOffset * 3.0f;
			}
			else
			{
				mapOffset1.x = uiScale * specialPixelOffset * 3.0f;
			}
			
			if (!mapData[0].mirrorX)
			{
				mapOffset2.x = -uiScale * specialPixelOffset * 3.0f;
			}
			else
			{
				mapOffset2.x = uiScale * specialPixelOffset * 3.0f;
			}
			
			// On even maps, anchors 0, 2 and 3 are mirrored before use.
			if (mapIndex % 2 != 1)
			{
				dummiesVector3[0].x = 1 - dummiesVector3[0].x; 
				dummiesVector3[3].x = 1 - dummiesVector3[3].x; 
				dummiesVector3[2].x = 1 - dummiesVector3[2].x; 
			}
			
			// Moving forward, each slot travels from its own anchor to the next lower one. Slot 0
			// wraps to anchor 3, pulled down by ten times the arch.
			maps[ 0 ].position = Vector3.Lerp(dummies[0].position + pos1Offset + mapOffset2, dummies[3].position + pos4Offset, phase) - posArchOffset*10;
			maps[ 1 ].position = Vector3.Lerp(dummies[1].position + pos2Offset, dummiesVector3[0] + pos1Offset + mapOffset1, phase) + posArchOffset*2;
			
			maps[ 2 ].position = Vector3.Lerp(dummiesVector3[2] + pos3Offset + mapDummyOffset1, dummies[1].position + pos2Offset, phase) + posArchOffset;
			
			
			// If anchors 2 and 3 lie on opposite sides of 0.5, anchor 2 is flipped so slot 3 stays
			// on one side while it moves into slot 2's place.
			if (dummiesVector3[2].x < 0.5f && dummiesVector3[3].x > 0.5f || dummiesVector3[2].x > 0.5f && dummiesVector3[3].x < 0.5f)
			{
				dummiesVector3[2].x = 1 - dummiesVector3[2].x;
			}
			
			
			maps[ 3 ].position = Vector3.Lerp(dummiesVector3[3] + pos4Offset,  dummiesVector3[2] + pos3Offset + mapDummyOffset2, phase) + posArchOffset;
			
			// Scales follow the same shift, so slot 1 grows from 1 toward slot 0's 3.1 as it
			// leaves.
			maps[ 0 ].localScale = Mathf.Lerp(scales[ 0 ], scales[ 3 ], phase) * Vector3.one;
			maps[ 1 ].localScale = Mathf.Lerp(scales[ 1 ], scales[ 0 ], phase) * Vector3.one;
			maps[ 2 ].localScale = Mathf.Lerp(scales[ 2 ], scales[ 1 ], phase) * Vector3.one;
			maps[ 3 ].localScale = Mathf.Lerp(scales[ 3 ], scales[ 2 ], phase) * Vector3.one;
		}
		else
		{
			Vector3 mapDummyOffset1 = new Vector3(0, 0, 0);
			Vector3 mapDummyOffset2 = new Vector3(0, 0, 0);
			Vector3 mapOffset1 = new Vector3(0, 0, 0);
			Vector3 mapOffset2 = new Vector3(0, 0, 0);
			
			if (!mapData[1].mirrorX)
			{
				mapDummyOffset1.x = -uiScale * specialPixelOffset;
			}
			if (!mapData[2].mirrorX)
			{
				mapDummyOffset2.x = -uiScale * specialPixelOffset;
			}
			
			if (!mapData[3].mirrorX)
			{
				mapOffset1.x = -uiScale * specialPixelOffset * 3.5f;
			}
			else
			{
				mapOffset1.x = uiScale * specialPixelOffset * 3.5f;
			}
			
			if (!mapData[0].mirrorX)
			{
				mapOffset2.x = -uiScale * specialPixelOffset * 3.5f;
			}
			else
			{
				mapOffset2.x = uiScale * specialPixelOffset * 3.5f;
			}
			
			// Moving back mirrors the same anchors on odd maps, the opposite parity to the forward
			// branch.
			if (mapIndex % 2 == 1)
			{
				dummiesVector3[0].x = 1 - dummiesVector3[0].x; 
				dummiesVector3[3].x = 1 - dummiesVector3[3].x; 
				dummiesVector3[2].x = 1 - dummiesVector3[2].x; 
			}

			// Moving back, each slot travels to the next higher anchor. Slot 3 wraps to anchor 0,
			// lowered by ten times the arch.
			maps[ 0 ].position = Vector3.Lerp(dummiesVector3[0] + pos1Offset + mapOffset2, dummies[1].position + pos2Offset, -phase) + posArchOffset*2;
			
			maps[ 1 ].position = Vector3.Lerp(dummies[1].position + pos2Offset, dummiesVector3[2] + pos3Offset + mapDummyOffset1, -phase) + posArchOffset;
			
			if (dummiesVector3[2].x < 0.5f && dummiesVector3[3].x > 0.5f || dummiesVector3[2].x > 0.5f && dummiesVector3[3].x < 0.5f)
			{
				dummiesVector3[2].x = 1 - dummiesVector3[2].x;
			}
			
			maps[ 2 ].position = Vector3.Lerp(dummiesVector3[2] + pos3Offset,  dummiesVector3[3] + pos4Offset, -phase) + posArchOffset;
			
			maps[ 3 ].position = Vector3.Lerp(dummies[3].position + pos4Offset, dummies[0].position + pos1Offset + mapOffset1, -phase) - posArchOffset*10;
			
			maps[ 0 ].localScale = Mathf.Lerp(scales[ 0 ], scales[ 1 ], -phase) * Vector3.one;
			maps[ 1 ].localScale = Mathf.Lerp(scales[ 1 ], scales[ 2 ], -phase) * Vector3.one;
			maps[ 2 ].localScale = Mathf.Lerp(scales[ 2 ], scales[ 3 ], -phase) * Vector3.one;
			maps[ 3 ].localScale = Mathf.Lerp(scales[ 3 ], scales[ 0 ], -phase) * Vector3.one;
		}
		
		
		if (phase != oldPhase)
		{
			// The map moved, so it settles again once it comes to rest.
			isStatic = false;
			
			if (debugString != string.Empty)
			{
				Debug.Log(debugString);
			}
		}
		
		// Kept so the next frame can tell whether the map moved.
		oldPhase = phase;
	}
	
	bool isStatic = true;
	
	void ApplyStaticFriction()
	{
		// The map settles only when phase and velocity are both under 0.01, it was moving before,
		// and at least 0.1 s have passed since lastDrag.
		if (Mathf.Abs(phase) < 0.01f && Mathf.Abs(v) < 0.01f && !frameInput && !isStatic && Time.time > lastDrag + 0.1f)
		{
			isStatic = true;
			
			phase = 0;
			v = 0;
			
			// Settling snaps to exact rest and attempts a memory cleanup, limited to once every 30
			// seconds.
			CleanMemory();
		}
		
		frameInput = false;
	}
	
	/// <summary>
	/// Starts at -1 so the first frame at rest applies state 0 through Optimize.
	/// </summary>
	private int optimizationState = -1;
	private int newOptimizationState = -1;
	
	void Optimize()
	{
		// State 0 is chosen once phase is within ±0.1, and it is only reapplied on a change.
		if (Mathf.Abs(phase) < 0.1f)
		{
			newOptimizationState = 0;
		}
		
		if (optimizationState != newOptimizationState)
		{
			SetOptimizationState(newOptimizationState);
		}
	}
	
	void SetOptimizationState ( int index )
	{
		optimizationState = index;
		
		switch (index)
		{
			case 0:
				// Characters run only when the player's level is on slot 1 or 2, and only slot 1's
				// map character is shown.
				if (IsSnoopyOnMap(1) || IsSnoopyOnMap(2))
				{
					snoopy.enabled = true;
					spike.enabled = true;
					if (PlayerProfile.itemWoodstock > 0)
					{
						woodstock.enabled = true;
					}
				}
				else
				{
					snoopy.enabled = false;
					woodstock.enabled = false;
					spike.enabled = false;
				}
				
				mapData[0].HideCharacter(true);
				mapData[1].HideCharacter(false);
				mapData[2].HideCharacter(true);
				mapData[3].HideCharacter(true);
			break;
		}
	}
	
	bool IsSnoopyOnMap (int index)
	{
		// The range is 15 levels inclusive: firstLevel 16 covers 16 to 30.
		return (PlayerProfile.progress >= mapData[index].firstLevel && PlayerProfile.progress <= mapData[index].firstLevel + 14);
	}
	
	public void UpdatePrevNextButtons()
	{
		if (mapIndex < maxIndex)
		{
			// The label shows the next map's level range; mapIndex 0 gives "16 - 30". From
			// mapIndex 6 on, the spaces are dropped: mapIndex 6 gives "106-120".
			if ((mapIndex + 1) * 15 < 100)
			{
				mapButtons.default_nextText.text = string.Empty + (15 * (mapIndex + 1) + 1) + " - " + (15 * (mapIndex + 2));
			}
			else
			{
				mapButtons.default_nextText.text = string.Empty + (15 * (mapIndex + 1) + 1) + "-" + (15 * (mapIndex + 2));
			}
			
			UI.SetVertexAlpha( mapButtons.default_Next.transform, 1.0f );
			mapButtons.nextOn = true;
		}
		else
		{
			mapButtons.default_nextText.text = " ";
			// With no neighbour on that side, the button is dimmed to half alpha, its label
			// blanked and its flag cleared.
			UI.SetVertexAlpha(mapButtons.default_Next.transform, 0.5f);
			mapButtons.nextOn = false;
		}
		
		if (mapIndex > 0)
		{
			if ((mapIndex - 1) * 15 < 100)
			{
				// The previous map's range; mapIndex 2 gives "16 - 30".
				mapButtons.default_prevText.text = string.Empty + (15 * (mapIndex - 1) + 1) + " - " + (15 * (mapIndex));
			}
			else
			{
				mapButtons.default_prevText.text = string.Empty + (15 * (mapIndex - 1) + 1) + "-" + (15 * (mapIndex));
			}
			UI.SetVertexAlpha( mapButtons.default_Prev.transform, 1.0f );
			mapButtons.prevOn = true;
		}
		else
		{
			mapButtons.default_prevText.text = " ";
			UI.SetVertexAlpha(mapButtons.default_Prev.transform, 0.5f);
			mapButtons.prevOn = false;
		}
		
		// Both labels are rebuilt after their text changes.
		mapButtons.default_prevText.RebuildText(false);
		mapButtons.default_nextText.RebuildText(false);
	}
	
	void CleanMemory()
	{
		// Runs at most once every 30 seconds. lastMemoryCleaning starts at 0, so the first call
		// needs more than 30 seconds of play time.
		if (Time.time > lastMemoryCleaning + 30)
		{
			lastMemoryCleaning = Time.time;
			Resources.UnloadUnusedAssets();
		}
	}

	public void ShowWoodstockOrSpike()
	{
		// Reloads the scene named "map" only when the spike item is owned; otherwise nothing
		// happens.
		if ( PlayerProfile.itemSpike > 0 )
		{
			Application.LoadLevel( "map" );
		}
	}
}
