/*
 * Serializable list of per-enemy user records, with lookup by enemy ID.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;

[System.Serializable]
public class UserEnemyDictionary
{
    [SerializeField]
    private List<UserEnemyDictionaryInfo> _userEnemyDictionary;

    public List<UserEnemyDictionaryInfo> UserEnemyDictionaryList
    {
        get { return _userEnemyDictionary; }
    }

    public UserEnemyDictionaryInfo GetUserEnemyDictionaryInfo(int id)
    {
        // Returns the first record whose EnemyID matches, or null when none does.
        return _userEnemyDictionary.FirstOrDefault(x => x.EnemyID == id);
    }
}
