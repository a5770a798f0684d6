/*
 * Drives one map section of 15 level slots starting at firstLevel: level numbers, earned stars,
 * friend faces, the red marker on the current level, the map texture and an animated character.
 * SetLevel is the entry point. When firstLevel changes, it marks the section dirty and reloads the
 * quad table, texture and character; Update then refreshes one slot per frame until all 15 are
 * done. CleanMapNow does all 15 at once. Visibility is decided against PlayerProfile.progress.
 * Hidden parts are moved far out of view rather than deactivated. The section number
 * floor(firstLevel / 15) + 1 picks the Map_, Character_ and texture assets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MapData : MonoBehaviour
{
	public Renderer mapSection;
	public AnimationManager character;
	public StreamingMap streamingMap;

	public int textureIndex;
	public int dirtyIndex;

	/// <summary>
	/// It starts true, so the first SetLevel on an unfinished section runs SetupLevels.
	/// </summary>
	bool allActivated = true;
	public int firstLevel = 1;

	public Transform numberObj;
	public Transform redObj;
	public Transform pathObj;
	public Transform starsObj;
	public Transform facesObj;
	public Renderer redButton;

	public FastQuadTable quadTable;
	public UnityEngine.Object[] starPrefabs;

	public bool mirrorX;

	public bool hideMap;
	public bool hidePath;
	bool hideCharacter;

	bool isDirty;

	UIText[] numbers;
	Transform[] starsTr;

	bool starsCreated;

	bool hasBatched;

	bool isPlayingTappedAnimation;

	bool hasPlayedFrame;

	bool checkCharacterAgain;
	float checkCharacterAt;
	bool canTryAgain = true;
	
	/// <summary>
	/// -1 forces the first ChangeTexture to search the groups.
	/// </summary>
	int prevGroupIndex = -1;

	void Awake() 
	{
		// The array holds 15 slots; numberObj children fill it by index.
		numbers = new UIText[15];
		
		for (int i = 0; i < numberObj.childCount; i++) {
			numbers[i] = numberObj.GetChild(i).GetComponent<UIText>();
		}
		
		// Running the hide check in Awake makes the map and character positions match hideMap
		// before the first frame.
		CheckHideMap ();
	}

	void Start()
	{
		// Stars must be created first, because ActivateStars returns early until starsCreated is
		// set.
		CreateStars ();
		ActivateStars ();

		foreach(UIText number in numbers)
		{
			if (number != null)
			{
				number.UpdateString();
			}
		}

		// The labels are refreshed once more 0.8 seconds later.
		StartCoroutine(RefreshText());
	}

	IEnumerator RefreshText()
	{
		yield return new WaitForSeconds(0.8f);
		Debug.LogWarning ("MapData::RefreshText");
		
		foreach(UIText number in numbers)
		{
			if (number != null)
			{
				number.UpdateString();
			}
		}
	}

	void CreateStars()
	{
		float UIScale = UI.GetScale() * UI.GetUIScale();
		
		// Each of the 15 slots gets three stars under starsObj child i and two faces under
		// facesObj child i. Those parents need at least 15 children, and starPrefabs needs at
		// least four entries.
		for(int i = 0; i < 15; i++)
		{
			GameObject star0 = Instantiate(starPrefabs[0], Vector3.zero, Quaternion.Euler(90, 0, 0)) as GameObject;
			GameObject star1 = Instantiate(starPrefabs[1], Vector3.zero, Quaternion.Euler(90, 0, 0)) as GameObject;
			GameObject star2 = Instantiate(starPrefabs[2], Vector3.zero, Quaternion.Euler(90, 0, 0)) as GameObject;
			GameObject face0 = Instantiate(starPrefabs[3], Vector3.zero, Quaternion.Euler(90, 0, 0)) as GameObject;
			GameObject face1 = Instantiate(starPrefabs[3], Vector3.zero, Quaternion.Euler(90, 0, 0)) as GameObject;
			
			Transform tr0 = star0.transform;
			Transform tr1 = star1.transform;
			Transform tr2 = star2.transform;
			Transform tr3 = face0.transform;
			Transform tr4 = face1.transform;
			
			Transform parent = starsObj.GetChild(i);
			Transform faceParent = facesObj.GetChild(i);
			
			ScreenScale screenScale = parent.GetComponent<ScreenScale>();

			// Offsets combine the slot's ScreenScale with the global UI scale; with scale 1 and
			// UIScale 2 the first star sits at x = −64.
			float scale = screenScale.scale * screenScale.corr;
			
			tr0.parent = parent;
			tr1.parent = parent;
			tr2.parent = parent;
			tr3.parent = faceParent;
			tr4.parent = faceParent;
			
			tr0.localPosition = new Vector3(-32f*scale*UIScale, -0.01f, -30f*scale*UIScale);
			tr1.localPosition = new Vector3(00f*scale*UIScale, -0.01f, -37f*scale*UIScale);
			tr2.localPosition = new Vector3(37f*scale*UIScale, -0.01f, -31f*scale*UIScale);
			tr3.localPosition = new Vector3(67f*scale*UIScale, -0.15f, 8f*scale*UIScale);
			tr4.localPosition = new Vector3(15f*scale*UIScale, -0.15f, 8f*scale*UIScale);
			
			tr0.localScale = Vector3.one;
			tr1.localScale = Vector3.one;
			tr2.localScale = Vector3.one;
			tr3.localScale = Vector3.one;
			tr4.localScale = Vector3.one;
			
			UI.VertexScale(tr0, Vector3.one * scale);
			UI.VertexScale(tr1, Vector3.one * scale);
			UI.VertexScale(tr2, Vector3.one * scale);

			Vector3 mirrored = Vector3.one;
			mirrored.x = -1;
			// Faces are mirrored in x and grow slightly per slot, from 1.3 at slot 0 to 1.44 at
			// slot 14. Their children are mirrored back at plain scale.
			UI.VertexScale(tr3, mirrored * scale * (1.3f + i*0.01f));
			UI.VertexScale(tr4, mirrored * scale * (1.3f + i*0.01f));
			UI.VertexScale(tr3.GetChild(0), mirrored * scale);
			UI.VertexScale(tr4.GetChild(0), mirrored * scale);
		}

		starsCreated = true;
	}


	void ActivateStars()
	{
		if (!starsCreated)
			return;
		
		for (int i = 0; i < numberObj.childCount; i++)
		{
			ActivateStars(i);
		}
	}

	void ActivateStars(int i)
	{
		if (!starsCreated)
			return;
		
		// The star holders are cached once from starsObj's children.
		if (starsTr == null || starsTr.Length == 0)
		{
			starsTr = new Transform[starsObj.childCount];
			
			for (int s = 0; s < starsObj.childCount; s++)
			{
				starsTr[s] = starsObj.GetChild(s);
			}
		}
		
		// Every holder is first moved back under starsObj so that GetChild(i) below finds it by
		// index. The final loop moves them under the matching numberObj child, so this order must
		// hold on every call.
		for(int t = 0; t < starsTr.Length; t++)
		{
			starsTr[t].parent = starsObj;
		}

		int level = i+firstLevel;
		

		// pre-display logic
		if (level < PlayerProfile.progress || level == PlayerProfile.progress && PlayerProfile.blockerProgress > -1)
		{
			// The last three children are the stars, and the first nstars of them are enabled;
			// with nstars 2, two show and the third is hidden.
			int nstars = PlayerProfile.GetStars(level-1);
			Transform starsHolder = starsObj.GetChild(i);
			int childCount = starsHolder.childCount;
			
			int dispCounter = 0;
			for (int s = childCount-3; s < childCount; s++)
			{
				starsHolder.GetChild(s).renderer.enabled = dispCounter < nstars;

				dispCounter++;
			}
		}
		
		else
		{
			Transform starsHolder = starsObj.GetChild(i);
			int childCount = starsHolder.childCount;
			
			int dispCounter = 0;
			for (int s = childCount-3; s < childCount; s++)
			{
				starsHolder.GetChild(s).renderer.enabled = false;
				dispCounter++;
			}
		}


		ActivateFaces (i);

		for(int t = 0; t < starsTr.Length; t++)
		{
			starsTr[t].parent = numberObj.GetChild(t);
		}
	}

	void ActivateFaces(int i)
	{
		Transform friendHolder = facesObj.GetChild(i);
		int level = i+firstLevel;

		try
		{
			// An empty id hides both face slots.
			string facebookId = GameManager.Instance.GetFriendIDWithLevelMaxAt(level-1);
			
			if (facebookId != string.Empty)
			{
				FaceAtlas faceAtlas = SocialManager.Instance.GetComponent<FaceAtlas>();
				
				// The atlas is loaded on demand, with the coroutine run on GameManager.
				if (!faceAtlas.isAtlasLoaded)
				{
					Debug.LogWarning("Atlas not loaded yet!");
					
					faceAtlas.PopulateAtlasIndex();
					GameManager.Instance.StartCoroutine(faceAtlas.LoadAtlas());
				}
				
				ScreenScale screenScale = friendHolder.GetComponent<ScreenScale>();
				
				// The face is 0.625 of the holder's scale, with x negated to mirror it.
				float scale = screenScale.scale * screenScale.corr * 0.5f * 1.25f;
				
				// Child 0 shows friends on levels already reached and child 1 friends on levels
				// ahead; the other child is hidden.
				if (level <= PlayerProfile.progress)
				{
					friendHolder.GetChild(0).renderer.enabled = true;
					friendHolder.GetChild(0).GetChild(0).renderer.enabled = true;

					GameManager.Instance.faceAtlas.SetMesh(friendHolder.GetChild(0).GetChild(0).gameObject, facebookId);
					
					UI.VertexScale(friendHolder.GetChild(0).GetChild(0), new Vector3(-scale, scale, scale));
					
					friendHolder.GetChild(1).renderer.enabled = false;
					friendHolder.GetChild(1).GetChild(0).renderer.enabled = false;
				}
				else
				{
					friendHolder.GetChild(1).renderer.enabled = true;
					friendHolder.GetChild(1).GetChild(0).renderer.enabled = true;

					GameManager.Instance.faceAtlas.SetMesh(friendHolder.GetChild(1).GetChild(0).gameObject, facebookId);
					
					UI.VertexScale(friendHolder.GetChild(1).GetChild(0), new Vector3(-scale, scale, scale));
					
					friendHolder.GetChild(0).renderer.enabled = false;
					friendHolder.GetChild(0).GetChild(0).renderer.enabled = false;
				}
			}
			else
			{
				friendHolder.GetChild(0).renderer.enabled = false;
				friendHolder.GetChild(0).GetChild(0).renderer.enabled = false;
				
				friendHolder.GetChild(1).renderer.enabled = false;
				friendHolder.GetChild(1).GetChild(0).renderer.enabled = false;
			}
		}
		catch (System.Exception e)
		{
			Debug.LogWarning("Facebook faces error in MapData: " + e.Message);
		}
	}

	public void SetLevel(int index)
	{
		// Assets reload only when firstLevel changes; the visibility steps below run on every
		// call.
		if (index != this.firstLevel)
		{
			this.firstLevel = index;
			
			MarkDirty();
			LoadQuadTable();
			ChangeTexture();
			LoadCharacter();
		}

		if (this.firstLevel > PlayerProfile.progress)
		{
			// Labels and red markers are moved 1000 units away while the section is not yet
			// reached.
			numberObj.localPosition = new Vector3(1000f, 0f, 0f);
			redObj.localPosition = new Vector3(1000f, 0f, 0f);
		}
		else
		{
			numberObj.localPosition = Vector3.zero;
			redObj.localPosition = Vector3.zero;


			// The whole section counts as completed when firstLevel + 15 < progress; for example,
			// firstLevel 16 with progress 32.
			if (this.firstLevel+15 < PlayerProfile.progress)
			{
				if (!allActivated)
				{
					ActivateAll();
				}
			}
			else if (allActivated)
			{
				SetupLevels();
			}


		}

		// Past the last streamed section the map and character are hidden; with maxIndex 2, any
		// index above 45.
		if (index > (streamingMap.maxIndex+1)*15)
		{
			HideMap(true);
			HideCharacter(true);
		}
	}
	
	public void HideMap(bool result)
	{
		// Beyond the streamed range the map stays hidden whatever the caller asks.
		if (this.firstLevel > (streamingMap.maxIndex+1)*15)
		{
			result = true;
		}


		if (hideMap != result)
		{
			hideMap = result;
			
			CheckHideMap();
		}
	}

	public void HidePath(bool result)
	{
		
		if (hidePath != result)
		{
			hidePath = result;
			
			CheckHidePath();
		}
	}

	public void HideCharacter(bool result)
	{
		if (this.firstLevel > (streamingMap.maxIndex+1)*15 || PlayerProfile.progress < this.firstLevel)
		{
			// firstLevel 16 is exempt from the forced character hide.
			if (this.firstLevel != 16 )
			{
				result = true;
			}
		}

		if (hideCharacter != result)
		{
			hideCharacter = result;
			
			CheckHideCharacter();
		}
	}

	void CheckHideMap()
	{
		if (hideMap)
		{
			quadTable.transform.localPosition = new Vector3(0f, 20000f, 20000f);
		}
		else
		{
			quadTable.transform.localPosition = new Vector3(0f, 0f, 0f);
		}
		
		CheckHideCharacter();
	}

	void CheckHidePath()
	{
		if (pathObj.childCount > 0)
		{
			if (hidePath)
			{
				pathObj.GetChild(0).localPosition = new Vector3(1000f, 0f, 0f);
			}
			else
			{
				pathObj.GetChild(0).localPosition = new Vector3(0f, 0f, 0f);
			}
		}
	}

	void CheckHideCharacter()
	{
		if (hideCharacter || hideMap)
		{
			// The character is hidden only after Update has run once. Before that it stays
			// visible, and Update rechecks two frames later.
			if (hasPlayedFrame)
			{
				character.enabled = false;
				character.transform.localPosition = new Vector3(0f, 20000f, 20000f);
			}
			else
			{
				character.enabled = true;
				character.transform.localPosition = new Vector3(0f, 0f, 0f);
				
				this.checkCharacterAgain = true;
				this.checkCharacterAt = Time.time+Time.deltaTime*2f;
			}
		}
		else
		{
			character.enabled = true;
			character.transform.localPosition = new Vector3(0f, 0f, 0f);
		}
	}

	void LoadQuadTable()
	{
		// firstLevel 1 gives Map_1, while 15 and 16 both give Map_2.
		int quadTableId = (Mathf.FloorToInt(firstLevel*1f / 15f)+1);
		string filename = "Map_"+quadTableId;
		
		if (filename != quadTable.filename)
		{
			// A map loads only within the streamed range, or when maxIndex is 0.
			if( quadTableId <= (streamingMap.maxIndex+1) || streamingMap.maxIndex == 0)
				quadTable.Load(filename);
		}
	}

	void LoadCharacter()
	{
		isPlayingTappedAnimation = false;
		
		int characterId = (Mathf.FloorToInt(firstLevel*1f / 15f)+1);
		string filename = "Character_"+characterId;
		
		if (character != null)
		{
			if( characterId <= (streamingMap.maxIndex+1) || streamingMap.maxIndex == 0)
			{
				// The asset and frame are cleared before switching, so the new animation starts
				// from frame 0.
				character.textAsset = null;
				character.currentFrame = 0;
				character.SwitchAnimation(filename);
				character.Play();
			}
		}
		
	}

	public void PlayTappedAnimation()
	{
		int characterId = (Mathf.FloorToInt(firstLevel*1f / 15f)+1);
		string filename = "Character_"+characterId+"b";


		if (character != null)
		{
			if( characterId <= (streamingMap.maxIndex+1) || streamingMap.maxIndex == 0)
			{
				// The flag blocks retriggering until LoadCharacter clears it.
				if (!isPlayingTappedAnimation)
				{
					isPlayingTappedAnimation = true;

					character.textAsset = null;
					character.currentFrame = 0;
					character.SwitchAnimation(filename);
					character.Play();

					// Duration at 30 frames per second; 31 frames gives 1 second, after which
					// LoadCharacter restores the idle animation.
					float seconds = (character.anim.GetFrames()-1)*1f / 30f;

					// Cancels only a pending LoadCharacter, so a pending ChangeTexture retry still
					// runs.
					CancelInvoke("LoadCharacter");
					Invoke("LoadCharacter", seconds);
				}
			}
		}
	}

	void ChangeTexture()
	{
		int characterId = (Mathf.FloorToInt(firstLevel*1f / 15f)+1);

		int mapGroupIndex = GetMapGroupIndex();

		// A search runs when the group differs from the current texture's group or has changed
		// since the last call.
		if (mapGroupIndex != streamingMap.mapGroups[textureIndex] || prevGroupIndex != mapGroupIndex)
		{
			// find closest group
			int idx = -1;
			for (int i = 0; i < streamingMap.mapGroups.Length; i++)
			{
				if (streamingMap.mapGroups[i] == mapGroupIndex)
				{
					idx = i;
					break;
				}
			}
			
			if (idx > -1)
			{
				canTryAgain = true;
				textureIndex = idx;
				mapSection.sharedMaterial.mainTexture = streamingMap.textures[idx];
				
				if (character != null)
				{
					if( characterId <= (streamingMap.maxIndex+1) || streamingMap.maxIndex == 0)
					{
						character.packedImage = streamingMap.packedImages[idx];
						character.FindPackedImage();
					}
				}
			}
			else
			{
				// One retry runs after 0.05 seconds, and a second miss is reported to
				// streamingMap. canTryAgain is reset only when a group is found.
				if (canTryAgain)
				{
					canTryAgain = false;
					Debug.LogWarning ("Texture group not ready! Trying again: " + mapGroupIndex);
					
					Invoke("ChangeTexture", 0.05f);
				}
				else
				{
					streamingMap.MapTextureNotFound(mapGroupIndex);
				}
			}
		}

		// This is recorded even on a miss, but the retry still searches, because the current
		// texture's group differs.
		prevGroupIndex = mapGroupIndex;
	}

	int GetMapGroupIndex()
	{
		return streamingMap.GetMapGroupIndex(firstLevel);
	}

	public void MarkDirty()
	{
		isDirty = true;
		// The Update refresh restarts from slot 0.
		dirtyIndex = 0;
	}
	
	
	void ActivateAll()
	{
		allActivated = true;
		for (int i = 0; i < numbers.Length; i++)
		{
			// All numbers are shown and every red marker is hidden.
			numbers[i].gameObject.SetActive(true);
			redObj.GetChild(i).renderer.enabled = false;
		}
		ActivateStars();
	}

	void SetupLevels()
	{
		allActivated = false;
		
		// If the section's last level is current and blocked with blockerProgress > −1, the whole
		// section is activated; for example, firstLevel 16 with progress 30.
		if (PlayerProfile.progress == this.firstLevel+14 && PlayerProfile.blockerLevel == PlayerProfile.progress && PlayerProfile.blockerProgress > -1)
		{
			ActivateAll();
		}
		else
		{
			for (int i = 0; i < numbers.Length; i++)
			{
				// Numbers show for levels before progress, and the slot equal to progress gets the
				// red marker, which is kept in redButton.
				numbers[i].gameObject.SetActive(i+firstLevel < PlayerProfile.progress);

				bool isRed = (i+firstLevel==PlayerProfile.progress);
				redObj.GetChild(i).renderer.enabled = isRed;
				if (isRed)
				{
					redButton = redObj.GetChild(i).renderer;
				}
			}
			ActivateStars();
		}
	}

	void Update()
	{
		hasPlayedFrame = true;

		if (isDirty)
		{
			// One slot is refreshed per frame, so a full refresh takes 15 frames.
			if (dirtyIndex < 15)
			{
				ActivateStars(dirtyIndex);
				numbers[dirtyIndex].SetString(""+ (firstLevel + dirtyIndex));
				
				dirtyIndex++;
			}
			else
			{
				isDirty = false;
			}
		}

		// The character hide that was put off is rechecked once its time has passed.
		if (checkCharacterAgain && Time.time > checkCharacterAt)
		{
			checkCharacterAgain = false;
			CheckHideCharacter();
		}
	}

	public void CleanMapNow()
	{
		// The same work as the Update refresh, done in one call, with the dirty state cleared.
		for (int i = 0; i < 15; i++)
		{
			ActivateStars(i);
			numbers[i].SetString(""+ (firstLevel + i));
		}
		dirtyIndex = 0;
		isDirty = false;
	}
}
