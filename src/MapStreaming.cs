/*
 * Streams map sections in and out around the current map. UpdateStreaming slides a window of map
 * indices, then calls CreateMap for every MapManager item at or above streamStart that lies inside
 * the window and DestroyMap for those outside it. CreateMap fills an empty item node by
 * instantiating the "Streamed_<index>" resource through LoadPrefab. For the current map only, it
 * also parses "text_<index>" into the static strings through LoadText. DestroyMap strips a node's
 * children and clears its setup flags so a later CreateMap rebuilds it. The buffer fields and text
 * strings are static, so all instances and readers share one window and one set of loaded text.
 */
using UnityEngine;

public class MapStreaming : MonoBehaviour
{
    // Strings
    public static string characterName = string.Empty;
    /// <summary>
    /// characterName and nextCharacter are filled from the character_name and next_character keys
    /// read by LoadText.
    /// </summary>
    public static string nextCharacter = string.Empty;
    /// <summary>
    /// One speech bubble text per language, set by LoadText from the keys speech_bubble_en, _fr,
    /// _it, _de, _es and _pt; SetDefaultStrings supplies the value of any key a file lacks.
    /// </summary>
    public static string speechBubbleEN = string.Empty;
    public static string speechBubbleFR = string.Empty;
    public static string speechBubbleIT = string.Empty;
    public static string speechBubbleDE = string.Empty;
    public static string speechBubbleES = string.Empty;
    public static string speechBubblePT = string.Empty;

    // memory management
    public static int streamStart = 13;
    /// <summary>
    /// Indices below streamStart are never loaded or destroyed here. The kept window runs from
    /// bufferStart to bufferStart + bufferSize inclusive, so with bufferSize 7 it holds eight maps,
    /// e.g. 13 to 20 at start.
    /// </summary>
    public static int bufferSize = 7;
    /// <summary>
    /// Moved only by UpdateStreaming, and never set below streamStart.
    /// </summary>
    public static int bufferStart = 13;

    /// <summary>
    /// Index last passed to LoadText, recorded before the file is read, so it changes even when the
    /// text file is missing.
    /// </summary>
    public static int currentIndex = 0;

    /// <summary>
    /// Takes the index of the map now in view and shifts the window only when currentMap reaches
    /// its edge or leaves it. Moving forward past the window puts bufferStart one behind
    /// currentMap. Moving back to its first slot puts currentMap near the far end, clamped at
    /// streamStart.
    /// </summary>
    public void UpdateStreaming(int currentMap)
    {
        // don't need to do if still within certain range of min
        if (currentMap < bufferStart-1)
            return;

        // Example: with bufferStart 13 and bufferSize 7, currentMap 20 is beyond 19, so
        // bufferStart becomes 19 and the window covers 19 to 26; a later currentMap of 25 falls
        // inside and nothing shifts.
        if (currentMap > bufferStart + bufferSize-1) 
        {
            bufferStart = Mathf.Max(currentMap-1, streamStart);
            // The two-second delay set here is shortened by the check at the end of this method,
            // which pulls any future scroll time to one second from now.
            MapManager.Instance.nextScroll = Time.time + 2;
        } 
        else if (currentMap < bufferStart + 1) 
        {
            // Example: bufferStart 19 and currentMap 19 gives max(13, 13) = 13, so the window
            // returns to 13 to 20 with the current map near its upper end.
            bufferStart = Mathf.Max(currentMap-bufferSize+1, streamStart);
            MapManager.Instance.nextScroll = Time.time + 2;
        }

        for (int i = 0; i < MapManager.Instance.m_items.Count; i++)
        {
            if (i >= streamStart)
            {
                // CreateMap skips a node that already has children, so calling it every update
                // does not reload in-window maps. DestroyMap still clears the item's buttons and
                // setup flags each time it runs.
                if (i < bufferStart || i > bufferStart+bufferSize)
                    DestroyMap(i);
                else
                    CreateMap(i);
            }
        }

        // stop map from scrolling behind snoopy
        if (MapManager.Instance.nextScroll > Time.time)
            MapManager.Instance.nextScroll = Time.time + 1;
    }

    /// <summary>
    /// Loads a streamed map into its empty placeholder node. An index below streamStart, or a node
    /// that already has children, is left untouched.
    /// </summary>
    public void CreateMap(int index)
    {
        // only load in index not less than streamStart
        if (index < streamStart)
            return;

        // check if child node already has childen, if so, skip
        Transform node = MapManager.Instance.m_items[index].transform;
        int childCount = node.childCount;
        if (childCount == 0)
        {
            // Text is parsed only when the index equals m_currentMap, so maps loaded ahead of or
            // behind it do not overwrite the shared static strings.
            LoadPrefab(index);
            
            // only load text if current map
            if( index == MapManager.Instance.m_currentMap)
                LoadText(index);
        }
    }

    /// <summary>
    /// Frees a streamed map's children and resets its MapItem so CreateMap will rebuild it. Indices
    /// below streamStart and the index held in m_snoopyMap are skipped.
    /// </summary>
    public void DestroyMap(int index)
    {
        // don't destroy snoopy map
        if (index < streamStart)
            return;

        if (index == MapManager.Instance.m_snoopyMap)
            return;

        Transform node = MapManager.Instance.m_items[index].transform;
        int childCount = node.childCount;
        if (childCount > 0)
        {
            for (int i = 0; i < childCount; i++)
            {
                // Child 0 is taken every time because detaching shifts the remaining children
                // down. Clearing the parent first empties the node at once, whereas Destroy only
                // takes effect at the end of the frame, so a CreateMap in the same frame sees
                // childCount 0.
                Transform child = node.GetChild(0);
                child.parent = null;
                Destroy(child.gameObject);
            }
        }
        
        // Clears the buttons and setup flags that referred to the destroyed children.
        MapManager.Instance.m_items[index].m_buttons.Clear();
        MapManager.Instance.m_items[index].m_charSetup = false;
        MapManager.Instance.m_items[index].m_setup = false;
    }

    /// <summary>
    /// Instantiates the resource "Streamed_&lt;index&gt;", moves its children under the existing
    /// MapManager item, copies the MapItem references across and discards the temporary root. It
    /// returns quietly if the resource is absent and logs a warning if loading throws.
    /// </summary>
    public void LoadPrefab(int index)
    {
        // only load in index not less than streamStart
        if (index < streamStart)
            return;

        Transform child;
        Vector3 pos;

        string bundlePath = "Streamed_" + index;
        Object prefab = null;
        try
        {
            prefab = Resources.Load(bundlePath);
        }
        catch
        {
            Debug.LogWarning("Unable to load map prefab " + index);
            return;
        }

        if (prefab == null)
            return;

        // The as cast yields null if the loaded asset is not a GameObject.
        GameObject loadedObj = Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
       
        // move items from loaded object to original node
        // set parent to null then set back to the map node to prevent 
        // Instantiate from re-parenting stage from world space to the world object
        int childCount = loadedObj.transform.childCount;

        bool wasActive = MapManager.Instance.m_items[index].gameObject.activeSelf;
        Vector3 scale = MapManager.Instance.m_items[index].transform.localScale;
        // Reparenting removes the child from loadedObj, so index 0 is taken each pass. Local
        // position is saved and restored, and scale forced to one, so the child keeps its layout
        // under the new parent.
        for (int i = 0; i < childCount; i++)
        {
            child = loadedObj.transform.GetChild(0);
            pos = child.localPosition;
            child.parent = MapManager.Instance.m_items[index].transform;
            child.localPosition = pos;
            child.localScale = Vector3.one;
        }

        // These references point at objects just moved under the map node, so they stay valid
        // after loadedObj is destroyed below.
        MapItem newMapItem = loadedObj.GetComponent<MapItem>();
        MapManager.Instance.m_items[index].m_background = newMapItem.m_background;
        MapManager.Instance.m_items[index].m_character = newMapItem.m_character;
        MapManager.Instance.m_items[index].m_sidekickPos =  newMapItem.m_sidekickPos;
        MapManager.Instance.m_items[index].m_sidekickScale = newMapItem.m_sidekickScale;

        // An inactive node is activated at unit scale for the Jolt calls, then set inactive again
        // afterwards.
        if (!wasActive)
        {
            MapManager.Instance.m_items[index].transform.localScale = Vector3.one;
            MapManager.Instance.m_items[index].gameObject.SetActive(true);
        }

        newMapItem.m_background.Jolt();
        newMapItem.m_character.vertexScale = 0.7f;
        newMapItem.m_character.Invoke("Jolt", 0.01f);

        // clear loaded object
        Destroy(loadedObj);

        if (!wasActive)
        {
            MapManager.Instance.m_items[index].gameObject.SetActive(wasActive);
        }
        // Restores the scale saved before the move, whether or not the node was active.
        MapManager.Instance.m_items[index].transform.localScale = scale;

        // unload memory
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Resets the strings to their defaults, then reads "text_&lt;index&gt;" as lines of key =
    /// value and assigns each recognised key. A missing or unloadable file leaves every default in
    /// place and logs a warning; otherwise a key keeps its default unless the file sets it.
    /// </summary>
    public static void LoadText(int index)
    {
        // set default
        SetDefaultStrings();
        currentIndex = index;

        // load file
        string bundlePath = "text_" + index;
        string[] lines = null;
        TextAsset assets = null;
        try
        {
            assets = Resources.Load(bundlePath) as TextAsset;
            // A missing asset makes assets null, so reading text throws and the catch returns
            // before any line is parsed.
            lines = assets.text.Split("\n"[0]);
        }
        catch
        {
            Debug.LogWarning("Text file not found! " + bundlePath);
            return;
        }
        
        // null check
        if (assets == null)
            return;

        // read each line in this file
        foreach (string line in lines)
        {
            // split into an array
            string[] parts = line.Split("="[0]);

            // check if valid
            if (parts.Length > 1)
            {
                // get key (left side of =)
                string key = parts[0].Substring(0, parts[0].Length - 1);

                // get val (right side of =)
                string val = parts[1].Substring(1, parts[1].Length - 1);
                // Example: "speech_bubble_en = a=b" splits into "speech_bubble_en ", " a" and "b".
                // Trimming one character from each side gives key "speech_bubble_en" and val "a",
                // and this loop rejoins the rest to "a=b". The format therefore needs exactly one
                // space on each side of the first equals sign.
                if (parts.Length > 2)
                {
                    for (int idx = 2; idx < parts.Length; idx++)
                    {
                        val += "=" + parts[idx];
                    }
                }

                // The two-character sequence /n in the file becomes a real line break, since real
                // newlines already separate entries.
                val = val.Replace("/n", "\n");

                switch (key)
                {
                    case "character_name":
                        characterName = val;
                        break;
                    case "next_character":
                        nextCharacter = val;
                        break;

                    case "speech_bubble_en":
                        speechBubbleEN = val;
                        break;

                    case "speech_bubble_fr":
                        speechBubbleFR = val;
                        break;

                    case "speech_bubble_it":
                        speechBubbleIT = val;
                        break;

                    case "speech_bubble_de":
                        speechBubbleDE = val;
                        break;

                    case "speech_bubble_es":
                        speechBubbleES = val;
                        break;

                    case "speech_bubble_pt":
                        speechBubblePT = val;
                        break;

                    default:
                        // Unknown keys are logged and ignored; a later line with a duplicate key
                        // overwrites the earlier value.
                        Debug.LogWarning("Unexpected Key in " + bundlePath + " Key = " + key);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Fallback text for a section with no file or missing keys.
    /// </summary>
    public static void SetDefaultStrings()
    {
        // characterName falls back to a single space, while nextCharacter falls back to empty.
        characterName = " ";
        nextCharacter = string.Empty;

        speechBubbleEN = "Belle's gone\nmissing?! Don't\nworry, Snoopy,\nwe'll find her.";
        speechBubbleFR = "Belle a disparu ?!\nNe t'inquiètes\npas, Snoopy,\non va la retrouver.";
        speechBubbleIT = "Belle non si\ntrova?! Non\ntemere, Snoopy,\nla troveremo.";
        // The German default is wrapped in a Unity rich text size tag, unlike the other languages.
        speechBubbleDE = "<size=55>Belle ist\nverschwunden?!\nKeine Sorge, Snoopy.\nWir finden sie.</size>";
        speechBubbleES = "¿¡Que Belle ha\ndesaparecido!? No te\npreocupes Snoopy,\nla encontraremos.";
        speechBubblePT = "A Belle está\ndesaparecida?! Não\nse preocupe, Snoopy,\nvamos encontrá-la.";
    }
}
