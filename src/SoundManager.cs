/*
 * Gives static access to child AudioSources by their GameObject names; Start must run first, since
 * it sets Instance and fills the table.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SoundManager : MonoBehaviour
{
    public static SoundManager Instance { get; private set; }
    Dictionary<string, AudioSource> sounds;

    private void Start()
    {
        Instance = this;

        sounds = new Dictionary<string, AudioSource>();
        foreach (var audioSource in GetComponentsInChildren<AudioSource>())
        {
            // Two children with the same name make Add throw.
            sounds.Add(audioSource.gameObject.name, audioSource);
        }
    }

    public static void Play(string soundId)
    {
        // An id with no matching child throws KeyNotFoundException.
        Instance.sounds[soundId].Play();
    }

    public static void Stop(string soundId)
    {
        Instance.sounds[soundId].Stop();
    }
}
