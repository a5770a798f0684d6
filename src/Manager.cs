using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Item.
/// </summary>
public class ManagedItem : MonoBehaviour
{
    /// <summary>
    /// Set by Init; a Manager's IsInit reads it to see whether each item has started.
    /// </summary>
    public bool m_isInit = false;
    public Manager<ManagedItem> m_manager = null;

    public virtual void Init()
    {
        m_isInit = true;
    }
}

/// <summary>
/// Manager.
/// </summary>
public class Manager<T> : ManagedItem where T : ManagedItem
{
    public bool firstLaunch = true;

    public bool m_log = true;
    string m_logStr = string.Empty;
    public string LogString { get { return m_logStr; } }

    /// <summary>
    /// One static per closed generic type, so each Manager&lt;T&gt; subtype family keeps its own
    /// instance.
    /// </summary>
    protected static Manager<T> instance;
    public static Manager<T> Instance
    {
        get { return instance; }
    }

    public bool m_root = false;
    public List<T> m_items;

    public void Log(string text)
    {
        if (m_log)
        {
            m_logStr += "\n" + text;
            Debug.Log(GetType() + " log : " + text);
        }
    }

    /// <summary>
    /// A second copy arriving with a new scene removes only its component; the live instance
    /// re-runs StartManager, so items' Init must tolerate being called again.
    /// </summary>
    public virtual void OnLevelWasLoaded()
    {
        if (instance != null && instance != this)
        {
            Debug.Log("Instance already exists " + GetType().ToString());
            Destroy(this);
        }
        else
        {
            StartManager();
        }
    }

    /// <summary>
    /// The first instance survives scene loads; any later one destroys its whole GameObject.
    /// </summary>
    void Awake()
    {
        //check for already Exists
        if (instance == null)
        {
            instance = this;

            //Do not destory on load
            DontDestroyOnLoad(this);
            DontDestroyOnLoad(gameObject);

            //Reset Managed Items
            if (m_items == null || m_items.Count == 0)
            {
                if (m_items == null)
                {
                    m_items = new List<T>();
                }

                // This includes components on the manager's own GameObject, and the manager itself
                // when it is a T.
                T[] managedItems = gameObject.GetComponentsInChildren<T>();

                foreach (T item in managedItems)
                {
                    m_items.Add(item);
                }
            }
        }
        else
        {
            if (instance != this)
            {
                Destroy(gameObject);
            }
        }
    }

    /// <summary>
    /// Start runs after every Awake, so m_items is filled before items are initialised.
    /// </summary>
    void Start()
    {
        //Starts items and then calls Managers Init
        StartManager();
    }

    //Starts all of the items and calls Init after
    void StartManager()
    {
        //Init all items of this Manager
        ///คำนี้สำคัญ ห้ามเอาออก
        if (GetType() != typeof(GameManager))
        {
            // Items are started before the manager's own Init, so Init may rely on them;
            // GameManager is skipped here.
            foreach (T item in m_items)
            {
                item.Init();
            }
        }
        //Call Init of manager
        Init();
    }

    //See if every item in the Manager is Inited
    public bool IsInit()
    {
        //Check Managed Items
        foreach (T item in m_items)
        {
            // Stops at the first uninitialised item and logs only that one; an empty list counts
            // as initialised.
            if (!item.m_isInit)
            {
                Log(item.GetType() + " not init");
                return false;
            }
        }
        return true;
    }
}
