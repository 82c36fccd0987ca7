/*
 * Runs the config scene: on start it plays the scene BGM and picks the canvas scaling mode, and
 * each button handler queues its work through ButtonExecuteEvent. Every queued action checks and
 * sets isPush, so a second tap cannot start another action while one is running. The modal
 * handlers clear the flag again at the end, while the back-to-menu handler leaves it set. The
 * modal handlers load a prefab from Resources, instantiate it under this object and initialise it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConfigController : MonoBehaviour
{
    [SerializeField][Header("キャンバススケーラー")]
    protected CanvasScaler canvasScaler;

    bool isPush = false;

    [SerializeField]
    private LoadText loadText;

    private void Start()
    {
        GameManager.Instance.PlaySceneBGM(SceneName.CONFIG);

        float resolution;

        // In CanvasScaler, matchWidthOrHeight 0 matches width and 1 matches height, so the
        // standard resolution blends at 0.4 and every other type matches height fully.
        if(GameManager.Instance.ResolutionType == ResolutionType.STANDERD)
        {
            resolution = 0.4f;
        }
        else
        {
            resolution = 1.0f;
        }
        canvasScaler.matchWidthOrHeight = resolution;
    }

    public void OnPushBackMenu()
    {
        ButtonExecuteEvent.Instance.SetRequestEvent(() =>
        {
            if (isPush)
            {
                return;
            }
            // This flag is never reset here, so no further queued action runs once the menu load
            // has been requested.
            isPush = true;
            AudioManager.Instance.PlaySE("SE_cancel_button", 0);

            GameManager.Instance.LoadScene(SceneName.MENU);
        });
    }

    public void OnPushSectence(int num)
    {
        ButtonExecuteEvent.Instance.SetRequestEvent(() =>
        {
            if (isPush)
            {
                return;
            }
            isPush = true;
            AudioManager.Instance.PlaySE("SE_ui_tap", 0);

            // The callback is registered before SetFile so it is in place when the loaded text is
            // delivered; it builds the scroll modal with that text and passes num on to Init.
            loadText.SetCallback((string data) =>
            {
                var model = Resources.Load("Prefabs/ModalScrollSentence");
                GameObject modal = Instantiate(model, gameObject.transform) as GameObject;
                ModalScrollSentence modalSentence = modal.GetComponent<ModalScrollSentence>();
                modalSentence.SetBodyText(data);
                modalSentence.Init(num);
            });

            // num 0 selects contract.txt; any other value selects credit.txt.
            if (num == 0)
            {
                loadText.SetFile("contract.txt");
            }
            else
            {
                loadText.SetFile("credit.txt");
            }
            // The guard is cleared right after the load request, not inside the callback.
            isPush = false;
        });
    }

    public void OnPushHowToPlay()
    {
        ButtonExecuteEvent.Instance.SetRequestEvent(() =>
        {
            if (isPush)
            {
                return;
            }
            isPush = true;
            AudioManager.Instance.PlaySE("SE_ui_tap", 0);

            var model = Resources.Load("Prefabs/ModalGallery");
            GameObject modal = Instantiate(model, this.gameObject.transform) as GameObject;
            ModalGalley modalGallery = modal.GetComponent<ModalGalley>();
            // The gallery modal is told to show tutorial novels before InitModal runs.
            modalGallery.SetNovelType(Master.Novel.NovelType.TUTORIAL);
            modalGallery.InitModal();

            isPush = false;
        });
    }

    public void OnPushSoudMenu()
    {
        ButtonExecuteEvent.Instance.SetRequestEvent(() =>
        {
            if (isPush)
            {
                return;
            }
            isPush = true;
            AudioManager.Instance.PlaySE("SE_ui_tap", 0);

            var model = Resources.Load("Prefabs/ModalAudioConfig");
            GameObject modal = Instantiate(model, this.gameObject.transform) as GameObject;
            ModalAudioConfig config = modal.GetComponent<ModalAudioConfig>();
            config.InitModal();

            isPush = false;
        });
    }

    public void OnPushBackTitle()
    {
        ButtonExecuteEvent.Instance.SetRequestEvent(() =>
        {
            if (isPush)
            {
                return;
            }
            isPush = true;
            AudioManager.Instance.PlaySE("SE_ui_tap", 0);

            var model = Resources.Load("Prefabs/ModalYesNo");
            GameObject modal = Instantiate(model, this.gameObject.transform) as GameObject;
            ModalYesNo modalYesNo = modal.GetComponent<ModalYesNo>();
            modalYesNo.InitModal();

            isPush = false;
        });
    }

    public void OnPushHelp()
    {
        ButtonExecuteEvent.Instance.SetRequestEvent(() =>
        {
            if (isPush)
            {
                return;
            }
            isPush = true;
            AudioManager.Instance.PlaySE("SE_ui_tap", 0);

            var model = Resources.Load("Prefabs/ModalHelp");
            GameObject modal = Instantiate(model, this.gameObject.transform) as GameObject;
            ModalHelp modalHelp = modal.GetComponent<ModalHelp>();
            modalHelp.InitModal();

            isPush = false;
        });
    }
}
