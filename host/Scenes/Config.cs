// scene_Config: the settings screen; its modals (sound, help, back to the title) and the common sounds
// the sound test plays.
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        static partial void RegisterConfig()
        {
            prefabSetups["Prefabs/ModalAudioConfig"] = p =>
            {
                var modal = p.GetComponent<ModalAudioConfig>();
                AudioConfigSlider bgm = null;
                Set(modal, "bgmSlider", null, s => bgm = (AudioConfigSlider)s);
                AudioSlider(modal, "seSlider", Object.Instantiate(bgm, bgm.transform.parent), AudioManager.AudioType.SE);
                AudioSlider(modal, "voiceSlider", Object.Instantiate(bgm, bgm.transform.parent), AudioManager.AudioType.Voice);
                AudioSlider(modal, "bgmSlider", bgm, AudioManager.AudioType.BGM);
            };
            string[,] help =
            {
                { "遊び方を見直したい", "設定の「遊び方」から、チュートリアルをいつでも見直せます。" },
                { "音量を変えたい", "設定の「サウンド」で、BGM・SE・ボイスの音量を変えて保存できます。" },
                { "データが重い", "タイトルのメニューからキャッシュを削除できます。ユーザーデータは消えません。" },
            };
            Engine.SetLength(typeof(ModalHelp), "button", help.GetLength(0));
            prefabSetups["Prefabs/ModalHelp"] = p =>
            {
                var modal = p.GetComponent<ModalHelp>();
                Transform list = null, answer = null;
                Set(modal, "helpPage", null, g => list = ((CanvasGroup)g).transform);
                Set(modal, "answerPage", null, g => { answer = ((CanvasGroup)g).transform; ((CanvasGroup)g).alpha = 0; answer.gameObject.SetActive(false); });
                Set(modal, "title", null, t => ((Text)t).transform.SetParent(answer));
                Set(modal, "answerText", null, t => ((Text)t).transform.SetParent(answer));
                Set(modal, "button", null, b =>
                {
                    for (int i = 0; i < help.GetLength(0); i++)
                    {
                        var button = ((HelpButton[])b)[i];
                        button.transform.SetParent(list);
                        button.SetButtonName(help[i, 0]);
                        Set(button, "answerString", help[i, 1]);
                    }
                });
            };
            prefabSetups["Prefabs/ModalYesNo"] = p =>
            {
                var modal = p.GetComponent<ModalYesNo>();
                modal.SetBodyText("タイトルに戻りますか？");
                modal.SetButtonText("はい", "いいえ");
            };
        }

        /// <summary>One of the sound modal's sliders: 0 to 10, its handler wired as in the inspector.</summary>
        static void AudioSlider(ModalAudioConfig modal, string field, AudioConfigSlider audio, AudioManager.AudioType type)
        {
            audio.gameObject.name = field;
            Set(modal, field, audio);
            Set(audio, "audioType", type);
            Set(audio, "slider", null, s =>
            {
                var slider = (Slider)s;
                slider.gameObject.name = field.Replace("Slider", "Volume");
                slider.maxValue = 10;
                slider.wholeNumbers = true;
                slider.AddPersistentListener(audio, "OnSliderValueChanged");
            });
        }

        static partial void BuildConfig()
        {
            Root<ConfigController>();
        }
    }
}
