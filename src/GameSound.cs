/*
 * Base component giving sound components a priority field that defaults to -1.
 */
using UnityEngine;


public class GameSound : MonoBehaviour 
{
	public int m_priority = -1;
}
