/*
 * Crossfades two engine loops from CurrentSpeed, which another component writes: as speed rises
 * from 1 to 4, the low loop fades out and the high loop fades in, and each loop's pitch rises
 * within its own speed range.
 */
using UnityEngine;

public class CarEngineSounds : MonoBehaviour
{
    [Header("AudioSources")]
    [SerializeField] AudioSource EngineLowSpeed;
    [SerializeField] AudioSource EngineHighSpeed;
    public float CurrentSpeed;
    float LowEngineVol = 1;

    void Start()
    {
        
    }

    
    void Update()
    {
        // At CurrentSpeed 2.5 the low volume is 1 − 0.5 = 0.5. At or below 1 the clamp gives full
        // volume.
        if (CurrentSpeed - 1 != 0)
            LowEngineVol = 1 - Mathf.Clamp((CurrentSpeed - 1) / 3, 0, 1);
        else
            LowEngineVol = 1;

        EngineLowSpeed.volume = LowEngineVol;
        // The low loop's pitch goes from 1 at speed 0 up to its cap of 3 at speed 2.
        EngineLowSpeed.pitch = Mathf.Clamp(CurrentSpeed + 1, 1, 3);

        EngineHighSpeed.volume = 1-LowEngineVol;
        // The high loop's pitch stays at 1 until speed passes 4, then reaches 3 at speed 6.
        EngineHighSpeed.pitch = Mathf.Clamp(CurrentSpeed -3, 1, 3);
    }
}
