// Stand-in for Unity's UnityEngine.Rendering enums (engine not rebuilt; see README "Stand-ins").
namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }
}
