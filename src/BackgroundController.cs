/*
 * When the component starts, puts the serialized 16:9 sprite on the background Image, replacing
 * whatever sprite the scene gave it.
 */
using UnityEngine;
using UnityEngine.UI;

public class BackgroundController : MonoBehaviour
{
    [SerializeField]
    [Header("背景")]
    private Image bg;

    [SerializeField]
    [Header("2:1のスプライト")]
    private Sprite sprite21;
    [SerializeField]
    [Header("16:9のスプライト")]
    private Sprite sprite169;

    private void Start()
    {
        bg.sprite = sprite169;
    }
}
