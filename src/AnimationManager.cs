/*
 * Plays a layered sprite animation by building one textured quad GameObject per layer from
 * meshSeed and moving each quad's four vertices on every update from an AnimationType loaded from
 * a TextAsset or a named resource. Start finds or spawns the PackedImage that supplies UVs and
 * materials. CompareHashCodes then loads the animation the first time a source is seen, and
 * reapplies materials whenever the packed image object changes. While playing, Update calls
 * UpdateFrame, which draws the frame held in currentFrame and then derives the next frame from
 * accumulated time at frameRate, capped at MAX_SKIP ahead, wrapping or stopping at the end. Layer
 * quads are created lazily after each load and can be collapsed into one merged mesh, after which
 * frame updates stop.
 */
using UnityEngine;


public class AnimationManager : MonoBehaviour 
{
	
	public bool 			playOnAwake = true;
	public bool 			isLooping = true;
	public bool				mirrorX;
	public bool				clipAnim = false;
	public bool				inheritScale = false;
	public bool				mergeMeshes = false;
	public bool				parentScale = false;
	public float 			frameRate = 30f;
	public Color 			tintColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	public Color			tint1 = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	/// <summary>
	/// Layer indices that receive tint1 in GetVertexColours; -1 matches no layer, so the defaults
	/// tint nothing (likewise layers2 and layers3).
	/// </summary>
	public int[] 			layers1 = { -1, -1, -1 };
	public Color			tint2 = new Color(0.0f, 0.0f, 0.0f, 1.0f);
	public int[] 			layers2 = { -1, -1, -1 };
	public Color			tint3 = new Color(0.0f, 0.0f, 0.0f, 1.0f);
	public int[] 			layers3 = { -1, -1, -1 };
	public float			clipDist = 0.3f;
	public float 			vertexScale = 1.0f;
	public Material 		overrideMaterial;
	public AnimationType 	anim;
	private GameObject[] 	meshes;
	/// <summary>
	/// Stays negative until CompareHashCodes loads from a source; once set, reassigning
	/// resourceFile or textAsset does not reload through CompareHashCodes.
	/// </summary>
	private int 			fileHashCode = -1;
	/// <summary>
	/// Starts at -1 so the first CompareHashCodes that sees a packed image always runs
	/// SetupMaterial.
	/// </summary>
	private int             packedHashCode = -1;
	public int 				currentFrame = 0;
	private float 			currentFrameRate = 30f;
	private float 			MIN_FRAME_RATE = 0.01f;
	public bool 			isPlaying = false;
	public float 			forcedScale = 1.0f;
	public bool 			boundsRequired = true;
	public bool				unloadAssetsOnLoad = true;
	public Object 			resourceFile;
	public Object 			packedImage;
	public TextAsset 		textAsset;
	public MeshFilter[]		meshFilters;
	public Object			meshSeed;
	
	private PackedImage		 packedImageInstance;
	private bool 			isSetup = false;
	private Mesh[] 			meshList;
	private float			startTime = 0.0f;
	private Color			baseColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	private int 			oldFrame = -1;
	/// <summary>
	/// Indices 0,1,2 and 3,2,1 followed by the same triangles in reverse winding, so each layer
	/// quad faces both ways.
	/// </summary>
	private int[]			triangles = { 0, 1, 2, 3, 2, 1, 2, 1, 0, 1, 2, 3 };
	
	private float			pauseTime = 0.0f;
	public bool				isPaused = false;
	public bool				overrideGlobalPause = false;
	public int 				totalFrames = 0;
	public bool 			hasLooped = false;
	/// <summary>
	/// The most frames currentFrame may advance in one UpdateFrame.
	/// </summary>
	private static int 		MAX_SKIP = 4;
	public bool 			clearDataAfterLoading = false;
	/// <summary>
	/// Static, so one flag halts Update in every instance except those with overrideGlobalPause.
	/// </summary>
	public static bool 		globalPause;
	
	private Color[] 		colors;
	private MeshFilter 		mergedMesh;
	private bool 			wasUpdatedOnThisFrame;
	public bool 			colorChanged;
	private bool 			meshesMerged = false;
	private float 			animationTime;
	private Vector3[] 		tmpVertices;
	private bool 			meshArrayPopulated;
	public bool				scaleOnAwake = false;
	
	
	
	public void Start()
	{
		//Save initial pause status as it can be changed later
		bool		pausedFromStart = isPaused;
		
		//Start the working data
		FindPackedImage();
		
		if (resourceFile == null && textAsset == null)
		{
			Debug.LogWarning("Dat File Missing! Select an animation .dat file from the Resource folder");
		}
		
		// Loads the animation on this first call because fileHashCode is still negative.
		CompareHashCodes();
		
		isSetup = true;
		
		//Paused from start, call a forced update, once, and disable updates from here
		if (pausedFromStart)
		{
			// Draws one frame so an object paused from the start still shows a pose; disabling the
			// component stops Update until it is enabled again.
			UpdateFrame();			
			enabled = false;
		}
	}
	
	//------------------------------------------------ PUBLIC -------------------------------------------------//
	
	public void		CheckForChanges()
	{
		CompareHashCodes();
	}
	
	public void 		Play()
	{
		// Ignored while already playing, so a second Play does not restart timing.
		if (isPlaying == false)
		{
			startTime = Time.time;
			animationTime = startTime;
			currentFrame = 0;
			totalFrames = 0;
			hasLooped = false;
		
			//Only setup the connection if we've got an animation
			if (resourceFile != null || textAsset != null || clearDataAfterLoading)
			{
				// Playback needs a source, or data cleared after loading, plus a packed image;
				// without them only the timing reset and mesh activation happen.
				if (packedImageInstance != null)
				{
					isPlaying = true;
					isPaused = false;
				}
			}		
		
			if (meshes != null)
			{
				foreach (GameObject m in meshes)
				{
					if (m != null)
					{
						m.SetActive(true);
					}
				}
			}
		}
	}

	/// <summary>
	/// Collapses the layer quads into one mesh with four vertices and one triangle pair per layer,
	/// copying their current vertices and UVs, destroying each layer object and disabling the
	/// component; UpdateFrame returns at its first check from then on.
	/// </summary>
	private void	MergeAllLayers()
	{
		meshesMerged = true;
		
		int layerCount = anim.GetLayers();
		
		//Get the originals
		Vector3[] finalMesh = new Vector3[layerCount * 4];
		Vector2[] finalUVs = new Vector2[layerCount * 4];
		int[] 	  finalTris = new int[layerCount * 6];
		// Kept in a field so SetMergedAlpha can edit the alpha and reassign it later.
		colors = new Color[layerCount * 4];
		
		Debug.Log("Merging " + layerCount + " layers");
	
		//Copy the data across in the correct order
		for (int i = 0; i < meshFilters.Length; ++i)
		{
			for (int k = 0; k < 4; ++k)
			{
				finalMesh[i * 4 + k] = meshFilters[i].mesh.vertices[k];
				finalUVs[i * 4 + k] = meshFilters[i].mesh.uv[k];
				colors[i * 4 + k] = Color.white;
			}
			
			// Layer i owns vertices 4i to 4i+3; for i = 2 the triangles are 8,9,10 and 11,10,9,
			// one winding each.
			finalTris[i * 6 + 0] = 0 + i * 4;
			finalTris[i * 6 + 1] = 1 + i * 4;
			finalTris[i * 6 + 2] = 2 + i * 4;
			finalTris[i * 6 + 3] = 3 + i * 4;
			finalTris[i * 6 + 4] = 2 + i * 4;
			finalTris[i * 6 + 5] = 1 + i * 4;
	
			//Destroy the redundant stuff
			Destroy(meshFilters[i].gameObject);
		}
		
		//Instantiate the mesh seed prefab
		Mesh newMesh = new Mesh();
		newMesh.MarkDynamic();
		newMesh.RecalculateBounds();
		
		newMesh.vertices = finalMesh;
		newMesh.uv = finalUVs;
		newMesh.triangles = finalTris;
		newMesh.colors = colors;
		
		// meshSeed must carry a MeshFilter; the copy is parented at this transform's local origin.
		GameObject simpleMesh = Instantiate(meshSeed, Vector3.zero, Quaternion.identity) as GameObject;
		mergedMesh = simpleMesh.GetComponent<MeshFilter>();
		mergedMesh.transform.parent = transform;
		mergedMesh.transform.localPosition = Vector3.zero;
		mergedMesh.mesh = newMesh;
		
		//Pause the update loop
		enabled = false;
	}
	
	/// <summary>
	/// Has effect only after MergeAllLayers; it writes the same alpha into every vertex colour and
	/// reassigns the array, because editing the field alone leaves the mesh unchanged.
	/// </summary>
	public void 		SetMergedAlpha(float alpha)
	{
		if (colors != null && mergedMesh != null)
		{
			for (int i = 0; i < colors.Length; ++i)
			{
				colors[i].a = alpha;
			}
			
			mergedMesh.mesh.colors = colors;
		}
	}
	
	private void 		Update()
	{
		if (globalPause && !overrideGlobalPause)
		{
			return;
		}
		
		if (isPlaying && !isPaused)
		{
			UpdateFrame();
		}
		
		wasUpdatedOnThisFrame = false;
	}
	
	/// <summary>
	/// Hides the layer objects rather than destroying them, and Play shows them again. CancelInvoke
	/// drops any pending Invoke calls on this component.
	/// </summary>
	public void 		Stop()
	{
		if (isPlaying)
		{
			isPlaying = false;
			CancelInvoke();
		}
		
		if (meshes != null)
		{
			foreach (GameObject m in meshes)
			{
				if (m != null)
				{
					m.SetActive(false);	
				}
			}
		}
	}
	
	public void 		Resume()
	{
		isPaused = false;
	}
	
	/// <summary>
	/// Time only accumulates inside UpdateFrame, so frames are not skipped when Resume lets updates
	/// continue.
	/// </summary>
	public void 		Pause()
	{
		isPaused = true;
		pauseTime = Time.time;
	}
	
	/// <summary>
	/// UpdateFrame draws the frame held in currentFrame before advancing it, so SetFrame followed
	/// by UpdateFrame shows the requested frame; afterwards currentFrame holds the time-derived
	/// next value.
	/// </summary>
	public void			FreezeAtFrame(int frame)
	{
		if (anim == null)
		{
			return;
		}
		
		SetFrame(frame);
		
		UpdateFrame();
		
		Pause();
	}
	
	/// <summary>
	/// The next UpdateFrame draws frame 0, but the frame after it is still derived from accumulated
	/// time, which is not reset here.
	/// </summary>
	public void			Rewind()
	{
		currentFrame = 0;
	}
	
	/// <summary>
	/// With 20 frames, SetFrame(25) gives 19 and SetFrame(-3) gives 0.
	/// </summary>
	public void			SetFrame(int n)
	{
		if (anim != null)
		{
			// The upper bound is the last valid frame index.
			currentFrame = Mathf.Clamp(n, 0, anim.GetFrames() - 1);
		}
	}
	
	/// <summary>
	/// Reads from textAsset when it is set, otherwise from the resource named file, then resizes
	/// the per-layer arrays; clearing meshArrayPopulated makes the next UpdateFrame rebuild the
	/// quads.
	/// </summary>
	public void 		LoadAnimation(string file)
	{	
		currentFrame = 0;
		startTime 	= Time.time;
		animationTime = startTime;
		
		DestroyMeshes();
		
		// -1 means there was no previous animation, so the new one keeps its default scale;
		// otherwise the old scale carries over, or with inheritScale the lossy x scale times
		// vertexScale, for example 2 x 1.5 = 3.
		float scale = -1f;
		
		if (anim != null)
		{
			scale = anim.GetScale();
			
			if (inheritScale)
			{
				scale = transform.lossyScale.x * vertexScale;
			}
		}
		
		if (textAsset != null)
		{
			anim = new AnimationType(ref textAsset);
		}
		else
		{	
			anim = new AnimationType(file);
		}
		
		if (unloadAssetsOnLoad)
		{
			Resources.UnloadUnusedAssets();
		}
		
		if (scale > 0)
		{
			anim.SetScale(scale);
		}
		
		meshArrayPopulated = false;
		hasLooped = false;
		
		meshFilters = new MeshFilter[anim.GetLayers()];
		meshList 	= new Mesh[anim.GetLayers()];
		meshes 		= new GameObject[anim.GetLayers()];		
		
		// Clears the sources so CompareHashCodes cannot reload them; Play still allows playback
		// because it also accepts clearDataAfterLoading.
		if (clearDataAfterLoading)
		{
			resourceFile = null;
			textAsset = null;
		}

	}
	
	/// <summary>
	/// Same steps as the string overload, but a null newAsset keeps the current anim and only
	/// rebuilds the arrays for it.
	/// </summary>
	public void 		LoadAnimation(ref TextAsset newAsset)
	{
		currentFrame = 0;
		startTime 	= Time.time;
		animationTime = startTime;
		
		DestroyMeshes();
		
		float scale = -1f;
		
		if (anim != null)
		{
			scale = anim.GetScale();
			
			if (inheritScale)
			{
				scale = transform.lossyScale.x * vertexScale;
			}
		}
		
		if (newAsset != null)
		{
			anim = new AnimationType(ref newAsset);
		}
				
		if (scale > 0)
		{
			anim.SetScale(scale);
		}
		
		meshArrayPopulated = false;
		hasLooped = false;
		
		meshFilters = new MeshFilter[anim.GetLayers()];
		meshList 	= new Mesh[anim.GetLayers()];
		meshes 		= new GameObject[anim.GetLayers()];	
		
		if (clearDataAfterLoading)
		{
			resourceFile = null;
			textAsset = null;
		}
		
	}
	
	/// <summary>
	/// vertexScale takes only the first scale set while it is still 1, and inheritScale and
	/// scaleOnAwake reuse that value. AnimationType stores scale/20 and GetScale multiplies by 20,
	/// so GetScale returns the value passed here.
	/// </summary>
	public void 		SetScale(float scale, bool forceRefresh = false)
	{
		if (anim != null)
		{
			if (vertexScale == 1)
			{
				vertexScale = scale;
			}
			
			anim.SetScale(scale);
			
			//Force a redraw of the frame
			if (forceRefresh)
			{
				UpdateFrame();
			}
		}
	}
	
	public float 		GetScale()
	{
		if (anim == null)
		{
			Debug.Log("AnimationManager::GetScale anim null");
			return -1;
		}
		
		return anim.GetScale();
	}
	
	/// <summary>
	/// colorChanged turns on for any alpha other than 1 and is not cleared here, so every later
	/// UpdateMesh rewrites the vertex colours; the UpdateFrame call also advances the frame timing.
	/// </summary>
	public void 		SetAlpha(float alpha)
	{
		baseColor.a = alpha;
		if (alpha!=1.0f)
        {
            colorChanged = true;
        }
		UpdateFrame();
	}
	
	/// <summary>
	/// Sets one shared array on every layer mesh; each quad has four vertices, so it should hold
	/// four colours. Tints are not applied, and UpdateMesh overwrites these colours while
	/// colorChanged is set.
	/// </summary>
	public void			SetColor(ref Color[] colors)
	{
		for (int i=0; i<meshFilters.Length; ++i)
		{
			meshFilters[i].mesh.colors = colors;
		}
	
	}
	
	/// <summary>
	/// Returns the live array rather than a copy; each load replaces it.
	/// </summary>
	public void		GetMeshFilters(ref MeshFilter[] meshesRef)
	{
		meshesRef = meshFilters;
	}
	
	public void 		UpdateFrame()
	{
		if (meshesMerged)
		{
			return;
		}
		
		CompareHashCodes();
		
		// The frame drawn on this call is the one stored by the previous call or by SetFrame; the
		// next one is computed below.
		int newFrame 	= Mathf.Clamp(currentFrame, 0, anim.GetFrames());
		int layerCount 	= anim.GetLayers();
		int lastFrame 	= currentFrame;
		animationTime += Time.deltaTime;
		
		// At frameRate 30, with 0.2 s accumulated and a 0.02 s delta, (0.2 + 0.02) * 30 = 6.6
		// rounds to 7; adding the delta looks one step ahead.
		currentFrame = Mathf.RoundToInt((animationTime - startTime + Time.deltaTime) * frameRate);	
		
		//Move through the layers
		bool populated = true;
		// A layer that throws, for example from GetUVs with no packed image, is skipped and leaves
		// the array flagged for another populate pass.
		for (int layer = 0; layer < layerCount; ++layer)
		{
			try
			{
				UpdateMesh(newFrame, layer);
			}
			catch
			{
				//Just wait for a valid mesh on next update!
				populated = false;
			}
		}
		
		//Merge if we can and required
		if (mergeMeshes)
		{
			MergeAllLayers();
		}	
		
		// A failed layer leaves the array unpopulated, so its quad is created on a later update.
		meshArrayPopulated = populated;
		
		//Protect the current frame! DO NOT skip too many
		if (currentFrame - lastFrame > MAX_SKIP)
		{
			currentFrame = lastFrame + MAX_SKIP;
		}
		
		// Raises hasLooped one step early: with 20 frames, lastFrame 16 and currentFrame 18, 18 +
		// 2 = 20 >= 19 sets it before the wrap.
		if (currentFrame >= anim.GetFrames() - 1 || currentFrame + (currentFrame - lastFrame) >= anim.GetFrames() - 1)
		{
			hasLooped = true;
		}
		
		//Protect the animation loop!
		if (currentFrame > anim.GetFrames() - 1)
		{
			hasLooped = true;
			
			if (isLooping)
			{
				startTime = Time.time;
				animationTime = startTime;
				lastFrame = 0;
				currentFrame = 0;
			}
			else
			{
				//Make sure we're at the last valid frame
				currentFrame = anim.GetFrames() - 1;
				Stop();
			}
		}
		
		// Runs when UpdateFrame is reached before Start has set isSetup, for example through
		// SwitchAnimation; playback is then stopped and the layers hidden once.
		if (!isSetup)
		{
			isSetup = true;
			Stop();
		}
		
		wasUpdatedOnThisFrame = true;
	}
	
	/// <summary>
	/// Writes this layer's quad for the given frame, creating it first while the array is
	/// unpopulated; colours are rewritten only when colorChanged is set.
	/// </summary>
	private void 	UpdateMesh(int frame, int layer)
	{
		if (!meshArrayPopulated)
		{
			PopulateMeshArray(frame, layer);
		}
		
		MeshFilter 	currentMeshFilter 	= meshFilters[layer];
		Mesh 		currentMesh 		= meshList[layer];
		
		if (currentMesh != null)
		{
			if (colorChanged)
			{
				currentMesh.colors = GetVertexColours(layer);
			}
			
			//Only clip if told to and if the mesh is big (i.e. a plane)
			if (clipAnim)
			{
				//temp arrays
				tmpVertices = GetVertices(frame, layer);
				
				bool aboveLimit = false;
				// A quad with any corner beyond clipDist * GetScale() in x or y is moved 1000
				// units left as a whole. With clipDist 0.3 and scale 1 the limit is 0.3, so a
				// corner at x = 0.4 moves all four corners.
				float limit = (clipDist * anim.GetScale());
				
				for (int i = 0; i < tmpVertices.Length; ++i)
				{
					if (Mathf.Abs(tmpVertices[i].x) > limit || Mathf.Abs(tmpVertices[i].y) > limit)
					{
						aboveLimit = true;
					}
				}
	
				if (aboveLimit)
				{
					//Move vertices off screen since theyre out of bounds
					for (int i = 0; i < tmpVertices.Length; ++i)
					{
						tmpVertices[i] = tmpVertices[i] + new Vector3(-1000, 0, 0);	
					}
				}
				
				currentMesh.vertices = tmpVertices;
			}
			else
			{
				currentMesh.vertices = GetVertices(frame, layer);
			}
		}
		else
		{
			Debug.Log(gameObject.name + " currentMesh null");
		}
	}
	
	/// <summary>
	/// Computes each corner from the frame data on demand, multiplied by forcedScale and mirrored
	/// in x when mirrorX is set.
	/// </summary>
	private Vector3[] GetVertices(int frame, int layer)
	{
		Vector3[] vert = new Vector3[4];
		vert[0] = anim.GetVertex(0, frame, layer, mirrorX) * forcedScale;
		vert[1] = anim.GetVertex(1, frame, layer, mirrorX) * forcedScale; 
		vert[2] = anim.GetVertex(2, frame, layer, mirrorX) * forcedScale;
		vert[3] = anim.GetVertex(3, frame, layer, mirrorX) * forcedScale; 
		return vert;
	}
	
	private Vector2[] GetUVs(int layer)
	{
		if(anim == null)
			Debug.Log("AnimationManager::GetUVs anim null in " + gameObject.name);
		
		// If FindPackedImage still finds nothing, the GetUVs call below throws, and the catch in
		// UpdateFrame retries on the next update.
		if (packedImageInstance == null)
		{
			Debug.Log("AnimationManager::GetUVs packedImageInstance null in " + gameObject.name);
			FindPackedImage();
		}
		
		int imageIndex = anim.GetImageIndex(layer);	
		Vector2[] uvs = packedImageInstance.GetUVs(imageIndex);
		return uvs;
	}
	
	/// <summary>
	/// Multiplies baseColor by a tint for each matching entry in its layer list, then by tintColor.
	/// Layer 2 in layers2 with tint2 (0,0,0,1) and alpha 0.5 gives black at 0.5. A layer listed
	/// twice is tinted twice.
	/// </summary>
	private Color[] GetVertexColours(int layer)
	{
		Color realTintColor = new Color(baseColor.r, 
										baseColor.g, 
										baseColor.b,
										baseColor.a);
		
		if (layers1.Length > 0 || layers2.Length > 0 || layers3.Length > 0)
		{
			foreach (int l in layers1)
			{
				if (l == layer)
				{
					realTintColor *= tint1;
				}
			}
			
			foreach (int l in layers2)
			{
				if (l == layer)
				{
					realTintColor *= tint2;
				}
			}
			
			foreach (int l in layers3)
			{
				if (l == layer)
				{
					realTintColor *= tint3;
				}
			}
		}
		
		Color[] ret = new Color[]{
			tintColor * realTintColor,
			tintColor * realTintColor,
			tintColor * realTintColor,
			tintColor * realTintColor
		};
		
		return ret;
	}
	
	/// <summary>
	/// A resourceFile load sets fileHashCode, so the textAsset branch is skipped, although
	/// LoadAnimation(string) still prefers textAsset; Jolt and SwitchAnimation reload explicitly.
	/// </summary>
	private void 		CompareHashCodes()
	{
		if (resourceFile != null && fileHashCode < 0)
		{
			fileHashCode = resourceFile.GetHashCode();
			LoadAnimation(resourceFile.name);
		}
				
		if (textAsset != null && fileHashCode < 0)
		{
			fileHashCode = textAsset.GetHashCode();
			LoadAnimation(ref textAsset);
		}
		
		
		//The packed image is a prefab instance so we can use it to check if the packed images have changed
		if (packedImageInstance != null)
		{
			// A different packed image object, including the first one seen, reapplies materials
			// to the existing layers.
			if (packedImageInstance.gameObject.GetHashCode() != packedHashCode)
			{
				packedHashCode = packedImageInstance.gameObject.GetHashCode();
				//Packed image has changed, so we need to check the material used and connections with it
				
				SetupMaterial();
			}
		}
	}
	
	/// <summary>
	/// Builds a quad only when meshes[layer] is null, so a retry after a failed pass skips layers
	/// that already exist.
	/// </summary>
	private void 	PopulateMeshArray(int frame, int layer)
	{
		if (meshes[layer] == null)
		{
            Mesh lMesh = new Mesh();
            lMesh.MarkDynamic();
			
			lMesh.vertices 	= GetVertices(frame, layer);
			lMesh.uv 		= GetUVs(layer);
			lMesh.triangles = triangles;
			lMesh.colors	= GetVertexColours(layer);
			// Later updates rewrite only vertices and never recalculate bounds, so large fixed
			// bounds keep the moving quad from being culled.
			lMesh.bounds	= new Bounds(lMesh.bounds.center, new Vector3(40000f, 100f, 1000f));
			
			meshes[layer] = Instantiate(meshSeed, Vector3.zero, Quaternion.identity) as GameObject;
			MeshFilter mf = meshes[layer].GetComponent<MeshFilter>();
			
			meshFilters[layer] = mf;
			mf.mesh = lMesh;
			
			meshList[layer] = lMesh;
			meshes[layer].transform.parent = transform;
			meshes[layer].transform.localPosition 	= Vector3.zero;
			meshes[layer].transform.localScale		= Vector3.one;
			
			SetupLayerMaterial(layer);
		}
	}
	
	/// <summary>
	/// With overrideMaterial set, the packed image first receives the override texture's size; then
	/// each existing layer gets its material and name, while layers created later get theirs in
	/// PopulateMeshArray.
	/// </summary>
	public void 		SetupMaterial()
	{
		//Force the image override
		if (overrideMaterial != null)
		{
			packedImageInstance.OverrideTextureDim(overrideMaterial.mainTexture.width,
				overrideMaterial.mainTexture.height);
		}
		
		//Recieve the packed image instance and set the UVs based on this
		if (packedImageInstance)
		{
			if (meshes!=null)
			{
				for (int i=0; i<meshes.Length; ++i)
				{
					SetupLayerMaterial(i);
				}
			}
		}
	}
	
	private void		SetupLayerMaterial(int layer)
	{
		if (meshes[layer] != null)
		{	
			if (overrideMaterial == null)
			{
				//Set up the material we'll use
				meshes[layer].renderer.material = packedImageInstance.packedImageMaterial;
			}
			else
			{
				//Set up the override material
				meshes[layer].renderer.material = overrideMaterial;
			}

			meshes[layer].name = "Layer " + layer + ": " + packedImageInstance.GetSubImage(anim.GetImageIndex(layer)).name;
		}
	}
	
	public GameObject[]	GetMeshes()
	{
        return meshes;
	}
	
	/// <summary>
	/// meshList is left for LoadAnimation to replace; clearing meshArrayPopulated makes the next
	/// update rebuild the quads.
	/// </summary>
	private void		DestroyMeshes()
	{
		if (meshes != null)
		{
			foreach (GameObject g in meshes)
			{
				if (g)
				{
					Destroy(g);
				}
			}
		}
		
		meshes = null;
		meshFilters = null;
		meshArrayPopulated = false;
	}
	
	/// <summary>
	/// Prefers a tagged PackedImage named like the packedImage prefab, and the last match wins
	/// because the loop does not stop. Otherwise it spawns the prefab and renames the copy so later
	/// name searches find it, then falls back to any tagged scene object.
	/// </summary>
	public void 		FindPackedImage()
	{

		if (packedImage != null)
		{
			GameObject[] packedImages = GameObject.FindGameObjectsWithTag("PackedImage");
			if (packedImages != null)
			{
				foreach (GameObject g in packedImages)
				{
					PackedImage pi = g.GetComponent<PackedImage>();
					if (pi && pi.name == packedImage.name)
					{
						packedImageInstance = pi;
					}
				}
			}
			
			//If we haven't found one spawn the packed image
			if (packedImageInstance == null)
			{
				GameObject spawnedObject = Instantiate(packedImage, Vector3.zero, Quaternion.identity) as GameObject;
				PackedImage spawnedImage = null;
				if (spawnedObject)
				{
					spawnedImage = spawnedObject.GetComponent<PackedImage>();
				}
				
				if (spawnedImage)
				{
					packedImageInstance = spawnedImage;
					spawnedImage.name = packedImage.name;
				}
				else
				{
					Debug.LogWarning("Packed Image Prefab Error: Packed Image prefab did not contain\nthe Packed Image class! This instance cannot be used!");
					Destroy(spawnedObject);
				}
			}
		}
		
		//If we still haven't a Packed Image instance, look for one in the scene
		if (packedImageInstance == null)
		{
			GameObject 	sceneObj 	= GameObject.FindWithTag("PackedImage");
			PackedImage sceneImage 		= null;
			if (sceneObj != null)
			{
				sceneImage = sceneObj.GetComponent<PackedImage>();
			}

			if (sceneImage != null)
			{
				Debug.LogWarning("No valid Packed Image prefab was specified! This is risky!\nUsing the 1st Packed Image instance found in the scene");
				packedImageInstance = sceneImage;	
			}
			else
			{
				Debug.LogWarning("Unable to start animation: No valid Packed Image prefab specified and no\nPacked Images found in the scene");
			}
		}
		
		if (packedImageInstance && playOnAwake)
		{
			Play ();
		}
	}
	
	/// <summary>
	/// Returns the current instance of the packed image assigned to this animation.
	/// </summary>
	/// <returns>
	/// The packed image instance.
	/// </returns>
	public PackedImage	GetPackedImageInstance()
	{
		return packedImageInstance;
	}
	
	//MONOBEHAVIOUR UNITY SYSTEMS
	
	void OnDisable()
	{
		
	}
	
	/// <summary>
	/// Runs on every enable, the first time before Start. OnDisable leaves isPlaying set, so Play
	/// here restarts timing only after Stop or if playback never began.
	/// </summary>
	void OnEnable()
	{
		
		if (playOnAwake)
		{
			Play();
		}
		
		if (scaleOnAwake)
		{			
			SetScale(vertexScale, false);
		}
	}
	
	/// <summary>
	/// Loads the animation and calls UpdateFrame at once, which creates the new quads.
	/// </summary>
	public void SwitchAnimation(string newAnimation)
	{
		currentFrame 	= 0;
		startTime 		= Time.time;
		animationTime = startTime;
		LoadAnimation(newAnimation);
		
		UpdateFrame();
	}
	
	/// <summary>
	/// Replaces the current model by using its respective textasset so that
	/// our switch dont need to search the resource folder again
	/// </summary>
	/// <param name='newAnimation'>
	/// New animation.
	/// </param>
	public void SwitchAnimation(ref TextAsset newAnimation)
	{
		currentFrame 	= 0;
		startTime 		= Time.time;		
		animationTime = startTime;
		LoadAnimation(ref newAnimation);
		
		UpdateFrame();
	}
	
	public void	Jolt()
	{
		// Reloads only while the object is active in the hierarchy.
		if (gameObject.activeInHierarchy)
        {
			// With neither source, as after a load with clearDataAfterLoading, the TextAsset path
			// rebuilds the loaded animation.
			if (textAsset != null || resourceFile == null)
			{
				SwitchAnimation(ref textAsset);
			}
			else
			{
				// The TextAsset path avoids a resource lookup by name.
				SwitchAnimation(resourceFile.name); 
			}
		}
	}
}
