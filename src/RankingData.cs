/*
 * Fills one row of a ranking list. Each setter writes one value into its Text, the level is shown
 * as a kanji numeral, and SetMyMark switches on the marker for the player's own row.
 */
using UnityEngine;
using UnityEngine.UI;

public class RankingData : MonoBehaviour
{

    [SerializeField]
    Text rank;

    [SerializeField]
    Text level;

    [SerializeField]
    Text uName;

    [SerializeField]
    Text achieve;

    [SerializeField]
    Text score;

    [SerializeField]
    Image myRankMark;

    public void SetRank(string num)
    {
        rank.text = num;
    }
    public void SetUserName(string str)
    {
        uName.text = str;
    }

    public void SetLevel(int num)
    {
        level.text = TALLENEX.Kanji.ChineseNumeral.toKanjiNumeral(num);
    }

    public void SetAchievement(string str)
    {
        achieve.text = str;
    }

    public void SetScore(int num)
    {
        score.text = num.ToString();
    }

    public void SetMyMark()
    {
        myRankMark.gameObject.SetActive(true);
    }
}
