/*
 * The four 32-bit starting state words of the MD5 hash.
 */
namespace Evtalix.Framework.Security
{
    public enum MD5InitializerConstant : uint
    {
        A = 0x67452301,
        B = 0xefcdab89,
        C = 0x98badcfe,
        D = 0x10325476
    }
}
