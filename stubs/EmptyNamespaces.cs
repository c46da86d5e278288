// Stands in for SDK namespaces that src/ imports but uses nothing from (splines, a plugin kit, pooling, a sound kit): one empty type each so the `using` compiles.
namespace Dreamteck.Splines { internal static class Placeholder { } }
namespace Prime31 { internal static class Placeholder { } }
namespace PathologicalGames { internal static class Placeholder { } }
namespace PelroDor.Common { internal static class Placeholder { } }
