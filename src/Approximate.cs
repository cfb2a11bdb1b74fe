/*
 * Approximates float square roots with integer arithmetic on the float's bits, which it reads and
 * writes through a struct whose int and float fields overlap.
 */
using System.Runtime.InteropServices;

public static class Approximate
{
    [StructLayout(LayoutKind.Explicit)]
    private struct FloatIntUnion
    {
        [FieldOffset(0)]
        public float f;

        [FieldOffset(0)]
        public int i;
    }

    public static float Sqrt(float z)
    {
        if (z == 0) return 0;
        FloatIntUnion u;
        u.i = 0;
        u.f = z;
        u.i -= 1 << 23; /* Subtract 2^m. */
        u.i >>= 1; /* Divide by 2. */
        u.i += 1 << 29; /* Add ((b + 1) / 2) * 2^m. */
        return u.f;
    }

    public static float Sqrt2(float z)
    {
        if (z == 0) return 0;
        FloatIntUnion u;
        u.i = 0;
        float xhalf = 0.5f * z;
        u.f = z;
        // The Newton step below converges on 1/sqrt(z), so the final multiply by z turns that
        // estimate into sqrt(z).
        u.i = 0x5f375a86 - (u.i >> 1);
        u.f = u.f * (1.5f - xhalf * u.f * u.f); // repeat this statement again for better precision
        return u.f * z;
    }
}
