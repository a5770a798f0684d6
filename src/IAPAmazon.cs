using UnityEngine;

#if UNITY_ANDROID
public class IAPAmazon : IAPItem
{
}
#endif
