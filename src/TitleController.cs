/*
 * Runs the title screen's buttons. Start plays the title music and hides the contract button when
 * no Uuid is stored yet. Every handler is queued through ButtonExecuteEvent and shares one isPush
 * flag, so only one action runs at a time. The contract text comes from loadText: a callback is
 * set before SetFile is called, and that callback opens a modal with the text it receives.
 */
using UnityEngine;

public class TitleController : MonoBehaviour
{
    [SerializeField] private LoadText loadText;
    [SerializeField] private GameObject contractButton;

    private bool isPush = false;

    void Start()
    {
        GameManager.Instance.PlaySceneBGM(SceneName.TITLE);
        if(UserAuth.Instance.Uuid == null)
        {
            contractButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// A user without a Uuid must first be shown the contract, and the login call runs only from
    /// that modal's callback. A user who has one logs in and goes to the menu at once. In that case
    /// isPush stays true, so further taps are ignored.
    /// </summary>
    public void TapStart()
    {
        ButtonExecuteEvent.Instance.SetRequestEvent(() =>
        {
            if (isPush)
            {
                return;
            }
            isPush = true;
            AudioManager.Instance.PlaySE("SE_title_tap", 0.0f);
            if (UserAuth.Instance.Uuid == null)
            {
                loadText.SetCallback((string data) =>
                {
                    GameObject modal = Instantiate(Resources.Load("Prefabs/ModalContract"), this.gameObject.transform) as GameObject;
                    ModalContract modalContract = modal.GetComponent<ModalContract>();
                    modalContract.SetCallback(() =>
                    {
                        // Agreeing sets isPush again, so the other title buttons stay blocked
                        // while login runs. The flag is not cleared afterwards.
                        isPush = true;
                        AudioManager.Instance.PlaySE("SE_decision_button", 0.0f);
                        Api.CallAuthLoginUserApi(() =>
                        {
                            GameManager.Instance.LoadScene(SceneName.MENU);
                        });
                    });
                    modalContract.SetText(data);
                    modalContract.InitModal();
                    // The flag is cleared only once the contract modal exists, so other buttons
                    // work again while it is open.
                    isPush = false;
                });
                loadText.SetFile("contract.txt");
            }
            else
            {
                Api.CallAuthLoginUserApi(() =>
                {
                    GameManager.Instance.LoadScene(SceneName.MENU);
                });
            }
        }
        );
    }

    /// <summary>
    /// Shows contract.txt in a scrolling modal opened with Init(0). isPush is cleared inside the
    /// callback, after the modal is built.
    /// </summary>
    public void OnPushSectence(int num)
    {
        ButtonExecuteEvent.Instance.SetRequestEvent(() =>
        {
            if (isPush)
            {
                return;
            }
            isPush = true;
            AudioManager.Instance.PlaySE("SE_ui_tap", 0.0f);
            loadText.SetCallback((string data) =>
            {
                GameObject modal = Instantiate(Resources.Load("Prefabs/ModalScrollSentence"), this.gameObject.transform) as GameObject;
                ModalScrollSentence modalScrollSentence = modal.GetComponent<ModalScrollSentence>();
                modalScrollSentence.SetBodyText(data);
                modalScrollSentence.Init(0);
                isPush = false;
            });
            loadText.SetFile("contract.txt");
        });
    }

    /// <summary>
    /// Opens the cache modal under this object. The flag is cleared as soon as the modal is set up,
    /// not when it closes.
    /// </summary>
    public void OnPushCache()
    {
        ButtonExecuteEvent.Instance.SetRequestEvent(() =>
        {
            if (isPush)
            {
                return;
            }
            isPush = true;
            AudioManager.Instance.PlaySE("SE_ui_tap", 0.0f);
            GameObject modal = Instantiate(Resources.Load("Prefabs/ModalCache"), this.gameObject.transform) as GameObject;
            modal.GetComponent<ModalBase>().InitModal();
            isPush = false;
        });
    }
}
