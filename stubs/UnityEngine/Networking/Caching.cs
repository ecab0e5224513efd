// Stand-in for UnityEngine.Caching and Hash128: the bundle cache, kept in memory for the run (a bundle that
// LoadFromCacheOrDownload has fetched is cached at its hash), and the bundle hash value.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public static class Caching
    {
        static readonly Dictionary<string, WWW> sDownloads = new Dictionary<string, WWW>();

        public static bool CleanCache()
        {
            sDownloads.Clear();
            return true;
        }

        /// <summary>True once a download of that URL at that hash has come in without error.</summary>
        public static bool IsVersionCached(string url, Hash128 hash)
        {
            WWW download;
            return sDownloads.TryGetValue(url + "#" + hash, out download) && download.isDone && download.error == null;
        }

        internal static void Store(string url, Hash128 hash, WWW download)
        {
            sDownloads[url + "#" + hash] = download;
        }
    }

    public struct Hash128 : IEquatable<Hash128>
    {
        readonly uint u0, u1, u2, u3;

        public Hash128(uint u32_0, uint u32_1, uint u32_2, uint u32_3)
        {
            u0 = u32_0;
            u1 = u32_1;
            u2 = u32_2;
            u3 = u32_3;
        }

        public bool isValid
        {
            get { return (u0 | u1 | u2 | u3) != 0; }
        }

        /// <summary>Reads up to 32 hex digits; anything else gives the invalid (all-zero) hash.</summary>
        public static Hash128 Parse(string hashString)
        {
            string hex = (hashString ?? string.Empty).PadRight(32, '0');
            uint[] parts = new uint[4];
            for (int i = 0; i < 4; i++)
            {
                if (hex.Length > 32 || !uint.TryParse(hex.Substring(i * 8, 8), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out parts[i]))
                {
                    return new Hash128();
                }
            }
            return new Hash128(parts[0], parts[1], parts[2], parts[3]);
        }

        public override string ToString()
        {
            return string.Format("{0:x8}{1:x8}{2:x8}{3:x8}", u0, u1, u2, u3);
        }

        public bool Equals(Hash128 other)
        {
            return u0 == other.u0 && u1 == other.u1 && u2 == other.u2 && u3 == other.u3;
        }

        public override bool Equals(object obj)
        {
            return obj is Hash128 && Equals((Hash128)obj);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(u0, u1, u2, u3);
        }

        public static bool operator ==(Hash128 a, Hash128 b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(Hash128 a, Hash128 b)
        {
            return !a.Equals(b);
        }
    }
}
