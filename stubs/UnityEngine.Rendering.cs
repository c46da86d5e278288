// Stands in for UnityEngine.Rendering: the shadow casting mode of a renderer.
namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }
}
