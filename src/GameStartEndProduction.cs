/*
 * Plays the stage intro and the stage end effects on the UI. SetStart shows the slider base and
 * lets Update fill the slider over coolTime. When the slider is full, Update builds a DOTween
 * sequence that flips and fades the title images, starts the drain phase, throws the slider base
 * off screen, and then moves the game state from START_PRODUCT_UI to START_PRODUCT_MIKO. SetClear
 * and SetFailed each play a one-off result animation that ends by showing the tap button.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TALLENEX;

public class GameStartEndProduction : MonoBehaviour
{
	////////////ステージスタート演出用変数////////////////////
	[SerializeField, Header("<ステージ開始時>")]
	private Slider slider;
	[SerializeField]
	private GameObject sliderBase;
	[SerializeField]
	private Image[] imageBefore;
	[SerializeField]
	private Image[] imageAftter;
	[SerializeField, Header("表示するまでの時間")]
	private float coolTime;
	/// <summary>
	/// Timer shared by the fill and drain phases; each phase resets it to 0 when it ends, so the
	/// next phase starts counting from zero.
	/// </summary>
	private float time;
	private bool isStart;
	private bool isFinish;

	///////////ステージクリア演出用///////////////////////
	[SerializeField, Header("<ステージ終了時>")]
	GameObject endObj;
	[SerializeField]
	Image clearImage;
	[SerializeField]
	Image failedImage;
	[SerializeField]
	Sprite finishSprite;
	[SerializeField]
	private RectTransform clearFrame1;
	[SerializeField]
	private RectTransform clearFrame2;
	[SerializeField]
	private Button tapButton;

	void Start()
	{
	}


	void Update()
	{
		if (isStart)
		{
			// With coolTime 2, after 1 second rate is 0.5 and the slider shows 0.5. Mathf.Lerp
			// clamps rate, so an overshooting last frame still gives exactly 1.
			time += Time.deltaTime;
			var rate = time / coolTime;
			slider.value = Mathf.Lerp(0, 1, rate);
			if (rate >= 1)
			{
				time = 0;
				isStart = false;
				OpenTextTween();
			}
		}

		if (isFinish)
		{
			time += Time.deltaTime;
			var rate = time / coolTime;
			slider.value = Mathf.Lerp(1, 0, rate);
			if (rate >= 1)
			{
				time = 0;
				isFinish = false;
			}
		}
	}

	void OpenTextTween()
	{
		var sequence = DOTween.Sequence();
		for (int i = 0; i < imageBefore.Length; i++)
		{
			// Each pair is appended in turn: the before image rotates to zero while its after
			// image doubles in size and fades out, and the start sound plays as each rotation
			// begins.
			sequence.Append(imageBefore[i].transform.DORotate(new Vector3(0, 0), 0.3f, RotateMode.Fast).OnStart(
				delegate
				{
					SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE_start_product", 0f);
				}));
			sequence.Join(imageAftter[i].transform.DOScale(new Vector3(2, 2), 0.3f));
			sequence.Join(imageAftter[i].DOColor(new Color(1, 0.8f, 0.8f, 0), 0.3f));
		}
		sequence.AppendInterval(0.3f);

		// After a 0.3 second pause, imageBefore[3] and the fades joined to it on indices 2 to 0
		// run together. This fade's OnPlay callback also turns on the drain phase in Update.
		sequence.Append(imageBefore[3].DOColor(new Color(1, 1, 1, 0), 0.2f).OnPlay(
						delegate
						{
							isFinish = true;
						}));
		for (int i = 2; i >= 0; i--)
		{
			sequence.Join(imageBefore[i].DOColor(new Color(1, 1, 1, 0), 0.2f));
		}
		sequence.AppendInterval(0.3f);
		// The slider base flies to (-800, 600) while spinning 350 degrees. The rotation's OnKill
		// callback hides it and advances the state only if the state is still START_PRODUCT_UI, so
		// a state set elsewhere in the meantime is kept.
		sequence.Append(sliderBase.transform.DOLocalMove(new Vector3(-800, 600), 0.5f));
		sequence.Join(sliderBase.transform.DORotate(new Vector3(0, 0, 350), 0.5f, RotateMode.FastBeyond360).OnKill(
					 delegate
					 {
						 sliderBase.gameObject.SetActive(false);
						 if (SingletonMonoBehaviour<GameController>.Instance.gameState.GetCurrentState() != GameState.START_PRODUCT_UI) { return; }
						 SingletonMonoBehaviour<GameController>.Instance.gameState.SetState(GameState.START_PRODUCT_MIKO);
					 }));
	}

	public void SetStart()
	{
		sliderBase.gameObject.SetActive(true);
		isStart = true;
	}

	public void SetClear()
	{
		endObj.gameObject.SetActive(true);
		var sequence = DOTween.Sequence();
		clearFrame1.gameObject.SetActive(true);
		clearFrame2.gameObject.SetActive(true);
		// The two frames meet at y -25 and 25. The clear image is switched on when the second
		// frame finishes moving, and the tap button appears once the clear image's elastic
		// scale-up ends.
		sequence.Append(clearFrame1.DOAnchorPos(new Vector3(0, -25), 0.3f, false).SetEase(Ease.InOutExpo));
		sequence.Join(clearFrame2.DOAnchorPos(new Vector3(0, 25), 0.3f, false).SetEase(Ease.InOutExpo).OnStepComplete(
				delegate
				{
					clearImage.gameObject.SetActive(true);
				}));
		sequence.Append(clearImage.transform.DOScale(new Vector3(1, 1), 0.3f).SetEase(Ease.OutElastic).OnKill(
			delegate
			{
				tapButton.gameObject.SetActive(true);
			}));

	}

	public void SetFailed()
	{
		// Endless stages swap in finishSprite before the image is shown. The tap button is enabled
		// from the scale tween, before the trailing rotation plays.
		if (SingletonMonoBehaviour<GameManager>.Instance.StageID == StageManager.StageType.ENDLESS)
		{
			// エンドレスは「おわり」表示
			failedImage.sprite = finishSprite;
		}

		endObj.gameObject.SetActive(true);
		var sequence = DOTween.Sequence();
		failedImage.gameObject.SetActive(true);
		sequence.Append(failedImage.transform.DOScale(new Vector3(1, 1), 0.3f).SetEase(Ease.OutElastic).OnKill(
						delegate
						{
							tapButton.gameObject.SetActive(true);
						}));
		sequence.AppendInterval(0.2f);
		sequence.Append(failedImage.transform.DORotate(new Vector3(0, 0, 0), 0.2f, RotateMode.Fast).SetEase(Ease.OutBounce));

	}
}
