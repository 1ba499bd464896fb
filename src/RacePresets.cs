/*
 * Holds the race configurations. GetDifficultyConfigs returns this same array whatever difficulty
 * is passed.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class RacePresets : MonoBehaviour
{
    public enum Difficulty
    {
        Easy, 
        Normal,
        Hard
    }
    
    /// <summary>
    /// The two former names let data saved under older field names load here.
    /// </summary>
    [FormerlySerializedAs("Configs")] [FormerlySerializedAs("HardConfigs")] [SerializeField] public RaceConfig[] configs;

    public RaceConfig[] GetDifficultyConfigs(Difficulty difficulty) => configs;
}
