// Stand-in for Unity.Collections and Unity.Collections.LowLevel.Unsafe: the allocator labels and value sizes the netcode buffers use.
namespace Unity.Collections
{
    /// <summary>How long a native buffer lives. Buffers here are managed arrays, so it is only a label.</summary>
    public enum Allocator
    {
        Temp
    }
}

namespace Unity.Collections.LowLevel.Unsafe
{
    public static class UnsafeUtility
    {
        /// <summary>Size in bytes of an unmanaged value.</summary>
        public static int SizeOf<T>() where T : unmanaged => System.Runtime.CompilerServices.Unsafe.SizeOf<T>();
    }
}
