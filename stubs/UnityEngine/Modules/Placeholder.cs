// Stand-in for the project's art and sound assets, which never came with the scripts: blank assets of
// the asked type, named after what was asked (Resources, SpriteAtlas.GetSprite, AssetBundle.LoadAsset).
// Also holds Reset for the module stand-ins' own static state.
using System;
using UnityEngine.EventSystems;
using UnityEngine.U2D;

namespace UnityEngine
{
    internal static class Placeholder
    {
        /// <summary>A blank asset of that type named name: a 100 x 100 px Sprite at 100 px per unit, an
        /// AudioClip or AnimationClip of 1 s, a Texture2D, Material, Font, SpriteAtlas, AssetBundleManifest,
        /// or any other non-component Object type with a parameterless constructor; null for components and
        /// GameObjects (prefabs are the engine's business).</summary>
        internal static Object Create(Type type, string name)
        {
            if (type == null || typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject)) return null;
            Object asset;
            if (type == typeof(Object) || type == typeof(AudioClip)) asset = new AudioClip(1f);
            else if (type == typeof(Sprite)) asset = new Sprite(new Texture2D(100, 100), new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f), 100f);
            else if (type == typeof(Texture) || type == typeof(Texture2D)) asset = new Texture2D(100, 100);
            else if (type.IsAbstract || !typeof(Object).IsAssignableFrom(type)) return null;
            else
            {
                try { asset = (Object)Activator.CreateInstance(type, true); }
                catch (MissingMethodException) { return null; }
            }
            asset.name = name ?? "";
            if (asset is Sprite s) s.texture.name = asset.name;
            return asset;
        }
    }

    /// <summary>The module stand-ins' static state (input, screen, event systems, physics contacts, ads),
    /// cleared by Engine.Reset between runs in one process.</summary>
    internal static class StandInModules
    {
        internal static void Reset()
        {
            Input.Reset();
            Screen.SetResolution(1080, 1920, true);
            EventSystem.Reset();
            Physics2D.Reset();
            UnityEngine.Advertisements.Advertisement.ResultOverride = null;
        }
    }
}
