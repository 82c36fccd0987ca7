/*
 * Serialized stage record with ID and score; isClear instead reads the STAGE_CLEAR prefs flag for
 * this stage_id on each access, defaulting to false.
 */
using System;

using UnityEngine;

[System.Serializable]
public class UserStageInfo
{
    [SerializeField]
    private int score;

    [SerializeField]
    private int stage_id;

    public int ID
    {
        get { return stage_id; }
    }

    public int Score
    {
        get { return score; }
    }

    public bool isClear
    {
        get { 
            return TALLENEX.Prefs.ACPrefs.GetBool(TALLENEX.Prefs.PrefsType.STAGE_CLEAR, false, stage_id);
        }
    }
}
