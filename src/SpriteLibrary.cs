/*
 * Holds a set of sprites for the attached SpriteRenderer and swaps them by name. Awake or Init
 * fills SpriteNames in parallel with Sprites, so GetSprite can match a name by index. SetSprite
 * then assigns the match and records its name. Init also caches the current sprite's name, which
 * Awake does not.
 */
using UnityEngine;

/// <summary>
/// Spriteを管理するクラス
/// </summary>
[RequireComponent(typeof(SpriteRenderer))]
public class SpriteLibrary : MonoBehaviour
{
    public SpriteRenderer SpriteRender;
    protected string _nowSpriteName;
    /// <summary>
    /// Reads the renderer's current sprite name rather than the cached _nowSpriteName.
    /// </summary>
    public string nowSpriteName
    {
        get
        {
            return SpriteRender.sprite.name;
        }
    }
    protected SRendererAlpha _srAlpha;
    public SRendererAlpha srAlpha { get; set; }
    [SerializeField]
    [Header("※管理するSpriteを設定")]
    public Sprite[] Sprites;
    protected string[] SpriteNames;

    /// <summary>
    /// 初期化
    /// </summary>
    public virtual void Init()
    {
        if (SpriteRender == null)
        {
            SpriteRender = gameObject.GetComponent<SpriteRenderer>();
        }
        if (gameObject.GetComponent<SRendererAlpha>() != null && srAlpha == null)
        {
            srAlpha = gameObject.GetComponent<SRendererAlpha>();
        }

        _nowSpriteName = SpriteRender.sprite.name != null ? SpriteRender.sprite.name : string.Empty;

        // Names are built once, so a later Init after Awake keeps the first list even if Sprites
        // has changed.
        if (SpriteNames == null)
        {
            SpriteNames = new string[Sprites.Length];
            for (var i = 0; i < Sprites.Length; i++)
            {
                SpriteNames[i] = Sprites[i].name;
            }
        }
    }

    public virtual void Awake()
    {
        if (SpriteRender == null)
        {
            SpriteRender = gameObject.GetComponent<SpriteRenderer>();
        }
        if (gameObject.GetComponent<SRendererAlpha>() != null && srAlpha == null)
        {
            srAlpha = gameObject.GetComponent<SRendererAlpha>();
        }

        if (SpriteNames == null)
        {
            SpriteNames = new string[Sprites.Length];
            for (var i = 0; i < Sprites.Length; i++)
            {
                SpriteNames[i] = Sprites[i].name;
            }
        }
    }

    /// <summary>
    /// 指定名前のSpriteを返す
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public Sprite GetSprite(string name)
    {
        // Scans in order, so duplicate names return the first match, and no match gives null.
        for (var index = 0; index < Sprites.Length; index++)
        {
            if (name == SpriteNames[index])
            {
                return Sprites[index];
            }
        }
        return null;
    }
    /// <summary>
    /// 指定名前のSpriteをRendererへセットする
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public Sprite SetSprite(string name)
    {
        // Assigns even a null result, so an unknown name clears the renderer's sprite before the
        // error is logged.
        SpriteRender.sprite = GetSprite(name);
        if (SpriteRender.sprite == null)
        {
            Debug.LogError("name:" + name);
            return null;
        }

        // _nowSpriteName is updated only when a sprite was found.
        _nowSpriteName = name;
        return SpriteRender.sprite;
    }
}
