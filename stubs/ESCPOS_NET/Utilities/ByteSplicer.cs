// Stands in for the ESCPOS_NET package, which the package registry here does not serve.
using System.Linq;

namespace ESCPOS_NET.Utilities;

public static class ByteSplicer
{
    /// <summary>The arrays joined in order.</summary>
    public static byte[] Combine(params byte[][] byteArrays) => byteArrays.SelectMany(bytes => bytes).ToArray();
}
