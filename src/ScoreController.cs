/*
 * Shows a score as one sprite image per digit and animates the shown value toward a target.
 * SetScore clamps the target to the digit capacity, moves the shown value to within baseScore of
 * it and draws it. Update then steps by baseScoreUpRate each frame, redrawing, until the two
 * values match. DisplayScore picks an atlas sprite for each digit, toggles separator dots by digit
 * count and sets the count direction. Start sets the digit capacity, so it must run before
 * SetScore.
 */
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

public class ScoreController : MonoBehaviour
{
    [SerializeField]
    Image[] numberArray;
    [SerializeField]
    SpriteAtlas atlas;
    [SerializeField]
    Image spDot1;
    [SerializeField]
    Image spDot2;
    [SerializeField]
    bool inGameScoreFlag;
    [SerializeField]
    [Header("ゲーム内最大桁数")]
    int inGameMaxDigit;
    [SerializeField]
    [Header("トータル最大桁数")]
    int totalMaxDigit;

    /// <summary>
    /// currentScore is the value on screen; endScore is where counting stops.
    /// </summary>
    int currentScore = 0;
    int endScore = 0;

    int digit = 1;
    bool isCountUp;
    bool isCountDown;

    [SerializeField]
    [Header("回す時の最大数")]
    int baseScore = 250;

    int listNum;
    int baseScoreUpRate = 4;

    // Use this for initialization
    public void Start()
    {
        listNum = inGameMaxDigit;
    }

    public void Init()
    {
    }

    // Update is called once per frame
    void Update()
    {
        //加点
        if (isCountUp)
        {
            if (this.currentScore == this.endScore)
            {
                isCountUp = false;
                return;
            }
            // Overshoot is clamped: at 998 toward 1000 with rate 4, the step gives 1002, which
            // becomes 1000.
            currentScore += baseScoreUpRate;

            if (endScore < currentScore)
            {
                currentScore = endScore;
            }
            DisplayScore();
        }
        //減点
        else if (isCountDown)
        {
            if (this.currentScore == this.endScore)
            {
                isCountDown = false;
                return;
            }
            currentScore -= baseScoreUpRate;

            if (endScore > currentScore)
            {
                currentScore = endScore;
            }
            DisplayScore();
        }
    }

    public void SetBaseValue(int baseScore, int baseScoreUpRate)
    {
        this.baseScore = baseScore;
        this.baseScoreUpRate = baseScoreUpRate;
    }

    public void SetScore(int score, bool isPowerRate = false)
    {
        if (endScore == score)
        {
            return;
        }
        endScore = score;

        // With listNum 6 the cap is 999999.
        if (endScore >= (int)System.Math.Pow(10, listNum))
        {
            endScore = (int)System.Math.Pow(10, listNum) - 1;
        }
        //配分増加して入る
        if (currentScore < endScore)
        {
            //配分増やす
            if ((baseScore <= (endScore - currentScore)))
            {
                // Skips most of a long climb: counting from 0 toward 1000 with baseScore 250
                // restarts at 750.
                currentScore = endScore - baseScore;
            }
            else
            {
                int value = endScore - score;

                if (currentScore < value)
                {
                    currentScore = endScore - score;
                }
            }
        }
        //配分減らして入る
        else
        {
            // A falling target likewise starts counting at most baseScore above it.
            if (baseScore <= (currentScore - endScore))
            {
                currentScore = endScore + baseScore;
            }
        }
        DisplayScore();
    }

    private void DisplayScore()
    {
        string displayStr = currentScore.ToString();

        // Counts digits, so 12345 gives floor(4.09)+1 = 5; Log10(0) is negative infinity, so zero
        // is reset to 1 below.
        if (0 <= currentScore)
        {

            //スコアが10以上の時はlogを取る
            digit = (int)System.Math.Log10(currentScore) + 1;

            //スコアが0の時
            if (currentScore == 0)
            {
                digit = 1;
            }
        }
        else
        {
            //スコアが10以上の時はlogを取る
            digit = (int)System.Math.Log10(currentScore * -1) + 1;

            displayStr = displayStr.Replace("-", string.Empty);
        }

        // One dot shows for 4 to 6 digits and a second from 7; dropping to 3 or fewer digits hides
        // the first dot and slots 3 and 4.
        if ((spDot1 != null) && (spDot1.gameObject.activeSelf == false) && (4 <= digit && digit <= 6))
        {
            spDot1.gameObject.SetActive(true);
        }
        else if ((spDot1 != null) && (spDot1.gameObject.activeSelf == true) && (0 <= digit && digit <= 3))
        {
            spDot1.gameObject.SetActive(false);
            numberArray[3].gameObject.SetActive(false);
            numberArray[4].gameObject.SetActive(false);
        }

        if ((spDot1 != null) && (spDot2 != null) && (spDot2.gameObject.activeSelf == false) && (7 <= digit))
        {
            spDot1.gameObject.SetActive(true);
            spDot2.gameObject.SetActive(true);
        }

        for (int i = 0; i < digit; i++)
        {
            // Slot i takes the i-th digit from the right, so 472 puts 2 in slot 0 and 4 in slot 2,
            // each sprite named by its digit character.
            int pos = digit - i - 1;

            string num = displayStr.Substring(pos, 1);

            numberArray[i].gameObject.SetActive(true);
            numberArray[i].sprite = atlas.GetSprite(num);
        }

        // Hides the slots above the highest digit, which a longer earlier score may have left on.
        for (int i = digit; i < listNum; i++)
        {
            numberArray[i].gameObject.SetActive(false);
        }
        // Arms counting upward; the check below switches to counting downward when the shown value
        // is above the target.
        isCountUp = true;

        //減点
        if (currentScore > endScore)
        {
            isCountUp = false;
            isCountDown = true;
        }

    }
}
