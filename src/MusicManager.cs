/*
 * Plays an intro clip followed by a gapless loop, scheduling the loop on the audio clock for the
 * moment the intro ends. When the music changes, an optional third clip starts at the old track's
 * playback position on its own source and fades out over Delay seconds, crossfading menu and game
 * music.
 */
using System.Collections;
using UnityEngine;

public class MusicManager : MonoBehaviour
{
    [Header("Sources")]
    [SerializeField] AudioSource StartTrack;
    [SerializeField] AudioSource LoopTrack;
    [SerializeField] AudioSource OverlapTrack;
    
    [Header("Music")]
    [SerializeField] AudioClip MenuStart;
    [SerializeField] AudioClip MenuLoop;
    [SerializeField] AudioClip MenuFadeout;
    [SerializeField] AudioClip GameStart;
    [SerializeField] AudioClip GameLoop;
    
    [Header("Debug")]
    [SerializeField] bool Game;

    [SerializeField] float Delay = 1;
    
    private void Start()
    {
        SourcePlay(MenuStart, MenuLoop, null);
    }
    
    public void PlayMenuMusic()
    {
        SourcePlay(MenuStart, MenuLoop, GameLoop);
    }
    
    public void PlayGameMusic()
    { 
        try
        {
        SourcePlay(GameStart, GameLoop, MenuFadeout);
        }catch (System.Exception e)
        {
            System.Console.WriteLine(e);
        }
    }
    private void SourcePlay(AudioClip _StartClip, AudioClip _LoopClip, AudioClip _OverlapClip)
    {
        float CurrentTime;

        // The position comes from whichever track is audible, intro or loop, so the overlap clip
        // picks up at the same point.
        if (StartTrack.isPlaying)
            CurrentTime = StartTrack.time;
        else
            CurrentTime = LoopTrack.time;

        StartTrack.clip = _StartClip;

        // A null clip, as on the first play, skips the overlap entirely.
        if (_OverlapClip)
        {
            OverlapTrack.clip = _OverlapClip;
            OverlapTrack.time = CurrentTime;
            OverlapTrack.Play();
            StartCoroutine(FadeOut(OverlapTrack, Delay));
        }
        
        StartTrack.Play();

        // The intro length in seconds is samples over sample rate: for example, 441000 samples at
        // 44100 Hz is 10 s.
        double startDuration = (double)StartTrack.clip.samples / StartTrack.clip.frequency;
        // Scheduling on dspTime, the audio clock, starts the loop exactly when the rest of the
        // intro has played.
        double scheduledTime = AudioSettings.dspTime + (startDuration - StartTrack.time);

        LoopTrack.clip = _LoopClip;
        LoopTrack.PlayScheduled(scheduledTime);
    }

    public static IEnumerator FadeOut (AudioSource audioSource, float FadeTime) {     float startVolume = audioSource.volume; 
        while (audioSource.volume > 0) {
            // Each frame removes a share of the starting volume, so the fade takes about FadeTime
            // seconds.
            audioSource.volume -= startVolume * Time.deltaTime / FadeTime;
            yield return null;
        }
    	audioSource.Stop();
    	// Restoring the volume lets the source play at full level the next time it is used.
    	audioSource.volume = startVolume; 
    }
}
