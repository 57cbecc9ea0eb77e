using System.Runtime.InteropServices;

namespace Native
{
    /// <summary>
    /// One point: x, then y, 16 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 16)]
    public struct FixedBlock
    {
        public double x;
        public double y;
    }

    /// <summary>
    /// A growable array of points laid out as a C++ vector holds it: first element, one past the
    /// last element, one past the storage. All three null is an empty array. The storage comes
    /// from Module1.malloc; Module1.size, at, push_back and erase read and change it.
    /// </summary>
    public unsafe struct NativeArray
    {
        public FixedBlock* first;
        public FixedBlock* last;
        public FixedBlock* end;
    }

    /// <summary>
    /// The same for double values; Module1.size and at read it.
    /// </summary>
    public unsafe struct NativeDoubleArray
    {
        public double* first;
        public double* last;
        public double* end;
    }
}
