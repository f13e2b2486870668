/*
 * Represents one audio clip in a sound page's list. It plays or stops a shared preview AudioSource
 * and swaps its icon while the clip plays. Assigning Clip also renames the GameObject and its
 * label after the clip.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SoundItemBehaviour : MonoBehaviour, IImportedAssetInfo
{
    [SerializeField]
    TextMeshProUGUI nameText = null;

    AudioClip clip;
    [SerializeField]
    Image icon;

    public AudioClip Clip
    {
        get => clip;
        set
        {
            clip = value;
            nameText.text = name = clip.name;
        }
    }

    public string AssetName { get; set; }
    public string AssetPath { get; set; }
    public string AssetFolderPath { get; set; }

    /// <summary>
    /// Stops only when the shared source is playing this item's own clip; otherwise this clip
    /// starts, replacing anything else.
    /// </summary>
    public void ToggleSoundPreview()
    {
        AudioSource previewSource = SoundPageElements.Instance.PreviewAudioSource;
        if (previewSource.isPlaying && previewSource.clip == clip)
        {
            previewSource.Stop();
        }
        else
        {
            PlaySoundPreview();
        }
    }

    public void PlaySoundPreview()
    {
        StartCoroutine(C_PreviewSound());
    }

    public void Select()
    {
        SoundPageElements.Instance.SelectSoundItem(this);
    }

    /// <summary>
    /// Waits one frame after stopping before playing the new clip. The icon shows the stop sprite
    /// until the source is no longer playing, whether the clip ends or something else stops it.
    /// </summary>
    IEnumerator C_PreviewSound()
    {
        var source = SoundPageElements.Instance.PreviewAudioSource;
        if (source.isPlaying)
        {
            source.Stop();
        }
        yield return new WaitForEndOfFrame();

        source.clip = clip;
        source.Play();
        icon.sprite = SoundPageElements.Instance.StopSprite;

        yield return new WaitUntil(() => !source.isPlaying);
        icon.sprite = SoundPageElements.Instance.PlaySprite;
    }
}
