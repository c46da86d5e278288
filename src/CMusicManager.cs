/*
 * Plays named songs through two AudioSources that take turns as current and next. Play selects a
 * song, and Transition(true) immediately starts its intro, or a first loop, on the next source.
 * When the timer in mixToLoopTime passes, Update calls Transition(false), which starts the
 * following loop aligned to the bar and cross-fades to it with DoFade. ToggleMusic and
 * PauseGameMusic set source volumes directly from musicOn and gameMusicPaused. Initialize must run
 * first to create the sources, and PostInitialize then loads the saved setting.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class CMusicManager : MonoBehaviour {

	/// <summary>
	/// tempo is in beats per minute. Together with beatsPerBar it gives the bar length in samples
	/// that Transition aligns to. The intro is optional, and the loops play in order or at random.
	/// </summary>
	[Serializable]
	public class Song {

		public string name;

		public float tempo;
		public int beatsPerBar;

		public AudioClip intro;

		public bool randomizeLoops;
		public AudioClip[] loops;

	}

	public Song[] songs;

	int songIndex;
	int loopIndex;

	AudioSource[] audioSources;
	/// <summary>
	/// These two are always 0 and 1 in some order, and 1 - x swaps them.
	/// </summary>
	int currentSource;
	int nextSource;
	float fadeTime = .2f;
	float maxVolume = 1f;

	/// <summary>
	/// While mixToLoop is true, Update calls Transition(false) once Time.time passes mixToLoopTime,
	/// which is set to fadeTime before the clip ends.
	/// </summary>
	bool mixToLoop;
	float mixToLoopTime;

	CGame game;

	[HideInInspector]
	public bool musicOn;
	float musicVolume;
	bool gameMusicPaused;

	public void Initialize(CGame _game) {

		game = _game;

		// create an instance of the audio sources
		mixToLoop = false;
		currentSource = 0;
		nextSource = 1;

		audioSources = new AudioSource[2];
		audioSources[0] = new GameObject("Audio Source 1", typeof(AudioSource)).GetComponent<AudioSource>();
		audioSources[1] = new GameObject("Audio Source 2", typeof(AudioSource)).GetComponent<AudioSource>();

		for(int i = 0; i < audioSources.Length; i ++) {
			audioSources[i].gameObject.transform.SetParent(gameObject.transform);
		}

		musicOn = false;
		musicVolume = 0;
		audioSources[0].volume = 0;
		audioSources[1].volume = 0;
		gameMusicPaused = false;
	}

	public void PostInitialize() {
		musicOn = game.SaveManager.Save.MusicOn;
		musicVolume = musicOn ? maxVolume : 0;
		game.MenuManager.menuFrontEnd.menuSettings.musicToggle.isOn = musicOn;
	}


	/// <summary>
	/// Does nothing when the state is unchanged. The new state is written to the save.
	/// </summary>
	public void ToggleMusic(bool on) {
		if(musicOn != on) {
			musicOn = on;
			musicVolume = (musicOn && !gameMusicPaused) ? maxVolume : 0;
			game.SaveManager.Save.MusicOn = musicOn;
			if(musicOn && !gameMusicPaused) {
				audioSources[currentSource].volume = maxVolume;
			} else {
				audioSources[0].volume = 0;
				audioSources[1].volume = 0;
			}
		}
	}

	public void PauseGameMusic(bool pause) {
		gameMusicPaused = pause;
		musicVolume = (musicOn && !pause) ? maxVolume : 0;
		if (musicOn && !pause) {
			audioSources[currentSource].volume = maxVolume;
		} else {
			audioSources[0].volume = 0;
			audioSources[1].volume = 0;
		}
	}

	public void Stop() {

		StopCoroutine("DoFade");
		mixToLoop = false;

		for(int i = 0; i < audioSources.Length; i ++) {
			if(audioSources[i].clip != null) {
				audioSources[i].volume = 0;
				audioSources[i].Stop();
				audioSources[i].clip = null;
			}
		}
	}

	/// <summary>
	/// An unknown name plays nothing. The loop does not stop at a match, so if names are duplicated
	/// each match transitions and the last one wins.
	/// </summary>
	public void Play(string songName) {
		for (int i = 0; i < songs.Length; i++) {
			if (songs[i].name == songName) {
				songIndex = i;
				Transition(true);
			}
		}
	}

	void Transition(bool newSong) {

		AudioClip clip;
		bool intro = false;

		if (newSong) {
			if (songs[songIndex].randomizeLoops) {
				loopIndex = UnityEngine.Random.Range(0, songs[songIndex].loops.Length);
			} else {
				loopIndex = 0;
			}
			if (songs[songIndex].intro != null) {
				clip = songs[songIndex].intro;
				intro = true;
			} else {
				clip = songs[songIndex].loops[loopIndex];
			}
		} else {
			clip = songs[songIndex].loops[loopIndex];
			if (songs[songIndex].randomizeLoops) {
				loopIndex = UnityEngine.Random.Range(0, songs[songIndex].loops.Length);
			} else {
				loopIndex ++;
				if (loopIndex >= songs[songIndex].loops.Length) {
					loopIndex = 0;
				}
			}
		}

		// Mid-song, the next loop is positioned so that it ends on the current clip's next bar
		// line. At 44100 Hz, 120 bpm and 4 beats, a beat is 22050 samples and a bar is 88200. At
		// timeSamples 100000, barOffset is 11800, so the new clip starts 76400 samples before its
		// end.
		if (audioSources[currentSource].isPlaying && !newSong) {
			int currentSongSample = audioSources[currentSource].timeSamples;
			int loopSampleCount = (int)(audioSources[currentSource].clip.frequency * 60 / songs[songIndex].tempo );
			int barSampleCount = loopSampleCount * songs[songIndex].beatsPerBar;
			int barOffset = currentSongSample % barSampleCount;
			int nextLoopSample = barSampleCount - barOffset;

			audioSources[nextSource].clip = clip;
			audioSources[nextSource].loop = true;
			audioSources[nextSource].timeSamples = clip.samples - nextLoopSample;
			audioSources[nextSource].Play();
			StartCoroutine(DoFade(nextSource, currentSource));

			// With one loop, the looping source simply repeats and no further transition is
			// scheduled.
			if (songs[songIndex].loops.Length == 1) {
				// set this false now and ignore later when first bar time is passed
				mixToLoop = false;
			} else {
				mixToLoopTime = Time.time + clip.length - fadeTime;
			}

		} else {
			// No fade here: the sources swap at once. An intro plays once, and a follow-up is
			// scheduled when there was an intro or there are several loops.
			audioSources[nextSource].clip = clip;
			audioSources[nextSource].loop = intro ? false : true;
			audioSources[nextSource].timeSamples = 0;
			audioSources[nextSource].Play();
			audioSources[currentSource].Stop();
			audioSources[nextSource].volume = musicVolume;
			audioSources[currentSource].volume = 0;
			currentSource = nextSource;
			nextSource = 1 - nextSource;

			mixToLoop = intro || songs[songIndex].loops.Length > 1;

			mixToLoopTime = Time.time + clip.length - fadeTime;
		}
	}

	void Update() {
		if (mixToLoop && Time.time > mixToLoopTime) {
			Transition(false);
		}
	}

	/// <summary>
	/// A linear cross-fade over fadeTime, driven by the currentSource and nextSource fields. When
	/// music is off or paused, no volume ramp runs and only the indices swap.
	/// </summary>
	IEnumerator DoFade(int fadeInIdx, int fadeOutIdx) {

		float fadeStartTime = Time.time;
		float fadeEndTime = fadeStartTime + fadeTime;

		audioSources[nextSource].volume = 0;
        if(musicOn && !gameMusicPaused) {
            audioSources[currentSource].volume = maxVolume;
            
            while (Time.time < fadeEndTime) {
                audioSources[nextSource].volume = (Time.time - fadeStartTime) / fadeTime;
                audioSources[currentSource].volume = (fadeEndTime - Time.time) / fadeTime;
                yield return null;
            }
            audioSources[nextSource].volume = maxVolume;
            audioSources[currentSource].volume = 0;
        }

		currentSource = nextSource;
		nextSource = 1 - nextSource;
	}
}
