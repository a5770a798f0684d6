/*
 * Declares an IAPItem subtype whose constructor and body add no behavior.
 */
using UnityEngine;

public class IAPWP8 : IAPItem
{
	public IAPWP8()
	{
	
	}
}
