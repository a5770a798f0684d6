using UnityEngine;

/// <summary>
/// The stand-in map under the older map overlay (MapUI), which switches it off while a popup is open.
/// </summary>
public class DummyMap : MonoBehaviour
{
}
