/*
 * Log row component; SetLogText replaces its label text.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugLogBox : MonoBehaviour
{
    [SerializeField] private Text logText;

    public void SetLogText(string log)
    {
        logText.text = log;
    }
}
