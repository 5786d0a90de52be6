/*
 * Inspector settings for one sound effect: its SFX id, its clips, and playback options such as
 * volume, pitch, delay and clip choice.
 */
using UnityEngine;

public class SoundEffect : MonoBehaviour 
{	
    public float volume = 1f;
    public float pitch = 1f;
    public float playDuration = -1f;
    public int priority = 128;
    public bool pausable = true;
    public AudioManager.SFX sfx;
    public AudioClip[] clips;
    public bool playAllClip;
    public bool playRandomClip;
    public float delay;
    public bool singleton;
    public bool randomStartPos;
}
