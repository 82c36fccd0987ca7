// Stand-in for UnityEngine's AssetBundle, AssetBundleManifest and Caching. The bundles' art and sound
// are not here, so a bundle is a plain list that the CDN stand-in serves and assets are blank placeholders.
//
// Bundle format: UTF-8 text, one asset name per line; blank lines are ignored, lines are trimmed.
//   LoadAsset<T>(name) gives a placeholder T named name when the bundle lists name (case-insensitive),
//   LoadAllAssets<T>() one for every listed name; where T is Object itself they are AudioClips (the
//   game's bundles hold its sounds).
// Manifest bundle: a bundle that lists the line "assetbundlemanifest" holds that one asset, an
//   AssetBundleManifest; each of its other lines declares one bundle of the manifest:
//     <bundleName>                      a bundle without dependencies
//     <bundleName>: <dep> <dep> ...     a bundle and the bundles it depends on (spaces or commas)
//   GetAllDependencies gives the dependencies, transitively, in order of first appearance;
//   GetAssetBundleHash gives Hash128.Compute of the bundle's line as written (an invalid, all-zero hash
//   for a bundle the manifest does not declare).
// Example manifest_scene_Game:  assetbundlemanifest / bundle_bgm / bundle_se / bundle_voice
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public sealed class AssetBundle : Object
    {
        internal const string ManifestAssetName = "assetbundlemanifest";

        string[] m_Names = new string[0];
        AssetBundleManifest m_Manifest;
        readonly Dictionary<(Type, string), Object> m_Loaded = new Dictionary<(Type, string), Object>();

        AssetBundle() { }

        internal static AssetBundle FromBytes(string name, byte[] data)
        {
            var lines = Encoding.UTF8.GetString(data ?? new byte[0]).Split('\n')
                .Select(l => l.Trim().TrimStart('\uFEFF')).Where(l => l.Length > 0).ToArray();
            var bundle = new AssetBundle { name = name ?? "" };
            if (lines.Any(l => l.Equals(ManifestAssetName, StringComparison.OrdinalIgnoreCase)))
            {
                bundle.m_Names = new[] { ManifestAssetName };
                bundle.m_Manifest = AssetBundleManifest.Parse(lines.Where(l => !l.Equals(ManifestAssetName, StringComparison.OrdinalIgnoreCase)));
                bundle.m_Manifest.name = ManifestAssetName;
            }
            else bundle.m_Names = lines;
            return bundle;
        }

        string Find(string name) => m_Names.FirstOrDefault(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));

        public T LoadAsset<T>(string name) where T : Object => LoadAsset(name, typeof(T)) as T;

        public Object LoadAsset(string name, Type type)
        {
            var listed = Find(name);
            return listed == null ? null : Load(listed, type);
        }

        public T[] LoadAllAssets<T>() where T : Object => LoadAllAssets(typeof(T)).OfType<T>().ToArray();

        public Object[] LoadAllAssets(Type type) => m_Names.Select(n => Load(n, type)).Where(o => o != null).ToArray();

        Object Load(string listed, Type type)
        {
            if (m_Manifest != null)
                return type.IsAssignableFrom(typeof(AssetBundleManifest)) ? m_Manifest : null;
            if (!m_Loaded.TryGetValue((type, listed), out var asset) || IsNull(asset))
                m_Loaded[(type, listed)] = asset = Placeholder.Create(type, listed);
            return asset;
        }

        /// <summary>Unloads the bundle; with unloadAllLoadedObjects its loaded assets are destroyed too.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
            {
                foreach (var asset in m_Loaded.Values) if (!IsNull(asset)) World.DestroyNow(asset);
                if (!IsNull(m_Manifest)) World.DestroyNow(m_Manifest);
            }
            m_Loaded.Clear();
            World.DestroyNow(this);
        }
    }

    public class AssetBundleManifest : Object
    {
        readonly Dictionary<string, string[]> m_Dependencies = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, Hash128> m_Hashes = new Dictionary<string, Hash128>(StringComparer.OrdinalIgnoreCase);
        readonly List<string> m_Bundles = new List<string>();

        internal AssetBundleManifest() { }

        internal static AssetBundleManifest Parse(IEnumerable<string> lines)
        {
            var manifest = new AssetBundleManifest();
            foreach (var line in lines)
            {
                int colon = line.IndexOf(':');
                var bundle = (colon < 0 ? line : line.Substring(0, colon)).Trim();
                if (bundle.Length == 0) continue;
                var deps = colon < 0 ? new string[0]
                    : line.Substring(colon + 1).Split(new[] { ' ', ',', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (!manifest.m_Dependencies.ContainsKey(bundle)) manifest.m_Bundles.Add(bundle);
                manifest.m_Dependencies[bundle] = deps;
                manifest.m_Hashes[bundle] = Hash128.Compute(line);
            }
            return manifest;
        }

        public string[] GetDirectDependencies(string assetBundleName) =>
            m_Dependencies.TryGetValue(assetBundleName ?? "", out var deps) ? (string[])deps.Clone() : new string[0];

        public string[] GetAllDependencies(string assetBundleName)
        {
            var result = new List<string>();
            var stack = new Stack<string>(GetDirectDependencies(assetBundleName).Reverse());
            while (stack.Count > 0)
            {
                var dep = stack.Pop();
                if (result.Contains(dep, StringComparer.OrdinalIgnoreCase) || string.Equals(dep, assetBundleName, StringComparison.OrdinalIgnoreCase)) continue;
                result.Add(dep);
                foreach (var d in GetDirectDependencies(dep).Reverse()) stack.Push(d);
            }
            return result.ToArray();
        }

        public Hash128 GetAssetBundleHash(string assetBundleName) =>
            m_Hashes.TryGetValue(assetBundleName ?? "", out var h) ? h : default;
    }

    /// <summary>Nothing is cached on disk: the cache is always ready and clearing it always succeeds.</summary>
    public static class Caching
    {
        public static bool ready => true;
        public static bool ClearCache() => true;
        public static bool ClearAllCachedVersions(string assetBundleName) => true;
    }
}
