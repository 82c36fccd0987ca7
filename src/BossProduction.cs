/*
 * Plays a boss-appearance intro and then hands control back to the game. SetBossProduction shows
 * the root object and builds one DOTween sequence. The boss image grows in, four text images slide
 * in as two pairs with a sound, and then each text image blasts away in turn. The whole panel
 * fades out while the boss zooms to five times its size. At the end the root is hidden and the
 * game state moves to BOSS_APPEARANCE_OBJECT. textImage needs at least four entries.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BossProduction : MonoBehaviour
{
    [Header("<ボス>")]
    [SerializeField] private GameObject bossObj;
    [SerializeField] private Image backImage;
    [SerializeField] private Image boss;
    [SerializeField] private Image[] textImage;
    [SerializeField] private ParticleSystem wave;
    [SerializeField] private ParticleSystem aura;
    [SerializeField] private CanvasGroup canvasGroup;
    
    private bool isBoss = false;
    private float alpha = 0;

    public void SetBossProduction()
    {
        bossObj.gameObject.SetActive(true);
        BossTween();
    }

    private void BossTween()
    {
        Sequence seq = DOTween.Sequence();
        aura.Play();
        wave.Play();
        seq.Append(boss.rectTransform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBounce));
        // Join ties text 1 to this tween, so the first pair arrives together at 0.5 to 1.0 s, with
        // one sound for both.
        seq.Append(textImage[0].transform.DOLocalMove(new Vector3(-380f,0), 0.5f).SetEase(Ease.OutBounce).OnStart(() => 
        {
            AudioManager.Instance.PlaySE("SE_shikigami_ui_text", 0.0f);
        }));
        seq.Join(textImage[1].transform.DOLocalMove(new Vector3(-220, 0), 0.5f).SetEase(Ease.OutBounce));
        seq.AppendInterval(0.3f);
        seq.Append(textImage[2].transform.DOLocalMove(new Vector3(220f, 0), 0.5f).SetEase(Ease.OutBounce).OnStart(() =>
        {
            AudioManager.Instance.PlaySE("SE_shikigami_ui_text", 0.0f);
        }));
        seq.Join(textImage[3].transform.DOLocalMove(new Vector3(380f, 0), 0.5f).SetEase(Ease.OutBounce));
        seq.AppendInterval(0.5f);
        // Each text image fades to alpha 0 and scales to 1.5 over 0.3 s, one after another with a
        // blast sound each. The four run from 2.3 s to 3.5 s.
        for (int i = 0; i < 4; i++)
        {
            seq.Append(textImage[i].DOColor(new Color(1f, 1f, 1f, 0), 0.3f).OnStart(() =>
            {
                AudioManager.Instance.PlaySE("SE_shikigami_blast", 0.0f);
            }));
            seq.Join(textImage[i].transform.DOScale(new Vector3(1.5f, 1.5f), 0.3f));
        }
        seq.Append(canvasGroup.DOFade(0, 0.5f));
        seq.Join(boss.rectTransform.DOScale(new Vector3(5, 5), 0.5f));
        // This is inserted at an absolute 2 s, not appended. The entries end at 0.5 + 0.5 + 0.3 +
        // 0.5 = 1.8 s, so the particles stop during the following 0.5 s pause.
        seq.InsertCallback(2, () =>
        {
            aura.Stop();
            wave.Stop();
        })
        .AppendCallback(() =>
        {
            // Runs only after the 0.5 s fade ends, about 4.0 s in, so the state change waits for
            // the whole intro.
            bossObj.gameObject.SetActive(false);
            GameController.Instance.gameState.SetState(GameState.BOSS_APPEARANCE_OBJECT);
        });
    }
}
