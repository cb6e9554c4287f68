using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the clips of "Sound/" + name on four channels; channel 1 is the looping background.
/// </summary>
public class SoundHelper
{
    private SoundHelper()
    {
    }
    private static SoundHelper self = null;
    public static SoundHelper Self
    {
        get
        {
            if (self == null)
            {
                self = new SoundHelper();
            }
            return self;
        }
    }
    const int cnChannel = 4;
    const int backChannel = 1;
    /// <summary>
    /// The player's background and effect volumes, 0 to 1.
    /// </summary>
    public float SoundValBack = 1f;
    public float SoundValEffect = 1f;
    /// <summary>
    /// The share of SoundValBack that the background plays at now (lower at a table).
    /// </summary>
    public float CurrSoundValBack = 1f;
    private AudioSource[] channels = null;
    private Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();
    private int smoothId = 0;

    /// <summary>
    /// Reads the volumes from GlobalData.settingConfig and makes the channels once.
    /// </summary>
    public void Init()
    {
        SoundValBack = GlobalData.Self.settingConfig.soundBack / 100f;
        SoundValEffect = GlobalData.Self.settingConfig.soundEffect / 100f;
        if (channels == null)
        {
            GameObject root = new GameObject("SoundHelper");
            channels = new AudioSource[cnChannel];
            for (int i = 0; i < cnChannel; i++)
            {
                GameObject go = new GameObject("channel" + i);
                go.transform.SetParent(root.transform, false);
                channels[i] = go.AddComponent<AudioSource>();
            }
        }
        channels[backChannel].volume = SoundValBack * CurrSoundValBack;
    }

    /// <summary>
    /// Plays a clip on a channel, replacing what it played. The background loops at volume times
    /// CurrSoundValBack; an effect plays at volume times SoundValEffect and is cut after maxTime
    /// seconds.
    /// </summary>
    public void PlaySound(string name, int channel, float volume, float maxTime)
    {
        AudioClip clip = getClip(name);
        if (clip == null || channels == null)
        {
            return;
        }
        AudioSource source = channels[channel];
        source.Stop();
        source.clip = clip;
        if (channel == backChannel)
        {
            source.loop = true;
            source.volume = volume * CurrSoundValBack;
        }
        else
        {
            source.loop = false;
            source.volume = volume * SoundValEffect;
            VelnetraSDK.Self.StartCoroutine(stopLater(source, clip, maxTime));
        }
        source.Play();
    }
    private IEnumerator stopLater(AudioSource source, AudioClip clip, float maxTime)
    {
        yield return new WaitForSeconds(maxTime);
        if (source.clip == clip && source.isPlaying)
        {
            source.Stop();
        }
    }
    private AudioClip getClip(string name)
    {
        AudioClip clip;
        if (!clips.TryGetValue(name, out clip))
        {
            clip = Resources.Load<AudioClip>("Sound/" + name);
            if (clip != null)
            {
                clips.Add(name, clip);
            }
        }
        return clip;
    }

    /// <summary>
    /// After delay seconds, moves the background volume to SoundValBack times CurrSoundValBack
    /// over time seconds; a later call replaces an earlier one.
    /// </summary>
    public void SmoothBackSound(float delay, float time)
    {
        if (channels == null)
        {
            return;
        }
        smoothId++;
        VelnetraSDK.Self.StartCoroutine(smoothBack(smoothId, delay, time));
    }
    private IEnumerator smoothBack(int id, float delay, float time)
    {
        yield return new WaitForSeconds(delay);
        AudioSource source = channels[backChannel];
        float from = source.volume;
        float to = SoundValBack * CurrSoundValBack;
        float t = 0;
        while (id == smoothId && t < time)
        {
            t += Time.deltaTime;
            source.volume = Mathf.Lerp(from, to, t / time);
            yield return null;
        }
        if (id == smoothId)
        {
            source.volume = to;
        }
    }
}
