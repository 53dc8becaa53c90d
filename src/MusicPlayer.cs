/*
 * Plays background music through two AudioSources, crossfading between them on each song change
 * and restarting finished songs at a loop point. Awake builds per-song MusicObject settings from
 * musicChoices. SwitchMusic starts the idle source, fades it in and the other out, and flips
 * currentSource, which GetCurrentSource reads. One persistent instance survives scene loads, and
 * Update also eases a low-pass filter toward a target cutoff.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Per-song settings; loopPoint is in seconds.
/// </summary>
public class MusicObject
{
    public AudioClip audioFile;
    public float loopPoint;
    public float transitionSpeed = 0.5f;
    public bool isLooping = true;
    public float pitch = 1;
    public string resourceName = string.Empty;
}

public class MusicPlayer : MonoBehaviour {
    //Muting functions
    private float masterVolumeDefault;
    private float loopPoint;

    //music
    public AudioClip[] musicChoices;
    private AudioSource audio1;
    private AudioSource audio2;

    private bool mute;

    private int currentSongID;
    private int previousSongID;
    private int currentSource;

    public AudioLowPassFilter lowPassFilter;

    public float masterVolume = 1;
    private List<MusicObject> musicList = new List<MusicObject>();

    private float lowPassCutOffFrequency = 22000;

    private void Awake()
    {
        if (FindObjectsOfType(typeof(MusicPlayer)).Length > 1) {
            Destroy(this.gameObject);
            return;
        }
        DontDestroyOnLoad(this.gameObject);

        masterVolumeDefault = masterVolume;

        audio1 = gameObject.AddComponent<AudioSource>();
        audio2 = gameObject.AddComponent<AudioSource>();

        // musicList indices match musicChoices; Awake needs at least four entries, and
        // MellowMelodyMusic uses a fifth.
        for (int i = 0; i < musicChoices.Length; i++) {
            musicList.Add(new MusicObject());
            musicList[i].audioFile = musicChoices[i];
        }

        musicList[2].transitionSpeed = 0.5f;
        musicList[3].transitionSpeed = 0.5f;
    }

    private void Start() { 
        name = "Music Player";
    }

    private void Update()
    {
        AudioSource s = GetCurrentSource();
        // A stopped source at sample 0 has finished, so it restarts loopPoint seconds in, assuming
        // 44100 samples per second; a loopPoint of -1 turns this off.
        if (loopPoint >= 0 && !s.isPlaying && s.timeSamples == 0) {
            s.timeSamples = Mathf.RoundToInt(44100f * loopPoint);
            s.Play();
        }

        // Moves the cutoff by 300 Hz per frame, so dropping from 22000 to 1000 takes 70 frames.
        if (lowPassFilter.cutoffFrequency != lowPassCutOffFrequency) { 
            Debug.Log("Working");
            lowPassFilter.cutoffFrequency = Mathf.MoveTowards(lowPassFilter.cutoffFrequency, lowPassCutOffFrequency, 300);
        }
    }

    public void SetVolume()
    {
        GetCurrentSource().volume = masterVolume;
    }

    public void SwitchMusic(int songID)
    {
        // Repeat requests are ignored; currentSongID starts at 0, so SwitchMusic(0) does nothing
        // until another song has played.
        if (songID == currentSongID) {
            return;
        }

        previousSongID = currentSongID;
        currentSongID = songID;

        AudioSource nextSource, previousSource;

        MusicObject musicObj = musicList[songID];

        if (musicObj.isLooping) {
            loopPoint = musicObj.loopPoint;
        }
        else {
            loopPoint = -1f;
        }

        if (currentSource == 1) {
            nextSource = audio1;
            previousSource = audio2;
        }
        else
        {
            nextSource = audio2;
            previousSource = audio1;
        }

        // Song 0 loads no clip and starts no fade-in, but the playing song still fades out.
        if (songID != 0) {
            nextSource.clip = musicObj.audioFile;
            nextSource.volume = 0;
            nextSource.pitch = musicObj.pitch;
            StartCoroutine(FadeIn(nextSource, musicObj.transitionSpeed));
        }

        StartCoroutine(FadeOut(previousSource, musicList[previousSongID].transitionSpeed));
        nextSource.Play();

        // The source just started becomes current: with currentSource at 1, audio1 plays and the
        // flag becomes 2, which GetCurrentSource maps back to audio1.
        currentSource = (currentSource == 1) ? 2 : 1;
    }

    /// <summary>
    /// Raises volume by deltaTime / transitionSpeed per frame up to masterVolume, so a speed of 0.5
    /// reaches 1 in half a second. Stops if a newer switch has made another source current.
    /// </summary>
    private IEnumerator FadeIn(AudioSource s, float transitionSpeed)
    {
        while (s.volume < 1 * masterVolume)
        {
            s.volume += Time.deltaTime / transitionSpeed;
            yield return null;
            if (s != GetCurrentSource()) {
                yield break;
            }
        }
    }

    /// <summary>
    /// Stops early if a later switch made this source current again, so it never fades out a song
    /// that is starting.
    /// </summary>
    private IEnumerator FadeOut(AudioSource s, float transitionSpeed)
    {
        while (s.volume > 0)
        {
            s.volume -= Time.deltaTime / transitionSpeed;
            yield return null;
            if (s == GetCurrentSource()) {
                yield break;
            }
        }
    }

    //Reverts the master volume to its default.
    public void SetToDefault()
    {
        masterVolume = masterVolumeDefault;
    }

    public void Pause()
    {
        GetCurrentSource().Pause();
    }

    public void Unpause()
    {
        GetCurrentSource().Play();
    }

    public AudioSource GetCurrentSource()
    {
        if (currentSource == 2)
        {
            return audio1;
        }

        return audio2;
    }

    /// <summary>
    /// Plays song 2, then song 3 after 2.25 seconds; MellowMelodyMusic does the same but plays song
    /// 4 after 1.75 seconds.
    /// </summary>
    public IEnumerator MelodyMusic() { 
        SwitchMusic(2);
        yield return new WaitForSeconds(2.25f);
        SwitchMusic(3);
    }

    public IEnumerator MellowMelodyMusic() {
        SwitchMusic(2);
        yield return new WaitForSeconds(1.75f);
        SwitchMusic(4);
    }

    public void SetLowPass(float f) {
        lowPassCutOffFrequency = f;
    }
}
