using System;
using System.Runtime.InteropServices;
using Native;

/// <summary>
/// The module's global functions (C math, memory, array size and element access) and the static
/// locals of PlotWindow's functions, shared by every PlotWindow.
/// </summary>
public static unsafe class Module1
{
    // Static locals of Initialize: their initialized bits and the previous SquareAxes.
    public static uint initializeGuard;
    public static bool lastSquareAxes;
    // Static locals of SkalaMouse: their initialized bits and the previous call's xi and yi.
    public static uint skalaMouseGuard;
    public static int lastXi;
    public static int lastYi;
    // Static locals of LineTo: their initialized bits and the previous call's rozmiar and
    // pixel buffers.
    public static uint lineToGuard;
    public static int lastRozmiar;
    public static int* lastPixelsX;
    public static int* lastPixelsY;
    // Static local of ZmienPunkt: the point picked by Co 0, or -1.
    public static int pickedPoint = -1;
    // Static locals of ZmienWektor: the vector picked by Co 0, or -1, and whether its tip was picked.
    public static int pickedVector = -1;
    public static bool pickedTip;

    public static double floor(double x) { return Math.Floor(x); }
    public static double sqrt(double x) { return Math.Sqrt(x); }
    public static double pow(double x, double y) { return Math.Pow(x, y); }
    public static double fabs(double x) { return Math.Abs(x); }

    /// <summary>Allocates bytes of native memory.</summary>
    public static void* malloc(uint bytes) { return (void*)Marshal.AllocHGlobal((nint)bytes); }

    /// <summary>Frees memory from malloc.</summary>
    public static void free(void* p) { Marshal.FreeHGlobal((IntPtr)p); }

    /// <summary>The number of points in P.</summary>
    public static uint size(NativeArray* P) { return (uint)(P->last - P->first); }

    /// <summary>The address of point i of P.</summary>
    public static FixedBlock* at(NativeArray* P, uint i) { return P->first + i; }

    /// <summary>
    /// Appends v to P. Full storage is replaced by one twice as large (one point at the least),
    /// the points copied over and the old storage freed.
    /// </summary>
    public static void push_back(NativeArray* P, FixedBlock v)
    {
        if (P->last == P->end)
        {
            uint count = size(P);
            uint capacity = count > 0 ? count * 2 : 1;
            FixedBlock* storage = (FixedBlock*)malloc(capacity * (uint)sizeof(FixedBlock));
            for (uint idx = 0; idx < count; idx++) storage[idx] = P->first[idx];
            if (P->first != null) free(P->first);
            P->first = storage;
            P->last = storage + count;
            P->end = storage + capacity;
        }
        *P->last++ = v;
    }

    /// <summary>Removes point i of P; the later points move down one.</summary>
    public static void erase(NativeArray* P, uint i)
    {
        for (FixedBlock* p = P->first + i + 1; p < P->last; p++) *(p - 1) = *p;
        P->last--;
    }

    /// <summary>The number of values in P.</summary>
    public static uint size(NativeDoubleArray* P) { return (uint)(P->last - P->first); }

    /// <summary>The address of value i of P.</summary>
    public static double* at(NativeDoubleArray* P, uint i) { return P->first + i; }
}
