// Stands in for UnityEngine.Events: src only imports it.
namespace UnityEngine.Events
{
    internal static class Placeholder { }
}
