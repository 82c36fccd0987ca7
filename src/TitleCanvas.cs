/*
 * Animates the title screen with one DOTween sequence. After a 1.5 s wait, the arrow slides to
 * stopPos with an elastic ease. The logo then fades in over logoFadeTime while the arrow fades out
 * at the same time. The tap screen becomes active when that fade begins. Once the fade ends, the
 * arrow is hidden and the start prompt begins pulsing.
 */
using TALLENEX.Color;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TitleCanvas : MonoBehaviour
{
    [Header("Attach Objects")]
    [SerializeField] private Image imgTitleLog;
    [SerializeField] private Image imgStart;
    [SerializeField] private Image arrow;

    [Header("TapScreen")]
    [SerializeField] private GameObject tapScreen;

    [Header("Config Variable")]
    [SerializeField] private float logoFadeTime = 2.0f;
    [SerializeField] private float startImageFadeTime = 1.0f;

    private float stopPos = -11.8f;

    void Start()
    {
        // On SCOPE resolution the images are scaled down and the arrow stops at -8.5 instead of
        // -11.8.
        if (GameManager.Instance.ResolutionType == ResolutionType.SCOPE)
        {
            imgTitleLog.transform.localScale = new Vector3(0.9f, 0.9f, 1.0f);
            arrow.transform.localScale = new Vector3(0.89f, 0.9f, 1.0f);
            imgStart.transform.localScale = new Vector3(0.95f, 0.95f, 1.0f);

            stopPos = -8.5f;
        }

        imgTitleLog.color = ACColor.transparent;
        imgStart.color = ACColor.transparent;

        Sequence seq = DOTween.Sequence();
        seq.AppendInterval(1.5f);
        seq.Append(arrow.rectTransform.DOLocalMoveX(stopPos, 0.5f).SetEase(Ease.InOutElastic));
        seq.Append(imgTitleLog.DOFade(1, logoFadeTime).OnStart(() =>
        {
            tapScreen.gameObject.SetActive(true);
        })
        .OnComplete(() =>
        {
            // SetLoops(-1, Yoyo) makes the prompt swing between transparent and white every
            // startImageFadeTime seconds, with no end.
            imgStart.DOColor(Color.white, startImageFadeTime).SetLoops(-1, LoopType.Yoyo);
            arrow.gameObject.SetActive(false);
        }));

        seq.Join(arrow.DOFade(0, logoFadeTime));
    }
}
