/*
 * Persistent sound-effect player. The first instance survives scene loads and becomes Instance,
 * and any later copy destroys its GameObject. Every clip plays through one required AudioSource,
 * either as an overlapping one-shot or after an optional Stop of what is already playing.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class SFXManager : MonoBehaviour {

	static SFXManager _instance;
	public static SFXManager Instance
	{
		get { return _instance; }
	}

	public AudioClip tap;
	public AudioClip Handgun;
	public AudioClip Mp5;
	public AudioClip M29;
	public AudioClip Shotgun;
	public AudioClip Shotgun2;
	public AudioClip ShotgunReload;

	private AudioSource audioSource;

	void Awake() {
		if(_instance != null && _instance != this) { 
			Destroy (this.gameObject); 
		} 
		else { 
			_instance = this; 
			// DontDestroyOnLoad is given the component, but it keeps its whole GameObject across
			// scene loads.
			DontDestroyOnLoad(this);
		}

		audioSource = GetComponent<AudioSource>();
	}

	public void PlayBackgroundMusic(bool on ){
		audioSource.mute = !on;
	}


	public void PlaySoundTap(){
		if (tap != null) {
			audioSource.PlayOneShot (tap);
		}
	}

	public void PlaySound(AudioClip sound, bool loop = false, bool stopOthers =false){
		if (audioSource) {
			if (stopOthers) {
				audioSource.Stop ();
			}
			if (sound != null) {
				if (loop) {
				} else {
					audioSource.PlayOneShot (sound);
				}

			}
		}
	}

	public void StopSound(AudioClip sound){
		if (audioSource != null) {
			audioSource.Stop ();
		}
	}

}
