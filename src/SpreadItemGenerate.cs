/*
 * Keeps itself at a fixed offset from a character and scatters pooled KuchisakeItem instances into
 * boxes given by BoxCollider2D ranges. Spred first removes the previous batch. It then uses the
 * walk ratio to decide how many ranges to fill and repeats that pass a number of times set by
 * stage difficulty. DeleteSpreadItem removes whatever is still active.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpreadItemGenerate : MonoBehaviour
{
    [SerializeField]
    Transform _character = default;
    [SerializeField]
    Vector3 _offSet = default;
    [SerializeField]
    ItemPool _itemPool = default;

    [SerializeField]
    int[] _spredNumbers = null;

    [SerializeField]
    BoxCollider2D[] _Ranges = default;

    List<ItemBase> _spreadItemList = new List<ItemBase>();

    Vector3 _oldCharacterPosition = Vector3.zero;

    public int DebugDifficult;

    /// <summary>
    /// 更新関数
    /// </summary>
    void Update()
    {
        //キャラクターの移動があれば位置調整する
        if (Vector3.Distance(_character.position, _oldCharacterPosition) > 0f)
        {
            // Follows the character with the configured offset.
            transform.position = _character.position + _offSet;
        }
    }

    /// <summary>
    /// 初期化処理
    /// </summary>
    /// <param name="walkratio">歩いている距離</param>
    public void Spred(float walkratio)
    {
        foreach (var item in _spreadItemList)
        {
            // Inactive items are skipped, but the list is still cleared.
            if (!item.gameObject.activeSelf)
            {
                continue;
            }
            item.DeleteItem();
        }
        _spreadItemList.Clear();

        // Only the first count ranges are filled. For example, 5 ranges with walkratio 0.3 give
        // floor(3.5) = 3. A ratio of 0 fills all of them and 1 fills none.
        var count = Mathf.FloorToInt(_Ranges.Length * (1f - walkratio));
        Master.StageInfo stageinfo = SavableSingletonBase<Master.Stage>.Instance.GetStage(SingletonMonoBehaviour<GameManager>.Instance.StageID);

        // Difficulty is used as a 1-based index, so Difficulty 2 reads _spredNumbers[1]. The total
        // number of items is that value times count.
        for (int n = 0; n < _spredNumbers[stageinfo.Difficulty -1]; n++)
        {
            for (int i = 0; i < count; i++)
            {
                var itemdata = _itemPool.GetInstance();
                // The `as` cast gives null unless the pooled value is a KuchisakeItem.
                var item = itemdata.Value as KuchisakeItem;

                // Each item starts at the character and heads to a random point in range i's box.
                // The box is centred on the range's transform, with a zero offset.
                item.SpreadInitialize(_character.position, _Ranges[i].transform.position, _Ranges[i].size, Vector2.zero);
                _spreadItemList.Add(item);
            }
        }
    }

    public void DeleteSpreadItem()
    {
        foreach (var item in _spreadItemList)
        {
            if (!item.gameObject.activeSelf)
            {
                continue;
            }
            item.DeleteItem();
        }
        _spreadItemList.Clear();
    }
}
