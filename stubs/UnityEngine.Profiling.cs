// Stands in for UnityEngine.Profiling: managed memory figures come from the .NET garbage collector.
using System;

namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        public static long GetMonoUsedSizeLong() { return GC.GetTotalMemory(false); }

        public static long GetMonoHeapSizeLong() { return Math.Max(GC.GetGCMemoryInfo().TotalCommittedBytes, GetMonoUsedSizeLong()); }
    }
}
