/*
 * Hands out reusable AudioSource components that all live on this GameObject. GetInstance takes
 * the earliest pooled source or adds a new one, and Pool stores one back. Both reset the source,
 * so it moves in and out of the pool stopped, with no clip, unmuted, not looping and at volume 1.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioSourcePool : MonoBehaviour
{
    public int prewarmCount = 0;

    private List<AudioSource> m_pool;
    private List<AudioSource> pool
    {
        get
        {
            if (m_pool == null)
            {
                m_pool = new List<AudioSource>();
            }
            return m_pool;
        }
    }

    public AudioSource GetInstance()
    {
        AudioSource source = null;
        if (pool.Count > 0)
        {
            source = m_pool[0];
            pool.RemoveAt(0);
        }
        else
        {
            source = gameObject.AddComponent<AudioSource>();
        }
        CleanAudioSource(source);
        return source;
    }

    public void Pool(AudioSource audioSource)
    {
        CleanAudioSource(audioSource);
        pool.Add(audioSource);
    }

    void CleanAudioSource(AudioSource audioSource)
    {
        audioSource.Stop();
        audioSource.volume = 1.0f;
        audioSource.clip = null;
        audioSource.loop = false;
        audioSource.mute = false;
        audioSource.playOnAwake = false;
    }

    /// <summary>
    /// Runs from Awake and adds prewarmCount sources; each is reset when first handed out.
    /// </summary>
    void Prewarm()
    {
        for (int i = 0; i < prewarmCount; ++i)
        {
            AudioSource source = gameObject.AddComponent<AudioSource>();
            pool.Add(source);
        }
    }

    private void Awake()
    {
        Prewarm();
    }
}
