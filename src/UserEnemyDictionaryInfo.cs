/*
 * Read-only user record pairing an enemy ID with its pop count, filled from the serialized
 * enemy_id and pop_times fields.
 */
using System;

using UnityEngine;

[System.Serializable]
public class UserEnemyDictionaryInfo
{
    [SerializeField]
    private int enemy_id;

    [SerializeField]
    private int pop_times;

    public int EnemyID
    {
        get { return enemy_id; }
    }

    public int PopTimes
    {
        get { return pop_times; }
    }
}
