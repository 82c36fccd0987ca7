/*
 * Each time the panel is enabled, it puts the game state machine into DEBUG_MENU. On the first
 * enable it also fills the bow and shikigami dropdowns with enum names and selects the current
 * types. Dropdown changes pass the chosen index to the Miko bow or Shikigami singleton. The other
 * buttons end the stage as cleared or set a skill's cool-down to CHARGE_COMP.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DebugMenuGameScene : MonoBehaviour
{
    [SerializeField] private DebugCanvasController debugCanvasController;

    [SerializeField] private Dropdown bowTypeDropdown;
    [SerializeField] private Dropdown shikigamiTypeDropdown;

    private bool isSetDropdownOption = false;

    private void OnEnable()
    {
        SingletonMonoBehaviour<GameController>.Instance.gameState.SetState(GameState.DEBUG_MENU);
        // AddOptions appends, so filling only once keeps later enables from duplicating entries.
        if (isSetDropdownOption) return;
        isSetDropdownOption = true;

        bowTypeDropdown.AddOptions(new List<string>(System.Enum.GetNames(typeof(BowType))));
        shikigamiTypeDropdown.AddOptions(new List<string>(System.Enum.GetNames(typeof(ShikigamiType))));

        // The dropdown index lines up with the stored type only while the enum values run 0, 1,
        // 2…, since GetNames lists names in value order.
        bowTypeDropdown.value = SingletonMonoBehaviour<Miko>.Instance.bow.BowInfo.BowType;
        shikigamiTypeDropdown.value = SingletonMonoBehaviour<Shikigami>.Instance.ShikigamiInfo.ShikigamiType;
    }

    public void OnGameClearButtonDown()
    {
        // Closing first restores the previous state, so the clear state set next is the one that
        // stays.
        debugCanvasController.OnDebugBackButtonDown();
        SingletonMonoBehaviour<GameController>.Instance.gameState.SetState(GameState.RESULT_CLEAR_PRODUCT);
    }

    public void OnBowTypeDropdownValueChanged(int value)
    {
        SingletonMonoBehaviour<Miko>.Instance.bow.SetBowInfo(value);
    }

    public void OnShikigamiTypeDropDownValueChanged(int value)
    {
        SingletonMonoBehaviour<Shikigami>.Instance.SetShikigamiInfo(value);
    }

    /// <summary> ゲーム内でスキルをリセットする ／ 式神 </summary>
    public void OnSkillReUseShikigami()
    {
        SingletonMonoBehaviour<GameController>.Instance.gameUIController.shikigami.ChangeSkillState(CoolTime.SkillState.CHARGE_COMP);
    }

    /// <summary> ゲーム内でスキルをリセットする ／ 鬼火 </summary>
    public void OnSkillReUseOgi()
    {
        SingletonMonoBehaviour<GameController>.Instance.gameUIController.ogi.ChangeSkillState(CoolTime.SkillState.CHARGE_COMP);
    }
}
