/*
 * Shows currentNum as a whole percentage of maxNum, truncated: 3 of 8 gives 37.5, shown as "37%".
 */
using UnityEngine;
using UnityEngine.UI;

public class CompRate : MonoBehaviour
{
    [SerializeField] private Text compRateText;

    public void SetRate(float maxNum, float currentNum)
    {
        int rate = (int)(currentNum / maxNum * 100);
        compRateText.text = rate.ToString() + "%";
    }
}
