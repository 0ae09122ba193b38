/*
 * Runs the in-level menu. On load it applies the saved options (global volume, light shadows,
 * background track and sound effects) and starts the chosen track. Its button handlers pause and
 * resume play through Time.timeScale, cycle the music and effect settings, and restart or leave
 * the level. Changes are held in myMusic and mySounds and reach StaticData and the saved JSON
 * through saveOptions. The Giroscopio on the same object is recalibrated whenever the menu opens
 * or closes, and it calls WhenGameStarts once play begins.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class InterfaceScript : MonoBehaviour
{
	public enum Music {WAVES, MUSIC, MUTE};
	public enum Sounds {EFFECTS, MUTE};
	/// <summary>
	/// Static so Pingu and PinguBomba can check it through MuteEffects without a reference to this
	/// component.
	/// </summary>
	public static Sounds mySounds=Sounds.EFFECTS;
	public GameObject TutorialButtonBig;
	public GameObject TutorialButtonSmall;
	/// <summary>
	/// With the default of -1, or 0, Start leaves both tutorial buttons as the scene set them.
	/// </summary>
	public int TutorialNum = -1;
	Giroscopio myGyroscope;
	bool dataChanged;
	Music myMusic;
	public Text MusicButtonText;
	public AudioSource myAudioSource;
	public AudioClip waves, music;
	public Text SoundsButtonText;
	public GameObject StartButton, menuElements, RestartButtons;
	GameManagement gameManagement;
	InterfaceMapLevels levelInfo;

	public AndroidAudioBypass.BypassAudioSource popSoundByPass;
	AudioSource popSound;

	void Start ()
	{
		if(TutorialNum > 0)
		{
			// The small button shows once this tutorial has been seen, and the big one otherwise,
			// so exactly one of the two is active.
			TutorialButtonSmall.SetActive(StaticData.IsThisTutorialShown(TutorialNum));
			TutorialButtonBig.SetActive(!TutorialButtonSmall.activeSelf);
		}
	}
	void Awake()
	{
		StartButton.SetActive(true);
		menuElements.SetActive(false);
		RestartButtons.SetActive(false);

		// The plain AudioSource on the bypass object, which PlayPopSound uses on every platform
		// except Android.
		popSound = popSoundByPass.GetComponent<AudioSource>();


		gameManagement = GetComponent<GameManagement>();
		levelInfo = GameObject.FindGameObjectWithTag("Canvas").GetComponent<InterfaceMapLevels>();

		AudioListener.volume = StaticData.OptionsData.muteAll ? 0:1;
		GameObject.FindGameObjectWithTag("Light").GetComponent<Light>().shadows = StaticData.OptionsData.shadows ? LightShadows.Hard: LightShadows.None;

		myGyroscope = GetComponent<Giroscopio>();

		switch(StaticData.OptionsData.levelsMusic)
		{
			case Music.WAVES:
				myMusic = Music.WAVES;
				myAudioSource.clip = waves;
				// Waves start at a random point in the clip. Music starts from the beginning here,
				// but at a random point when chosen through MusicButton.
				myAudioSource.time = UnityEngine.Random.Range(0f, myAudioSource.clip.length);
				myAudioSource.volume = 0.7f;
				MusicButtonText.text = AutoLocalizingText.GetString("Word.Waves");
				break;
			case Music.MUSIC:
				myMusic = Music.MUSIC;
				myAudioSource.clip = music;
				myAudioSource.volume = 0.9f;
				MusicButtonText.text = AutoLocalizingText.GetString("Word.Music");
				break;
			case Music.MUTE:
				myMusic = Music.MUTE;
				MusicButtonText.text = AutoLocalizingText.GetString("Word.Mute");
				break;
		}
		if(StaticData.OptionsData.levelsEffects)
		{
			mySounds = Sounds.EFFECTS;
			SoundsButtonText.text = AutoLocalizingText.GetString("Word.Effects");
		}
		else
		{
			mySounds = Sounds.MUTE;
			SoundsButtonText.text = AutoLocalizingText.GetString("Word.Mute");
		}
		if(myMusic != Music.MUTE)
		{
			myAudioSource.Play();
		}
	}

	public void MenuButton()
	{
		if(gameManagement.DidGameEnd())
			return;

		PlayPopSound();

		// A time scale of 0 means the menu is already open, so each press toggles between pausing
		// and resuming.
		if(Time.timeScale != 0)
		{
			Time.timeScale = 0;
			levelInfo.UpdateButtonsDependingOnHearts();
			menuElements.SetActive(true);
			// Recalibrating on both open and close makes the device's pose at that moment the new
			// neutral tilt, so the platform does not jump after the pause.
			myGyroscope.Recalibrate();
			if(!myGyroscope.DidGameStart())
			{
				StartButton.SetActive(false);
			}
		}
		else
		{	
			Time.timeScale = 1;
			menuElements.SetActive(false);
			myGyroscope.Recalibrate();
			if(dataChanged)
			{
				// Options are written to disk only if a music or sound button was pressed since
				// the last save.
				saveOptions();
			}
			if(!myGyroscope.DidGameStart())
			{
				StartButton.SetActive(true);
			}
		}
	}

	public void MusicButton()
	{
		dataChanged = true;
		// Cycles MUSIC to WAVES, WAVES to MUTE, and MUTE back to MUSIC, saving nothing until
		// saveOptions runs.
		if(myMusic == Music.MUSIC)
		{
			myMusic = Music.WAVES;
			myAudioSource.clip = waves;
			myAudioSource.time = UnityEngine.Random.Range(0f, myAudioSource.clip.length);
			myAudioSource.volume = 0.7f;
			myAudioSource.Play();
			MusicButtonText.text = AutoLocalizingText.GetString("Word.Waves");
		}
		else if(myMusic == Music.WAVES)
		{
			myMusic = Music.MUTE;
			myAudioSource.Stop();
			MusicButtonText.text = AutoLocalizingText.GetString("Word.Mute");

		}else // MUTE
		{
			myMusic = Music.MUSIC;
			myAudioSource.clip = music;
			myAudioSource.time = UnityEngine.Random.Range(0f, myAudioSource.clip.length);
			myAudioSource.volume = 0.9f;
			myAudioSource.Play();
			MusicButtonText.text = AutoLocalizingText.GetString("Word.Music");
		}
		PlayPopSound();
	}

	public void SoundsButton()
	{
		dataChanged = true;
		if(mySounds == Sounds.EFFECTS)
		{
			mySounds = Sounds.MUTE;
			SoundsButtonText.text = AutoLocalizingText.GetString("Word.Mute");
		}
		else // MUTE
		{
			mySounds = Sounds.EFFECTS;
			SoundsButtonText.text = AutoLocalizingText.GetString("Word.Effects");
		}
		// This is written to StaticData at once because PlayPopSound reads it there. Switching to
		// MUTE therefore gives a silent click, and switching to EFFECTS plays one.
		StaticData.OptionsData.levelsEffects = mySounds == Sounds.EFFECTS;
		PlayPopSound();
	}



	public void RestartButtonBlueHeartInNormalLevel()
	{
		RestartButton(true);
	}

	public void RestartButton(bool forceRestart = false)
	{
		// Without forceRestart, a normal level needs a golden heart or at least one red heart, and
		// a special level needs at least one blue heart. Otherwise the matching out-of-hearts
		// buttons are shown instead of restarting.
		if(!StaticData.OptionsData.lastLevelPlayedWasSpecial && !StaticData.OptionsData.goldenHeart && StaticData.OptionsData.numRedHearts <= 0 && ! forceRestart)
		{
			levelInfo.ShowWithoutRedHeartsButtons();
			PlayPopSound();
		}
		else if(StaticData.OptionsData.lastLevelPlayedWasSpecial && StaticData.OptionsData.numBlueHearts <= 0 && !forceRestart)
		{
			levelInfo.ShowWithoutBlueHeartsButtons();
			PlayPopSound();
		}
		else
		{
			saveOptions();
		  	// Undoes the pause set by MenuButton before the level restarts.
		  	Time.timeScale = 1;
			levelInfo.InGameRestartButton();
		}
	}

	public void BackButton()
	{
		PlayPopSound();
		saveOptions();
		// Time.timeScale is global, so without this reset the map scene would load paused.
		Time.timeScale = 1;
		GetComponent<MySceneManager>().LoadSceneWithLoadingScreen("Map");
	}

	public static bool MuteEffects()
	{
		return InterfaceScript.mySounds == InterfaceScript.Sounds.MUTE;
	}

	void saveOptions()
	{
		StaticData.OptionsData.levelsMusic = myMusic;
		StaticData.OptionsData.levelsEffects = mySounds == Sounds.EFFECTS;

		StaticData.SaveOptionsJson();

		dataChanged = false;
	}

	public void WhenGameStarts()
	{
		StartButton.SetActive(false);
		RestartButtons.SetActive(true);
	}

	public void PlayPopSound()
	{
		if(StaticData.OptionsData.levelsEffects)
		{
			// Android plays through the bypass component, and other platforms use the AudioSource
			// fetched in Awake.
			if(Application.platform == RuntimePlatform.Android)
			{
				popSoundByPass.Play();
			}
			else
			{
				popSound.Play();
			}
		}
	}

	public void ShowTutorialButton()
	{
		Tutorials.Instance.ShowTutorial(TutorialNum, StartButton, TutorialButtonSmall);
	}
}
