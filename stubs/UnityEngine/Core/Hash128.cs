// Stand-in for UnityEngine's Hash128: a 128-bit hash value written as 32 hex digits.
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    [Serializable]
    public struct Hash128 : IEquatable<Hash128>
    {
        readonly ulong u64_0, u64_1;

        Hash128(ulong a, ulong b) { u64_0 = a; u64_1 = b; }

        public static Hash128 Compute(string data)
        {
            // This stub hashes the UTF-8 text with MD5, so its results differ from those of
            // Unity's own Hash128.Compute.
            var b = MD5.HashData(Encoding.UTF8.GetBytes(data ?? ""));
            return new Hash128(BitConverter.ToUInt64(b, 0), BitConverter.ToUInt64(b, 8));
        }

        public override string ToString() => u64_0.ToString("x16") + u64_1.ToString("x16");
        public bool Equals(Hash128 o) => u64_0 == o.u64_0 && u64_1 == o.u64_1;
        public override bool Equals(object o) => o is Hash128 h && Equals(h);
        public override int GetHashCode() => HashCode.Combine(u64_0, u64_1);
    }
}
