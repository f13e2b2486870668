/*
 * Plays background music, background sound and effects through one scene-wide instance. It stops
 * all of them when CommandEntryManager reports that a command run has finished. Music and
 * background sound each go through one AudioSource field that DOTween fades act on. A crossfade
 * adds a second source beside it and swaps the field after one second. Effects come from a pool of
 * sources that grows when every source is busy.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class SoundManager : MonoBehaviour
{
    [SerializeField]
    private AudioSource bgmSource;

    public AudioSource BgmSource => bgmSource;

    [SerializeField]
    private AudioSource bgsSource;

    public AudioSource BgsSource => bgsSource;

    [SerializeField]
    private List<AudioSource> effectSources = new List<AudioSource>();

    /// <summary>
    /// Read-only wrapper over the live list, so sources added by PlayEffect show up in it.
    /// </summary>
    public IList<AudioSource> EffectSources => effectSources.AsReadOnly();

    public static SoundManager Instance;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            // Destroy is deferred, so this duplicate still subscribes below and unsubscribes in
            // OnDestroy.
            Destroy(gameObject);
        }

        CommandEntryManager.commandsRunFinished += OnCommandsRunFinished;
    }

    private void OnDestroy()
    {
        CommandEntryManager.commandsRunFinished -= OnCommandsRunFinished;
    }

    private void OnCommandsRunFinished()
    {
        StopAllSound();
    }

    public void PlayBGM(AudioClip clip, float volume = 1, float pitch = 1)
    {
        // A fade still running would go on lowering the volume and then stop this track.
        bgmSource.DOKill();
        bgmSource.clip = clip;
        bgmSource.volume = volume;
        bgmSource.pitch = pitch;
        bgmSource.Play();
    }

    public void PlayBGS(AudioClip clip, float volume = 1, float pitch = 1)
    {
        // A fade still running would go on lowering the volume and then stop this track.
        bgsSource.DOKill();
        bgsSource.clip = clip;
        bgsSource.volume = volume;
        bgsSource.pitch = pitch;
        bgsSource.Play();
    }

    public void FadeBGM(float duration = 0f)
    {
        // When the fade completes, the source is stopped and its volume set back to 1, so it isn't
        // left at zero.
        bgmSource.DOFade(0f, duration).OnComplete(() =>
        {
            bgmSource.Stop();
            bgmSource.volume = 1;
        });
    }

    public void FadeBGS(float duration = 0f)
    {
        bgsSource.DOFade(0f, duration).OnComplete(() =>
        {
            bgsSource.Stop();
            bgsSource.volume = 1;
        });
    }

    /// <summary>
    /// Fades every effect source out, then stops it and puts its volume back to 1.
    /// </summary>
    public void FadeEffects(float duration = 0f)
    {
        foreach (AudioSource source in effectSources)
        {
            source.DOFade(0f, duration).OnComplete(() =>
            {
                source.Stop();
                source.volume = 1;
            });
        }
    }

    public void StopBGM()
    {
        bgmSource.Stop();
    }

    public void PlayOrCrossBGM(AudioClip clip)
    {
        // Crossfades only while music is already playing; otherwise the clip starts at once with
        // volume and pitch 1.
        if (bgmSource.isPlaying)
        {
            CrossFadeBGM(clip);
        }
        else
        {
            PlayBGM(clip);
        }
    }

    public void PlayOrCrossBGS(AudioClip clip)
    {
        if (bgsSource.isPlaying)
        {
            CrossFadeBGS(clip);
        }
        else
        {
            PlayBGS(clip);
        }
    }

    public void CrossFadeBGS(AudioClip clip)
    {
        // The new source copies loop and mixer group from the current one but not pitch, starts
        // silent and fades in over one second while the old one fades out.
        var newSource = bgsSource.gameObject.AddComponent<AudioSource>();
        newSource.loop = bgsSource.loop;
        newSource.outputAudioMixerGroup = bgsSource.outputAudioMixerGroup;
        newSource.clip = clip;
        newSource.volume = 0f;
        newSource.Play();

        bgsSource.DOFade(0f, 1f);
        newSource.DOFade(1f, 1f);

        // The field keeps pointing at the old source until this runs one second later, so calls
        // made in that second act on the fading source; the old component is then destroyed.
        Utility.Instance.DoActionAfterTime(() =>
        {
            var oldSource = bgsSource;
            bgsSource = newSource;
            Destroy(oldSource);
        }, 1f);
    }

    public void CrossFadeBGM(AudioClip clip)
    {
        // Same steps as CrossFadeBGS, applied to the music source.
        var newSource = bgmSource.gameObject.AddComponent<AudioSource>();
        newSource.loop = bgmSource.loop;
        newSource.outputAudioMixerGroup = bgmSource.outputAudioMixerGroup;
        newSource.clip = clip;
        newSource.volume = 0f;
        newSource.Play();

        bgmSource.DOFade(0f, 1f);
        newSource.DOFade(1f, 1f);

        Utility.Instance.DoActionAfterTime(() =>
        {
            var oldSource = bgmSource;
            bgmSource = newSource;
            Destroy(oldSource);
        }, 1f);
    }

    /// <summary>
    /// Returns the first idle source after setting its clip, volume and pitch. When every source is
    /// playing, a new AudioSource is added to the first source's GameObject and kept in the pool.
    /// Example: with two busy sources, a third call leaves the pool at three. This step needs at
    /// least one entry in the list.
    /// </summary>
    public AudioSource PlayEffect(AudioClip clip, float volume = 1, float pitch = 1)
    {
        foreach (AudioSource source in effectSources)
        {
            if (!source.isPlaying)
            {
                source.clip = clip;
                source.volume = volume;
                source.pitch = pitch;
                source.Play();
                return source;
            }
        }

        AudioSource newSource = effectSources[0].gameObject.AddComponent<AudioSource>();
        effectSources.Add(newSource);

        newSource.clip = clip;
        newSource.volume = volume;
        newSource.pitch = pitch;
        newSource.Play();

        return newSource;
    }

    public void StopAllSound()
    {
        // A crossfade's new source sits beside the old one until the swap, so both are stopped.
        foreach (AudioSource source in bgmSource.GetComponents<AudioSource>())
        {
            source.Stop();
        }

        foreach (AudioSource source in bgsSource.GetComponents<AudioSource>())
        {
            source.Stop();
        }

        foreach (AudioSource source in effectSources)
        {
            source.Stop();
        }
    }
}
