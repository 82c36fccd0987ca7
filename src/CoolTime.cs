/*
 * Drives a skill button's cooldown display: a fill image, a pulsing frame once charged, and a
 * short burst effect on state changes. ChangeSkillState clears any frame pulse and then sets the
 * fill for the new state. While cooling down, Update advances the fill each frame and switches to
 * CHARGE_COMP once the elapsed time passes coolTime. For SHIKIGAMI, Update drains the fill during
 * SKILL_ACTIVE. Update does nothing while GameController reports time stopped. StopGameTime and
 * ReStartGameTime pause and restart the frame tweens.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TALLENEX.Color;

public class CoolTime : MonoBehaviour
{
    public enum SkillState
    {
        NONE,
        COOL_TIME,
        CHARGE_COMP,
        SKILL_ACTIVE
    }

    public SkillState skillState { get; private set; }

    [SerializeField]
    private SKILL skillType;

    [SerializeField]
    [Header("クールタイム中に表示する画像")]
    private Image coolTimeImg;

    [SerializeField]
    [Header("ボタンの画像の枠")]
    private GameObject goSkillButton;

    [SerializeField]
    [Header("チャージ完了演出用の枠")]
    private Image imgSkillButtonFrame;

    [SerializeField]
    [Header("クールタイム")]
    private float coolTime;

    [SerializeField]
    [Header("スキルボタン")]
    private Button skillButton;

    [SerializeField]
    private Image imgSkillFrame;
    private float skillActiveTime;

    [SerializeField]
    private Image imgButtonEffect;

    float time;

    private void Start()
    {
        if (skillType == SKILL.SHIKIGAMI)
        {
            ChangeSkillState(SkillState.NONE);
        }
        imgSkillButtonFrame.color = ACColor.transparent;
    }

    private void Update()
    {
        if (SingletonMonoBehaviour<GameController>.Instance.IsTimeStop) return;

        if (skillState == SkillState.COOL_TIME)
        {
            time += Time.deltaTime;
            // Mathf.Lerp clamps rate to 0..1, so the fill stops at 1. For example, time 1.5 with
            // coolTime 3 gives a fill of 0.5.
            float rate = time / coolTime;
            FillUpdate(Mathf.Lerp(0, 1, rate));
            // The check is strictly greater, so the switch happens on the first frame where the
            // elapsed time exceeds coolTime.
            if (time > coolTime)
            {
                ChangeSkillState(SkillState.CHARGE_COMP);
            }
        }
        else if (skillState == SkillState.SKILL_ACTIVE && skillType == SKILL.SHIKIGAMI)
        {
            skillActiveTime += Time.deltaTime;
            // The fill drains from full to empty over EffectTime. For example, 2.5 seconds into an
            // EffectTime of 10 gives a fill of 0.75. Nothing here leaves SKILL_ACTIVE.
            float rate = skillActiveTime / SingletonMonoBehaviour<Shikigami>.Instance.ShikigamiInfo.EffectTime;
            FillUpdate(Mathf.Lerp(1, 0, rate));
        }
    }

    //クールタイムUIの更新
    public void FillUpdate(float fillAmount)
    {
        coolTimeImg.fillAmount = fillAmount;
        if (coolTimeImg.color != coolTimeImg.color.GetSelfColor(0.75f))
        {
            coolTimeImg.color = coolTimeImg.color.GetSelfColor(0.75f);
        }
        // A full gauge turns the image white and shows the frame. Any lower value hides the frame,
        // but only while goSkillButton is active.
        if (fillAmount >= 1)
        {
            coolTimeImg.color = Color.white;
            imgSkillFrame.gameObject.SetActive(true);
        }
        else
        {
            if (goSkillButton.activeSelf)
            {
                imgSkillFrame.gameObject.SetActive(false);
            }
        }
    }

    public void ChangeSkillState(SkillState skillState)
    {
        this.skillState = skillState;

        // This stops the charged-state pulse before any new state, so the looping tweens never
        // stack.
        if(imgSkillButtonFrame.color != ACColor.transparent)
        {
            imgSkillButtonFrame.color = ACColor.transparent;
            imgSkillButtonFrame.DOKill();
            imgSkillButtonFrame.transform.DOKill();
        }

        switch (skillState)
        {
            case SkillState.NONE:
                FillUpdate(0);
                break;
            case SkillState.COOL_TIME:
                time = 0;
                FillUpdate(0);
                if (skillType == SKILL.OGI)
                {
                    PlayButtonEffect(ACColor.deepSkyBlue);
                }
                break;
            case SkillState.CHARGE_COMP:
                imgSkillButtonFrame.color = Color.white;
                imgSkillButtonFrame.DOColor(ACColor.transparent, 1).SetLoops(-1);
                // The scale is reset first so that each pulse grows from 1 to 1.5.
                imgSkillButtonFrame.transform.localScale = Vector3.one;
                imgSkillButtonFrame.transform.DOScale(new Vector3(1.5f, 1.5f, 1), 1).SetLoops(-1);
                FillUpdate(1);
                PlayButtonEffect(skillType == SKILL.SHIKIGAMI ? ACColor.hotPink : ACColor.deepSkyBlue);
                break;
            case SkillState.SKILL_ACTIVE:
                skillActiveTime = 0;
                // The value 0.99 stays under 1, so FillUpdate hides the frame even though the
                // gauge looks full.
                FillUpdate(0.99f);
                PlayButtonEffect(ACColor.hotPink);
                break;
        }
    }

    public void AddGaugeRate(float addRate)
    {
        // The added amount scales with the elapsed time, not with coolTime. For example, time 2
        // with addRate 0.5 adds 1.
        AddGaugeTime(time * addRate);
    }

    public void AddGaugeTime(float time)
    {
        // Entering COOL_TIME resets time to 0, so time added before that is lost.
        this.time += time;
    }

    public void SetCoolTime(float coolTime)
    {
        this.coolTime = coolTime;
    }

    public void StopGameTime()
    {
        imgSkillButtonFrame.DOPause();
        imgSkillButtonFrame.transform.DOPause();
    }

    public void ReStartGameTime()
    {
        // DORestart replays the tweens from their start rather than resuming them where they
        // paused.
        imgSkillButtonFrame.DORestart();
        imgSkillButtonFrame.transform.DORestart();
    }

    void PlayButtonEffect(Color color)
    {
        // Killing any running burst lets a new call start again from scale 0.5.
        imgButtonEffect.DOKill();
        imgButtonEffect.transform.DOKill();

        imgButtonEffect.transform.localScale = new Vector3(0.5f, 0.5f, 1);
        imgButtonEffect.transform.DOScale(new Vector3(5, 5, 1), 0.5f);

        imgButtonEffect.color = color;
        imgButtonEffect.DOColor(imgButtonEffect.color.GetTransparent(),0.5f);
    }
}
