/*
 * Applies the option sliders: music and effects volume go to the named exposed AudioMixer
 * parameters, and sensitivity goes to the player's PlayerManager.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public class OptionsManager : MonoBehaviour
{

    public AudioMixer mainMixer;
    public Slider musicLvl;
    public Slider sfxLvl;
    public GameObject player;
    public Slider sensitivity;

    public void SetMusicLevel()
    {
        // A slider at its minimum writes -100 to the mixer parameter instead of the slider value,
        // so the lowest position mutes that channel.
        if (musicLvl.value <= musicLvl.minValue)
        {
            mainMixer.SetFloat("musicVol", -100);
        }
        else
        {
            mainMixer.SetFloat("musicVol", musicLvl.value);
        }
    }

    public void SetSfxLevel()
    {
        if (sfxLvl.value <= sfxLvl.minValue)
        {
            mainMixer.SetFloat("sfxVol", -100);
        }
        else
        {
            mainMixer.SetFloat("sfxVol", sfxLvl.value);
        }
    }

    public void SetSensitivity()
    {
        player.GetComponent<PlayerManager>().sensitivity = sensitivity.value;
    }

}
