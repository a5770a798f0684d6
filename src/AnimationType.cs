using UnityEngine;
using System.IO;

/// <summary>
/// Parsed frame data: per frame and layer, four vertices stored as 16-bit X,Y pairs, and a sprite
/// index per layer.
/// </summary>
public class AnimationType
{	
	//Private vars
	private int		m_frames;					/// Number of frames in the animation
	private int		m_layers;					/// Number of layers in the animation
	private int		m_defaultColour;			/// The default colour used (has all the layer tints in one int)
	private int[] 	m_colourLayer 	= new int[8];	/// The tint layers seperated
	
	private int	 	m_flippedTextLayer;			/// The special "Tombstone" text layer we can flip
	/// <summary>
	/// The third dimension is eight values: X,Y for vertices 0 to 3.
	/// </summary>
	private int[,,]	m_animData;					/// Type {frame, layer, {xyzxyzxyzxyz}}
	private int[] 	m_imageIndex;				/// What sprite positions to use
	private int[] 	m_colourArray	= new int[16]; /// Use to populate the vertex colour array
	
	//Global scale variable
	private float	scale			= 0.05f;
	
	//------------
	//Vertex data
	private Vector3[,][]	vertices;
	private float	oldUIScale = -1;
	private float	oldScale = -1;
	
	private bool	oldMirrorX;
	
	public AnimationType(string filename)
	{	
		//Load from filename
		TextAsset binData = Resources.Load(filename) as TextAsset;
		
		Stream anim_stream = new MemoryStream(binData.bytes);
		
		BinaryReader binReader = new BinaryReader(anim_stream);
		
		m_frames = BinaryHelper.ReadShort(ref binReader);
		m_layers = BinaryHelper.ReadShort(ref binReader);

		for (int i = 0; i < 8; ++i)
		{
			m_colourLayer[i] = BinaryHelper.ReadByte(ref binReader);
		}
		
		m_defaultColour = BinaryHelper.ReadInt32(ref binReader);
		// One byte after the default colour is skipped.
		anim_stream.Seek(1, SeekOrigin.Current);
		
		m_imageIndex = new int[m_layers];
		for (int i = 0; i < m_layers; ++i)
		{
			m_imageIndex[i] = BinaryHelper.ReadShort(ref binReader);
		}
		
		int count = 0;
		bool endOfData = false;
		
		// A file shorter than declared stops reading at the first failed read; the remaining
		// entries stay zero.
		m_animData	= new int[m_frames, m_layers, 8];
		for (int fCounter = 0; fCounter < m_frames; ++fCounter)
		{
			for (int lCounter = 0; lCounter < m_layers; ++lCounter)
			{
				for (int dataCount = 0; dataCount < 8; ++dataCount)
				{
					if (!endOfData)
					{
						try
						{
							m_animData[fCounter, lCounter, dataCount] = BinaryHelper.ReadShort(ref binReader);
							++count;
						}
						catch
						{
							endOfData = true;
							Debug.LogWarning("Warning: " + filename + " \nStopped at Element: (" + fCounter + ", " + lCounter + ", " + dataCount + ")!");
						}
					}
				}
			}
		}
		
		binReader.Close();
		anim_stream.Close();

		
		for (int i = 0; i < 16; i+=4)
		{

			//Set the default colour int, add an extra byte of data (Auxillary Data)
			m_colourArray[i + 0] = (m_defaultColour & 0x00FF0000) >> 16;
			m_colourArray[i + 1] = (m_defaultColour & 0x0000FF00) >> 8;
			m_colourArray[i + 2] = (m_defaultColour & 0x000000FF);
			m_colourArray[i + 3] = 255;
		}
	}
	
public AnimationType(ref TextAsset binData)
	{	
		Stream anim_stream = new MemoryStream(binData.bytes);
		
		BinaryReader binReader = new BinaryReader(anim_stream);
		
		m_frames = BinaryHelper.ReadShort(ref binReader);
		m_layers = BinaryHelper.ReadShort(ref binReader);

		for (int i = 0; i < 8; ++i)
		{
			m_colourLayer[i] = BinaryHelper.ReadByte(ref binReader);
		}
		
		m_defaultColour = BinaryHelper.ReadInt32(ref binReader);
		anim_stream.Seek(1, SeekOrigin.Current);
		
		m_imageIndex = new int[m_layers];
		for (int i = 0; i < m_layers; ++i)
		{
			m_imageIndex[i] = BinaryHelper.ReadShort(ref binReader);
		}
		
		int count = 0;
		bool endOfData = false;
		
		m_animData	= new int[m_frames, m_layers, 8];
		for (int fCounter = 0; fCounter < m_frames; ++fCounter)
		{
			for (int lCounter = 0; lCounter < m_layers; ++lCounter)
			{
				for (int dataCount = 0; dataCount < 8; ++dataCount)
				{
					if (!endOfData)
					{
						try
						{
							m_animData[fCounter, lCounter, dataCount] = BinaryHelper.ReadShort(ref binReader);
							++count;
						}
						catch
						{
							endOfData = true;
						}
					}
				}
			}
		}
		
		binReader.Close();
		anim_stream.Close();
		
		// Releases the source asset memory once its bytes have been parsed.
		Resources.UnloadUnusedAssets();
		
		for (int i = 0; i < 16; i+=4)
		{

			//Set the default colour int, add an extra byte of data (Auxillary Data)
			m_colourArray[i + 0] = (m_defaultColour & 0x00FF0000) >> 16;
			m_colourArray[i + 1] = (m_defaultColour & 0x0000FF00) >> 8;
			m_colourArray[i + 2] = (m_defaultColour & 0x000000FF);
			m_colourArray[i + 3] = 255;
		}
	}
	
	/// <summary>
	/// Recalculate the vertex array - done once for a fixed flip setting
	/// </summary>
	/// <param name='frame'>
	/// Frame.
	/// </param>
	/// <param name='mirrorX'>
	/// Mirror x.
	/// </param>
	public void 	RefreshVertices(int frame, bool mirrorX)
	{	
		if (vertices == null)
		{
			vertices = new Vector3[m_frames, m_layers][];
			
			for (int f = 0; f < m_frames; ++f)
			{
				for (int l = 0; l < m_layers; ++l)
				{
					vertices[f, l] = new Vector3[4];
				}
			}
		}
		
		
		// Cache key: the combined UI scale, the animation scale and the mirror flag; the arrays
		// are only rebuilt when one of them changes.
		float newScale = UI.GetScale() * UI.GetUIScale();	
		//early out if its the same as last time
		if (newScale == oldUIScale && scale == oldScale && oldMirrorX == mirrorX)
		{
			return;
		}
		
		for (int f = 0; f < m_frames; ++f)
		{
			for (int l = 0; l < m_layers; ++l)
			{
				//Recalcuate
				for (int vCounter = 0; vCounter < 4; ++vCounter)
				{	
					// Y is negated to turn file coordinates, which grow downward, into Unity's
					// upward Y; each layer sits 0.25 further toward the camera, scaled, so later
					// layers draw on top.
					vertices[f, l][vCounter] = new Vector3(scale * (m_animData[f, l, 0 + (2*vCounter)])*newScale, -1 * scale * (m_animData[f, l, 1 + (2*vCounter)])*newScale, -0.25f * l * newScale);
					
					if (mirrorX)
					{
						vertices[f, l][vCounter].x = -vertices[f, l][vCounter].x;
					}	
				}
			}
		}
		
		oldUIScale 	= newScale;
		oldScale	= scale;
		oldMirrorX 	= mirrorX;
	}
	
	/// <summary>
	/// Gets the precalculated vertices of a frame and layer
	/// </summary>
	public Vector3[] GetVertices(int frame, int layer, bool mirrorX)
	{
		// Returns the cached array; RefreshVertices must run first and sets the mirror, the
		// argument here is ignored.
		return vertices[frame, layer];
	}
	
	/// <summary>
	/// Gets a single vertex on demand
	/// </summary>
	/// <returns>
	/// The vertex.
	/// </returns>
	/// <param name='n'>
	/// N.
	/// </param>
	/// <param name='frame'>
	/// Frame.
	/// </param>
	/// <param name='layer'>
	/// Layer.
	/// </param>
	/// <param name='mirrorX'>
	/// Mirror x.
	/// </param>
	public Vector3 GetVertex(int n, int frame, int layer, bool mirrorX)
	{
		float newScale = UI.GetScale() * UI.GetUIScale();
		Vector3 result = new Vector3(scale * (m_animData[frame, layer, 0 + (2*n) ])*newScale, (scale * (m_animData[frame, layer, 1 + (2*n)])*newScale)*-1.0f, -0.25f * layer * newScale);
					
		if (mirrorX)
		{
			result.x = -result.x;
		}
		
		return result;		
	}
	
	public int GetImageIndex(int layer)
	{
		return m_imageIndex[layer];
	}
	
	public int GetLayers()
	{
		return m_layers;	
	}
	
	public int GetFrames()
	{
		return m_frames;	
	}
	
	public void SetScale(float scale)
	{
		// Stored as one twentieth of the public scale; GetScale multiplies it back, so SetScale(1)
		// stores 0.05, the default.
		this.scale = scale * (1.0f/20.0f);	
	}
	
	public float GetScale()
	{
		return (scale * 20.0f);	
	}
	
}
