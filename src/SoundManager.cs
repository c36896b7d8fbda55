/*
 * Persistent music player that maps a game State to one or two AudioClips and plays them on a
 * single AudioSource, keeping the first instance across scene loads. PlayState stops playback,
 * cancels any pending lead-in and starts the PlaySound coroutine. For a two-clip list, that
 * coroutine plays the first clip as a lead-in and then the main track. The manager also listens to
 * Penguin.PenguinFrozen, halving the pitch while frozen, and unsubscribes in OnDestroy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(AudioSource))]
public class SoundManager : MonoBehaviour {

	public enum State{
		Menu,
		Normal,
		Breaks,
		Intense,
		End,
		GameOver
    }

	static SoundManager _instance;
	public static SoundManager Instance
	{
		get { return _instance; }
	}

	[SerializeField]
	private AudioClip menu;
	[SerializeField]
	private AudioClip normal;
	[SerializeField]
	private AudioClip endLoop;
	[SerializeField]
	private AudioClip gameOver;
	[SerializeField]
	private AudioClip intense;
	[SerializeField]
	private AudioClip breaks;

	public AudioClip tap;

	private AudioSource audioSource;

	void Awake() {
		if(_instance != null && _instance != this) { 
			Destroy (this.gameObject); 
		} 
		else { 
			_instance = this; 
			DontDestroyOnLoad(this);
		}
		// A duplicate that is about to be destroyed also subscribes, and its OnDestroy removes the
		// handler again.
		Penguin.PenguinFrozen += OnPenguinFreeze;
		audioSource = GetComponent<AudioSource>();
	}

	public void PlayBackgroundMusic(bool on ){
		audioSource.mute = !on;
	}


	public void PlaySoundTap(){
		if (tap) {
			audioSource.PlayOneShot (tap);
		}
	}


    public void PlayState(State state = State.Normal)
    {

        audioSource.Stop();


        List<AudioClip> audioTracks = new List<AudioClip>();


        switch (state)
        {
            case State.Menu:
                audioTracks.Add(menu);
                break;
            case State.Normal:
                audioTracks.Add(normal);
                break;
            // Breaks plays breaks once as a lead-in and then intense; GameOver does the same with
            // gameOver and then menu.
            case State.Breaks:
                audioTracks.Add(breaks);
				audioTracks.Add(intense);
                break;
			case State.Intense:
				audioTracks.Add (intense);
				break;
			case State.End:
				audioTracks.Add (endLoop);
				break;
			case State.GameOver:
				audioTracks.Add (gameOver);
				audioTracks.Add(menu);
				break;


        }

		// A lead-in still waiting from an earlier state must not switch the clip later.
		StopAllCoroutines();
		StartCoroutine(PlaySound(audioTracks));


    }

	private IEnumerator PlaySound(List<AudioClip> clips){
	
		audioSource.Stop ();


		// A single clip starts at once. With two clips, the first plays for its full length, at the
		// source's pitch, and then the second starts. Whether it loops depends on the AudioSource
		// settings.
		if (clips.Count == 1) {
			audioSource.clip = clips [0];
		} else {
			

			audioSource.clip = clips [0];
			audioSource.Play ();
			float played = 0f;
			// Elapsed time is scaled frame time multiplied by pitch. At pitch 0.5 a 10-second
			// lead-in therefore waits about 20 seconds, matching the slowed playback.
			while (played < clips [0].length) {
				played += Time.deltaTime * audioSource.pitch;
				yield return null;
			}

			audioSource.Stop ();
			audioSource.clip = clips [1];
		}
		audioSource.Play ();
		

	}
    
    public void PlaySound(AudioClip sound, bool loop = false, bool stopOthers = false)
	{
		if (audioSource)
		{
			if (stopOthers)
			{
				audioSource.Stop();
			}
			if (sound)
			{
				if (loop)
				{
				}
				else
				{
					audioSource.PlayOneShot(sound);
				}

			}
		}
	}

	public void StopSound(AudioClip sound)
	{
		if (audioSource != null)
		{
			audioSource.Stop();
		}
	}

	protected virtual void OnPenguinFreeze(bool freeze){
		if (audioSource != null)
		{
			// Lowering the pitch also slows playback, so frozen music runs at half speed, an
			// octave lower.
			audioSource.pitch = freeze ? 0.5f : 1.0f;
		}

	}

	void OnDestroy(){
		Penguin.PenguinFrozen -= OnPenguinFreeze;
	}

}
