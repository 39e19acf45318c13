/*
 * Plays music and sound effects from clip arrays. PlayMusic starts clip 0 in the main menu,
 * otherwise a random even index, without looping. When that clip ends, Update moves to the next
 * index and loops it until StopMusic is called.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{

    public AudioSource musicSource;
    public AudioSource effectsSource;

    public AudioClip[] musicClips;
    public AudioClip[] effectClips;

    int playing;
    bool play;

    void Update()
    {
        if (!musicSource.isPlaying && play)
        {
            playing += 1;
            musicSource.clip = musicClips[playing];
            musicSource.loop = true;
            musicSource.Play();
        }
    }

    public void StopMusic()
    {
        play = false;
        musicSource.Stop();
    }

    public void PlayMusic()
    {
        play = true;
        // Example: with 6 clips, Random.Range(1, 3) returns 1 or 2, which gives index 2 or 4.
        playing = GameState.CurrState == GameState.MainMenu ? 0 : (Random.Range(1, musicClips.Length / 2) * 2);
        musicSource.clip = musicClips[playing];
        musicSource.loop = false;
        musicSource.Play();
    }

    public void PlayEffect(int index)
    {
        effectsSource.PlayOneShot(effectClips[index]);
    }

}
