// Stand-in for UnityEngine.AssetBundleManifest: the bundle list the server stand-in serves as JSON.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Built from a bundle whose bytes are {"bundles": {"name": {"hash": "32 hex digits", "deps": ["other", ...]}}}.
    /// A bundle named "name.variant" is a variant bundle.
    /// </summary>
    public class AssetBundleManifest : Object
    {
        readonly Dictionary<string, Hash128> hashes = new Dictionary<string, Hash128>();
        /// <summary>
        /// Holds each bundle's direct dependencies. Unity's manifest returns such lists through
        /// GetDirectDependencies, which this stub lacks, so here they can be reached only through
        /// the transitive walk in GetAllDependencies.
        /// </summary>
        readonly Dictionary<string, string[]> deps = new Dictionary<string, string[]>();

        AssetBundleManifest()
        {
            name = "AssetBundleManifest";
        }

        /// <summary>The manifest in these bytes, or null when they are not one.</summary>
        internal static AssetBundleManifest FromJson(byte[] bytes)
        {
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(bytes))
                {
                    JsonElement bundles;
                    if (doc.RootElement.ValueKind != JsonValueKind.Object || !doc.RootElement.TryGetProperty("bundles", out bundles) || bundles.ValueKind != JsonValueKind.Object)
                    {
                        return null;
                    }
                    var manifest = new AssetBundleManifest();
                    foreach (JsonProperty bundle in bundles.EnumerateObject())
                    {
                        JsonElement value;
                        string hash = null;
                        var list = new List<string>();
                        if (bundle.Value.ValueKind == JsonValueKind.Object)
                        {
                            if (bundle.Value.TryGetProperty("hash", out value) && value.ValueKind == JsonValueKind.String)
                            {
                                hash = value.GetString();
                            }
                            if (bundle.Value.TryGetProperty("deps", out value) && value.ValueKind == JsonValueKind.Array)
                            {
                                foreach (JsonElement dep in value.EnumerateArray())
                                {
                                    list.Add(dep.GetString());
                                }
                            }
                        }
                        manifest.hashes[bundle.Name] = Hash128.Parse(hash);
                        manifest.deps[bundle.Name] = list.ToArray();
                    }
                    return manifest;
                }
            }
            catch (Exception e) when (e is JsonException || e is InvalidOperationException)
            {
                return null;
            }
        }

        public string[] GetAllAssetBundles()
        {
            return new List<string>(hashes.Keys).ToArray();
        }

        public string[] GetAllAssetBundlesWithVariant()
        {
            return new List<string>(hashes.Keys).FindAll(n => n.Contains(".")).ToArray();
        }

        /// <summary>Direct and indirect dependencies, in a new array each call.</summary>
        public string[] GetAllDependencies(string assetBundleName)
        {
            var all = new List<string>();
            var pending = new Queue<string>();
            pending.Enqueue(assetBundleName);
            while (pending.Count > 0)
            {
                string[] direct;
                if (!deps.TryGetValue(pending.Dequeue(), out direct))
                {
                    continue;
                }
                foreach (string dep in direct)
                {
                    if (dep != assetBundleName && !all.Contains(dep))
                    {
                        all.Add(dep);
                        pending.Enqueue(dep);
                    }
                }
            }
            return all.ToArray();
        }

        /// <summary>The bundle's hash; an invalid one for a bundle not in the manifest.</summary>
        public Hash128 GetAssetBundleHash(string assetBundleName)
        {
            Hash128 hash;
            hashes.TryGetValue(assetBundleName, out hash);
            return hash;
        }
    }
}
