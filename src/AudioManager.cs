/*
 * Plays music and sound effects: two music sources crossfade whenever the mode or character
 * changes, a third source plays one-shot effects looked up by clip name, and master, music and
 * effect volumes are loaded from and saved to PlayerPrefs. In multiplayer mode a random playlist
 * track starts, and scheduled Invoke calls step through the list until the next soundtrack change
 * cancels them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using static AI;

public class AudioManager : MonoBehaviour
{
	public static AudioManager instance;
	public AudioSource audioSource1, audioSource2, sfxSource;
	public AudioClip mainSoundtrack;
	public List<AudioClip> characterSoundtracks;
	public List<AudioClip> audioClips;
	public List<AudioClip> multiplayerClips;
	/// <summary>
	/// Keyed by clip name; Add in Awake throws if two clips share a name.
	/// </summary>
	private Dictionary<string, AudioClip> audioClipsDict = new Dictionary<string, AudioClip>();
	public float masterVolume{get; private set;}
	public float musicVolume{get; private set;}
	public float sfxVolume{get; private set;}
	private AudioSource currentAudioSource;
	private AudioManager.Mode currentMode = AudioManager.Mode.None;
	private int currentMultiplayerTrackIndex;
	/// <summary>
	/// Seconds for each half of a switch: the fade out, then the fade in.
	/// </summary>
	private float crossfadeTime = 0.7f;
	private Character currentCharacter;

	public enum Mode
	{
		None,
		MainMenu,
		AIGame,
		MultiplayerGame
	}

	private void Awake()
	{
		instance = this;

		foreach(var clip in audioClips){
			audioClipsDict.Add(clip.name, clip);
		}

		masterVolume = PlayerPrefs.GetFloat("masterVolume", 1);
		musicVolume = PlayerPrefs.GetFloat("musicVolume", 1);
		sfxVolume = PlayerPrefs.GetFloat("sfxVolume", 1);

		AudioListener.volume = masterVolume;
		audioSource1.volume = musicVolume;
		audioSource2.volume = musicVolume;
		// Effects take sfxVolume as each one-shot's scale (PlayOneShotById), so the source stays full.
		sfxSource.volume = 1;

		currentAudioSource = audioSource1;
	}


	public void UpdateMainSoundtrack(AudioManager.Mode mode, Character character){
		StartCoroutine(UpdateMainSoundtrackCo(mode, character));
	}

	/// <summary>
	/// Each frame moves the volume by Time.deltaTime / 0.7, so at 60 fps each half takes about 42
	/// frames.
	/// </summary>
	IEnumerator UpdateMainSoundtrackCo(AudioManager.Mode mode, Character character){

		// Mode and character are stored before the fades start, so a repeat call with the same
		// pair during a fade ends here.
		if(currentMode == mode && character == currentCharacter){
			yield break;
		}

		currentMode = mode;
		currentCharacter = character;

		AudioSource newSource = currentAudioSource == audioSource1 ? audioSource2 : audioSource1;

		float decreaseAmount = 1;
		while(decreaseAmount > 0){
			currentAudioSource.volume = musicVolume * decreaseAmount;
			decreaseAmount -= Time.deltaTime / crossfadeTime;
			yield return null;
		}

		// Cancels every pending Invoke on this component, so a queued NextMultiplayerClip from the
		// old playlist cannot restart the source that just went quiet.
		CancelInvoke();

		// The loop's last step leaves the volume just above zero, so it is forced to 0.
		currentAudioSource.volume = 0;
		currentAudioSource.Stop();

		// Mode.None has no case: the new source plays whatever clip it last held.
		switch(currentMode){
			case AudioManager.Mode.MainMenu:
				newSource.clip = mainSoundtrack;
				break;
			case AudioManager.Mode.AIGame:
				// Indexed by the enum's integer value, so characterSoundtracks must follow the
				// Character order.
				newSource.clip = characterSoundtracks[(int) character];
				break;
			case AudioManager.Mode.MultiplayerGame:
				currentMultiplayerTrackIndex = UnityEngine.Random.Range(0, multiplayerClips.Count);
				newSource.clip = multiplayerClips[currentMultiplayerTrackIndex];
				Invoke("NextMultiplayerClip", newSource.clip.length);
				break;
		}

		newSource.Play();

		currentAudioSource = newSource;

		float increaseAmount = 0;
		while(increaseAmount < 1){
			newSource.volume = musicVolume * increaseAmount;
			increaseAmount += Time.deltaTime / crossfadeTime;
			yield return null;
		}

		// The loop's last step sets a volume below full, so the exact music volume is set here.
		currentAudioSource.volume = musicVolume;
	}

	/// <summary>
	/// Wraps to track 0 after the last one, then reschedules itself after the new clip's length.
	/// </summary>
	private void NextMultiplayerClip(){
		currentMultiplayerTrackIndex ++;
		if(currentMultiplayerTrackIndex >= multiplayerClips.Count){
			currentMultiplayerTrackIndex = 0;
		}

		currentAudioSource.clip = multiplayerClips[currentMultiplayerTrackIndex];
		currentAudioSource.Play();

		Invoke("NextMultiplayerClip", currentAudioSource.clip.length);
	}

	public float PlayOneShotById(string id){
		return PlayOneShotById(id, sfxVolume);
	}

	/// <summary>
	/// Returns the clip length in seconds, or 0 with a logged error for an unknown id.
	/// </summary>
	public float PlayOneShotById(string id, float volume){
		if(!audioClipsDict.ContainsKey(id)){
			Debug.LogError("SFX not found: " + id);
			return 0;
		}

		var clip = audioClipsDict[id];
		sfxSource.PlayOneShot(clip, volume);
		return clip.length;
	}

	public void UpdateMasterVolume(float volume){
		masterVolume = volume;
		AudioListener.volume = masterVolume;
	}

	public void UpdateMusicVolume(float volume){
		musicVolume = volume;
		audioSource1.volume = musicVolume;
		audioSource2.volume = musicVolume;
	}

	/// <summary>
	/// Only stored; it takes effect at the next one-shot.
	/// </summary>
	public void UpdateSFXVolume(float volume){
		sfxVolume = volume;
	}

	/// <summary>
	/// Started and stopped by name so StopCoroutine can find it; plays the click every 2 seconds so
	/// the changing effect volume can be heard.
	/// </summary>
	public void StartUpdatingSFXVolume(){
		StartCoroutine("TestSFX");
	}

	public void StopUpdatingSFXVolume(){
		StopCoroutine("TestSFX");
	}

	IEnumerator TestSFX(){
		while(true){
			PlayOneShotById("UI_Click");
			yield return new WaitForSeconds(2);
		}
	}

	/// <summary>
	/// Volume changes stay in memory only until this writes them to PlayerPrefs.
	/// </summary>
	public void Save(){
		PlayerPrefs.SetFloat("masterVolume", masterVolume);
		PlayerPrefs.SetFloat("musicVolume", musicVolume);
		PlayerPrefs.SetFloat("sfxVolume", sfxVolume);
	}
}
