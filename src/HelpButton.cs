/*
 * Button that carries an answer string set in the inspector and returns it unchanged.
 */
using UnityEngine;

public class HelpButton : ButtonBase
{
    [SerializeField]
    private string answerString;

    public string GetAnswerString()
    {
        return answerString;
    }
}
