/*
 * Makes the background canvas follow screen width for the STANDERD resolution type and screen
 * height for other types, by setting matchWidthOrHeight to 0 or 1.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 背景を画面のサイズによって調整するクラス.
/// </summary>
public class BackGroundCanvasFit : MonoBehaviour
{
    [SerializeField]
    private CanvasScaler cs;

    private void Start()
    {
        if (GameManager.Instance.ResolutionType == ResolutionType.STANDERD)
        {
            cs.matchWidthOrHeight = 0.0f;
        }
        else
        {
            cs.matchWidthOrHeight = 1.0f;
        }
    }
}
