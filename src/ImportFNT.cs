/*
 * Reads an XML font description (info, common, pages, chars and kernings sections) from a text
 * asset into lookup tables of glyphs and kerning pairs. Awake calls Read when both the font file
 * and the material are set; Read walks the font element's children and hands each section to its
 * parser. Glyphs are stored with UVs normalized against the material's main texture size and quad
 * vertices built from their offsets, keyed by letter name or by numeric id depending on
 * formatContainsLetterName. The Get and GetKerning overloads then look entries up by char, string
 * or int.
 */
using UnityEngine;
using System.Collections;
using System.Xml;

public class ImportFNT : MonoBehaviour {
    /// <summary>
    /// One glyph as parsed from a char element, plus four UVs and four quad vertices derived from
    /// it; a lookup miss yields the default value, with zero fields and null arrays.
    /// </summary>
    public struct FNTChar
    {
        public int id;            // ? Unicode (?)
        public int x;
        public int y;
        public int width;
        public int height;
        public int xoffset;
        public int yoffset;
        public int xadvance;
        public int page;          // ? Page Index
        public int chnl;
        public string letter;
        public Vector2[] uvs;
        public Vector3[] vertices;
    }

	public TextAsset fontFile;
	public Material fontMaterial;
	
	
	public int size;
	private bool bold;
	private bool italic;
	private bool unicode;
	private int stretchH;
	private bool smooth;
	private int aa = 1;
	private int lineHeight;
	private int fntBase;
	private int scaleW;
	private int scaleH;
	private int pages;
	private int packed;
	private int pageID;
	private int nChars;
	private int nKernings;
	
	/// <summary>
	/// Glyphs keyed by letter string when formatContainsLetterName is true, otherwise by boxed int
	/// id; the string and int Get overloads only find entries stored under the matching key type.
	/// </summary>
	private Hashtable table = new Hashtable();
	/// <summary>
	/// Kerning amounts keyed by a "first,second" string of glyph ids, for example "65,86".
	/// </summary>
	private Hashtable kerningTable = new Hashtable();
	
	
	/// <summary>
	/// Set from the material's main texture at the start of Read and used to turn pixel rectangles
	/// into 0..1 UVs.
	/// </summary>
	private Vector2 textureSize = Vector2.one;

	private string face = string.Empty;
	private string chasrset = string.Empty;
	private Rect padding = new Rect(0,0,0,0);
	private Vector2 spacing = Vector2.zero;
	private string fileName = string.Empty;
	
	/// <summary>
	/// Must already hold the intended value when Read runs, because ParseChars keys the table by
	/// it; changing it afterwards makes char lookups use the other key type and miss.
	/// </summary>
	public bool formatContainsLetterName = true;
	
	// Use this for initialization
	void Awake () {
		// Otherwise the tables stay empty until Read is called; Read never clears them, so a
		// second Read re-adds existing keys and Hashtable.Add throws.
		if(fontFile != null && fontMaterial != null){
			Read();
		}
	}
	
	/// <summary>
	/// Picks the key form matching how the table was filled: the encoded letter name, or the
	/// character code, e.g. 'A' becomes 65.
	/// </summary>
	public FNTChar Get(char key){
        if (formatContainsLetterName)
        {
            return Get(EncodeChar(key));
        }
        else
        {
            int c = (int)key;
            return Get(c);
        }
	}

    /// <summary>
    /// Maps a space to the name "space" and any other character to its single-character string.
    /// </summary>
    private string EncodeChar(char key)
    {
        string letter = string.Empty;
		switch (key)
        {
            case ' ':
                letter = "space";
                break;

            default:
                letter = key.ToString();
                break;
        }
        return letter;
    }

    public FNTChar Get(string key)
    {
        // A missing key returns the default FNTChar with a warning, so callers get zero sizes and
        // null uvs and vertices rather than an exception.
        FNTChar result = new FNTChar();
        if (table.ContainsKey(key))
        {
            result = (FNTChar)table[key];
        }
        else
        {
            Debug.LogWarning("Character not found: [" + key + "]");
        }
        return result;
    }

    public FNTChar Get(int key)
    {
        FNTChar result = new FNTChar();
        if (table.ContainsKey(key))
        {
            result = (FNTChar)table[key];
        }
        else
        {
            Debug.LogWarning("ASCII Code not found: [" + key + "]");
        }
        return result;
    }

    public int GetKerning(char a, char b)
    {
        if (formatContainsLetterName)
        {
            return GetKerning(EncodeChar(a), EncodeChar(b));
        }
        else
        {
            int val1 = (int)a;
            int val2 = (int)b;
            return GetKerning(val1, val2);
        }
    }

    public int GetKerning(int a, int b)
    {
        int result = 0;

        // Builds the same "a,b" key format ParseKernings stores; an unknown pair yields 0.
        string key = string.Empty + a + "," + b;
        if (kerningTable.ContainsKey(key))
        {
            result = (int)kerningTable[key];
        }

        return result;
    }

    /// <summary>
    /// Resolves both letter names to glyph ids first; an unknown letter leaves its id at 0 and logs
    /// a warning, so the pair key becomes e.g. "0,86".
    /// </summary>
    public int GetKerning(string a, string b)
    {
        int result = 0;
        FNTChar fa = new FNTChar();
        FNTChar fb = new FNTChar();

        if (table.ContainsKey(a))
        {
            fa = (FNTChar)table[a];
        }
        else
        {
            Debug.LogWarning("Character not found: " + a);
        }

        if (table.ContainsKey(b))
        {
            fb = (FNTChar)table[b];
        }
        else
        {
            Debug.LogWarning("Character not found: " + b);
        }

        string key = string.Empty + fa.id + "," + fb.id;
        if (kerningTable.ContainsKey(key))
        {
            result = (int)kerningTable[key];
        }

        return result;
    }

    public void Read()
    {
		
		// UVs are normalized by this texture's size, not by the file's scaleW and scaleH, so
		// fontMaterial needs a main texture before Read.
		textureSize = new Vector2( fontMaterial.mainTexture.width, fontMaterial.mainTexture.height);
		
		XmlDocument doc = new XmlDocument ();
        // With no resolver, XmlDocument does not fetch external entities or DTDs the text refers
        // to.
        doc.XmlResolver = null;
        doc.LoadXml(fontFile.text);
        XmlNodeList item = doc.GetElementsByTagName("font");
        // Only the first font element is read; without one, node is null and the loop throws.
        XmlNode node = item[0];
        // Section names not listed below are ignored.
        foreach (XmlNode o in node.ChildNodes)
        {
            switch (o.Name)
            {
                case "info":
                    ParseInfo(o);
                    break;
                case "common":
                    ParseCommon(o);
                    break;
                case "pages":
                    ParsePages(o);
                    break;
                case "chars":
                    ParseChars(o);
                    break;
				case "kernings":
					ParseKernings(o);
				    break;
            }
        }
		
		
	}
	
	void ParseKernings(XmlNode item)
    { 
        foreach (XmlAttribute attr in item.Attributes)
        {
            switch (attr.Name)
            {
                case "count":
					 // The count is only stored; every child node is processed whatever it says.
					 nKernings = int.Parse(attr.InnerText);
                    break;
            }
        }
		
		
		foreach (XmlNode o in item.ChildNodes)
        {
            int first = 0;
			int second = 0;
			int amount = 0;
						
			// Missing attributes stay 0, and any non-integer value makes int.Parse throw.
			foreach (XmlAttribute attr in o.Attributes)
            {
                switch (attr.Name)
                {
                    case "first":
                        first = int.Parse(attr.InnerText);
                        break;
					
                    case "second":
                        second = int.Parse(attr.InnerText);
                        break;
					
					case "amount":
                        amount = int.Parse(attr.InnerText);
                        break;
                }
            }
						
			string key = string.Empty + first + "," + second;
            // A repeated first/second pair throws from Hashtable.Add.
            kerningTable.Add(key, amount); 
        }
		
		
	}

    void ParseChars(XmlNode item)
    { 
        foreach (XmlAttribute attr in item.Attributes)
        {
            switch (attr.Name)
            {
                case "count":
                    nChars = int.Parse(attr.InnerText);
                    break;
            }
        }
		
		
		foreach (XmlNode o in item.ChildNodes)
        {
            FNTChar charItem = new FNTChar();
			
			foreach (XmlAttribute attr in o.Attributes)
            {
                switch (attr.Name)
                {
                    case "id":
                        charItem.id = int.Parse(attr.InnerText);
                        break;
					
                    case "x":
                        charItem.x = int.Parse(attr.InnerText);
                        break;
					
					case "y":
                        charItem.y = int.Parse(attr.InnerText);
                        break;
					
					case "width":
                        charItem.width = int.Parse(attr.InnerText);
                        break;
					
					case "height":
                        charItem.height = int.Parse(attr.InnerText);
                        break;
					
					case "xoffset":
                        charItem.xoffset = int.Parse(attr.InnerText);
                        break;
					
					case "yoffset":
                        charItem.yoffset = int.Parse(attr.InnerText);
                        break;
					
					case "xadvance":
                        charItem.xadvance = int.Parse(attr.InnerText);
                        break;
					
					case "page":
                        charItem.page = int.Parse(attr.InnerText);
                        break;
					
					case "chnl":
                        charItem.chnl = int.Parse(attr.InnerText);
                        break;
					
					case "letter":
                        charItem.letter = attr.InnerText;
                        break;
                }
            }

            // Corners go top-left, top-right, bottom-right, bottom-left, with V flipped as 1 - y
            // because y is measured down from the texture top. E.g. on a 256×256 texture, x 64, y
            // 0, width 32, height 16 gives U 0.25 to 0.375 and V 1 down to 0.9375.
            charItem.uvs = new Vector2[4];

            float left   = (float)charItem.x / textureSize.x;
            float top    = (float)charItem.y / textureSize.y;
            float right  = (float)charItem.x / textureSize.x + (float)charItem.width  / textureSize.x;
            float bottom = (float)charItem.y / textureSize.y + (float)charItem.height / textureSize.y;
			
			
            if (formatContainsLetterName)
            {
                charItem.uvs[0] = new Vector2(left, (1f - top));
                charItem.uvs[1] = new Vector2(right, (1f - top));
                charItem.uvs[2] = new Vector2(right, (1f - bottom));
                charItem.uvs[3] = new Vector2(left, (1f - bottom));
            }
            else
            {
	            charItem.uvs[0] = new Vector2(left, (1f-top) );
                charItem.uvs[1] = new Vector2(right, (1f-top) );
                charItem.uvs[2] = new Vector2(right, (1f-bottom) );
                charItem.uvs[3] = new Vector2(left, (1f-bottom) );
            }

            charItem.vertices = new Vector3[4];

            // Quad in pixel units with y pointing up, so downward offsets become negative: xoffset
            // 2, yoffset 5, width 10, height 12 give x 2 to 12 and y -5 down to -17.
            float vleft = (float)charItem.xoffset;
            float vtop = -charItem.yoffset;
            float vright = (float)charItem.width + charItem.xoffset;
            float vbottom = -(float)charItem.height - charItem.yoffset;

            charItem.vertices[0] = new Vector3(vleft, vtop, 0);
            charItem.vertices[1] = new Vector3(vright, vtop, 0);
            charItem.vertices[2] = new Vector3(vright, vbottom, 0);
            charItem.vertices[3] = new Vector3(vleft, vbottom, 0);
			
			// Duplicate letters or ids throw from Hashtable.Add, and a char without a letter
			// attribute leaves letter null, which Hashtable rejects as a key.
			if (formatContainsLetterName)
            {
            	table.Add(charItem.letter, charItem);
            }
            else
            {
            	table.Add(charItem.id, charItem);
            }
		}
		
		
	}

    /// <summary>
    /// With several page elements, pageID and fileName end up holding the last one's values.
    /// </summary>
    void ParsePages(XmlNode item)
    {
        foreach (XmlNode o in item.ChildNodes)
        {

            foreach (XmlAttribute attr in o.Attributes)
            {
                switch (attr.Name)
                {
					case "id":
                        pageID = int.Parse(attr.InnerText);
                        break;
					
                    case "file":
                        fileName = attr.InnerText;
                        break;

                }
            }
        }
    }

    void ParseCommon(XmlNode item)
    {
        foreach (XmlAttribute attr in item.Attributes)
        {
            switch (attr.Name)
            {
                case "lineHeight":
                    lineHeight = int.Parse(attr.InnerText);
                    break;
				case "base":
                    fntBase = int.Parse(attr.InnerText);
                    break;
				case "scaleW":
                    scaleW = int.Parse(attr.InnerText);
                    break;
				case "scaleH":
                    scaleH = int.Parse(attr.InnerText);
                    break;
				case "pages":
                    pages = int.Parse(attr.InnerText);
                    break;
				case "packed":
                    packed = int.Parse(attr.InnerText);
                    break;
            }
        }
    }

    void ParseInfo(XmlNode item)
    {
        foreach (XmlAttribute attr in item.Attributes)
        {
            switch (attr.Name)
            {
                case "face":
                    face = attr.InnerText;
                    break;
				
				case "size":
                    size = int.Parse(attr.InnerText);
                    break;
				
				case "bold":
                    // Any positive integer counts as true, so "1" and "2" both set the flag.
                    bold = (int.Parse(attr.InnerText) > 0);
                    break;
					
				case "italic":
                    italic = (int.Parse(attr.InnerText) > 0);
                    break;
				
				case "charset":
                    chasrset = attr.InnerText;
                    break;
				
				case "unicode":
                    unicode = (int.Parse(attr.InnerText) > 0);
                    break;
				
				case "stretchH":
                    stretchH = int.Parse(attr.InnerText);
                    break;
				
				case "smooth":
                    smooth = (int.Parse(attr.InnerText) > 0);
                    break;
				
				case "aa":
                    aa = int.Parse(attr.InnerText);
                    break;
				
				case "padding":
                    padding = ParseRect(attr.InnerText);
                    break;
				
				case "spacing":
                    spacing = ParseVector2(attr.InnerText);
                    break;
            }
        }
    }
	
	/// <summary>
	/// Expects exactly four comma-separated numbers, assigned in order to x, y, width and height;
	/// e.g. "1,2,3,4" gives x 1, y 2, width 3, height 4. Any other count logs a warning and returns
	/// an all-zero Rect.
	/// </summary>
	Rect ParseRect(string str)
	{
		Rect result = new Rect(0,0,0,0);
		string[] numbers = str.Split(","[0]);
		if (numbers.Length == 4)
		{
			result.x = float.Parse(numbers[0]);
			result.y = float.Parse(numbers[1]);
			result.width = float.Parse(numbers[2]);
			result.height = float.Parse(numbers[3]);
		}
		else
		{
			Debug.LogWarning("Unable to parse Rect from string: " + str);
		}
		return result;
	}
	
	/// <summary>
	/// Same pattern for two numbers, e.g. "1,1" gives (1, 1); any other count logs a warning and
	/// returns Vector2.zero.
	/// </summary>
	Vector2 ParseVector2(string str)
	{
		Vector2 result = Vector2.zero;
		string[] numbers = str.Split(","[0]);
		if (numbers.Length == 2)
		{
			result.x = float.Parse(numbers[0]);
			result.y = float.Parse(numbers[1]);
		}
		else
		{
			Debug.LogWarning("Unable to parse Vector2 from string: " + str);
		}
		return result;
	}
}
