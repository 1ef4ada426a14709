// Stand-in for MoPub's AbstractNativeAd (ad SDK not rebuilt; see README "Stand-ins").
using UnityEngine;

/// <summary>Base of MoPub's native ad behaviours; the game only derives from it.</summary>
public abstract class AbstractNativeAd : MonoBehaviour
{
}
