/*
 * Volume settings popup with BGM, SE and voice sliders, each refreshed from AudioManager when the
 * modal opens. Save persists the volumes with SaveVolumes and closes. Close calls SetVolumes
 * rather than SaveVolumes before closing.
 */
using UnityEngine;

public class ModalAudioConfig : ModalBase
{
	[SerializeField]
	private AudioConfigSlider bgmSlider;

	[SerializeField]
	private AudioConfigSlider seSlider;

	[SerializeField]
	private AudioConfigSlider voiceSlider;

	public override void InitModal()
	{
		base.InitModal();
		// The sliders are refreshed after the base class has started the opening animation.
		bgmSlider.SetAudioSliderValue();
		seSlider.SetAudioSliderValue();
		voiceSlider.SetAudioSliderValue();
	}

	public void OnSaveButtonDown()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE_decision_button");
		SingletonMonoBehaviour<AudioManager>.Instance.SaveVolumes();
		ACDebug.LogGreen("---音量保存---");
		DestroyModal();
	}

	public void OnCloseButtonDown()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE_cancel_button");
		SingletonMonoBehaviour<AudioManager>.Instance.SetVolumes();
		DestroyModal();
	}

	public void OnPlayeSEButtonDown()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlayRandomSE(true);
	}

	public void OnPlayVoiceButtonDown()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlayRandomVoice(true);
	}
}
