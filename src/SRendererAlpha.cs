using UnityEngine;
/// <summary>
/// SpriteRendererのAlphaを切る汎用コンポーネント
/// </summary>
public class SRendererAlpha : MonoBehaviour
{
    SpriteRenderer sRenderer;
    public float alpha = 1f;

    void Awake()
    {
        sRenderer = GetComponent<SpriteRenderer>();
    }

    // Use this for initialization
    void Start()
    {
        AlphaProc();
    }

    // Update is called once per frame
    void Update()
    {
        AlphaProc();
    }

    private void AlphaProc()
    {
        Color col = sRenderer.color;

        col.a = alpha;

        sRenderer.color = col;
    }
}
