/*
 * Links a volume slider to AudioManager for one audio type, with slider values ten times the
 * stored volume.
 */
using UnityEngine;
using UnityEngine.UI;

public class AudioConfigSlider : MonoBehaviour
{
    [SerializeField]
    private AudioManager.AudioType audioType;

    [SerializeField]
    public float value;

    [SerializeField]
    private Slider slider;

    [SerializeField]
    private Text text;

    public void OnSliderValueChanged(float value)
    {
        // A slider value of 7 stores 0.7 and shows "70%".
        this.value = value / 10;

        text.text = (int)(value * 10) + "%";

        AudioManager.Instance.ChangeVolume(audioType, this.value);
    }

    public void SetAudioSliderValue()
    {
        value = AudioManager.Instance.GetVolume(audioType);
        slider.value = value * 10;
    }
}
