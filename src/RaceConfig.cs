/*
 * Serializable bundle of the settings for one race and its opponent.
 */
using UnityEngine;

[System.Serializable]
public struct RaceConfig
{
    public float raceDistance;

    public int numberOfGears;

    public float enemyAcceleration;

    public int EnemyCarID;

    public string RaceName;
}
