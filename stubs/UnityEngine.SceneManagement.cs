// Stands in for UnityEngine.SceneManagement: src only imports it.
namespace UnityEngine.SceneManagement
{
    internal static class Placeholder { }
}
