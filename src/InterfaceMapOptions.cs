/*
 * Runs the map's options menu: each button flips one setting in StaticData.OptionsData, applies it
 * at once where it has a live effect (listener volume, map music, light shadows) and calls
 * FillGaps to redraw every label from the stored values. Awake loads the localized words, forces
 * the gyroscope off on devices without one, looks up the shared objects and applies the saved
 * audio and shadow settings. Notification changes are applied and all options saved only when the
 * menu closes through BackButton.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class InterfaceMapOptions : MonoBehaviour
{
    public ScrollRect optionsMenu;
    public Text muteAllButton;
    public GameObject muteAllMask;
    public Text introMusicButton;
    public Text mapMusicButton;
    public Text mapEffectsButton;
    public Text levelsMusicButton;
    public Text levelsEffectButton;
    public Text notificationsButton;
    public Text shadowsButton;
    public Toggle gyroscopeToggle;
    public GameObject gyroscopeMask;
    public Toggle accelerometerToggle;

    private AudioSource mapMusicAudioSource;
    private Light light;

    private TouchOnMap touchOnMap;
    private MapBehaviours mapBehaviours;

    private string wordMute;
    private string wordMusic;
    private string wordWaves;
    private string wordEffects;
    private string wordUnmuted;
    private string wordEnabled;
    private string wordDisabled;

    /// <summary>
    /// Notification setting as of the last applied change, so BackButton can tell whether it was
    /// toggled while the menu was open.
    /// </summary>
    private bool initialNotificationsState;

    private void Awake()
    {
        wordMute = AutoLocalizingText.GetString("Word.Mute");
        wordMusic = AutoLocalizingText.GetString("Word.Music");
        wordWaves = AutoLocalizingText.GetString("Word.Waves");
        wordEffects = AutoLocalizingText.GetString("Word.Effects");
        wordUnmuted = AutoLocalizingText.GetString("Word.Unmuted");
        wordEnabled = AutoLocalizingText.GetString("Word.Enabled");
        wordDisabled = AutoLocalizingText.GetString("Word.Disabled");

        initialNotificationsState = StaticData.OptionsData.notifications;

        // The mask blocks the gyroscope toggle and the setting is forced off, so FillGaps then
        // selects the accelerometer.
        if (!SystemInfo.supportsGyroscope)
        {
            gyroscopeMask.SetActive(true);
            StaticData.OptionsData.gyroscope = false;
        }

        GameObject scriptsGameObject = GameObject.FindGameObjectWithTag("Scripts");
        touchOnMap = scriptsGameObject.GetComponent<TouchOnMap>();
        mapBehaviours = scriptsGameObject.GetComponent<MapBehaviours>();

        // FillGaps runs after the localized words are loaded because every label is built from
        // them.
        FillGaps();
        AudioListener.volume = StaticData.OptionsData.muteAll ? 0 : 1;

        mapMusicAudioSource = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<AudioSource>();
        if (StaticData.OptionsData.mapMusic)
            mapMusicAudioSource.Play();

        light = GameObject.FindGameObjectWithTag("Light").GetComponent<Light>();
        light.shadows = StaticData.OptionsData.shadows ? LightShadows.Hard : LightShadows.None;
    }

    /// <summary>
    /// Rewrites all labels and toggles from the stored options; the pop sound plays only while the
    /// menu is visible, so the refresh done in Awake with the menu hidden is silent.
    /// </summary>
    private void FillGaps()
    {
        muteAllButton.text = StaticData.OptionsData.muteAll ? wordMute : wordUnmuted;
        muteAllMask.SetActive(StaticData.OptionsData.muteAll);
        introMusicButton.text = StaticData.OptionsData.introMusic ? wordMusic : wordMute;
        mapMusicButton.text = StaticData.OptionsData.mapMusic ? wordMusic : wordMute;
        mapEffectsButton.text = StaticData.OptionsData.mapEffects ? wordEffects : wordMute;
        switch (StaticData.OptionsData.levelsMusic)
        {
            case InterfaceScript.Music.MUSIC:
                levelsMusicButton.text = wordMusic;
                break;
            case InterfaceScript.Music.WAVES:
                levelsMusicButton.text = wordWaves;
                break;
            case InterfaceScript.Music.MUTE:
                levelsMusicButton.text = wordMute;
                break;
        }
        levelsEffectButton.text = StaticData.OptionsData.levelsEffects ? wordEffects : wordMute;
        notificationsButton.text = StaticData.OptionsData.notifications ? wordEnabled : wordDisabled;
        shadowsButton.text = StaticData.OptionsData.shadows ? wordEnabled : wordDisabled;
        gyroscopeToggle.isOn = StaticData.OptionsData.gyroscope;
        accelerometerToggle.isOn = !StaticData.OptionsData.gyroscope;

        if (optionsMenu.gameObject.activeSelf)
            mapBehaviours.PlayPopSound();
    }


    public void OptionsButton()
    {
        touchOnMap.Pause = true;
        optionsMenu.gameObject.SetActive(true);
        mapBehaviours.PlayPopSound();
    }

    public void BackButton()
    {
        touchOnMap.Pause = false;
        optionsMenu.gameObject.SetActive(false);
        // Resets the scroll to the top so the menu reopens at its first entry.
        optionsMenu.verticalNormalizedPosition = 1;
        // Notification changes take effect here: turning them off cancels the pending restore
        // notice, turning them on schedules one only while red hearts are below the maximum.
        if (StaticData.OptionsData.notifications != initialNotificationsState)
        {
            if (StaticData.OptionsData.notifications == false)
            {
                RedShop.CancelNotificationHeartsRestored();
            }
            else if (StaticData.OptionsData.numRedHearts < StaticData.maxNumRedHearts)
            {
                RedShop.ScheduleNotificationHeartsRestored();
            }
            initialNotificationsState = StaticData.OptionsData.notifications;
        }
        StaticData.SaveOptionsJson();
        mapBehaviours.PlayPopSound();
    }


    public void MuteAllButton()
    {
        StaticData.OptionsData.muteAll = !StaticData.OptionsData.muteAll;
        AudioListener.volume = StaticData.OptionsData.muteAll ? 0 : 1;
        FillGaps();
    }

    public void IntroMusicButton()
    {
        StaticData.OptionsData.introMusic = !StaticData.OptionsData.introMusic;
        FillGaps();
    }

    public void MapMusicButton()
    {
        StaticData.OptionsData.mapMusic = !StaticData.OptionsData.mapMusic;
        if (StaticData.OptionsData.mapMusic)
        {
            // Resumes the map music from a random point in the clip rather than from its start.
            mapMusicAudioSource.time = UnityEngine.Random.Range(0, mapMusicAudioSource.clip.length);
            mapMusicAudioSource.Play();
        }
        else
            mapMusicAudioSource.Stop();
        FillGaps();
    }

    public void MapEffectsButton()
    {
        StaticData.OptionsData.mapEffects = !StaticData.OptionsData.mapEffects;
        FillGaps();
    }

    /// <summary>
    /// Each press cycles the level music MUSIC, WAVES, MUTE and back to MUSIC.
    /// </summary>
    public void LevelsMusicButton()
    {
        switch (StaticData.OptionsData.levelsMusic)
        {
            case InterfaceScript.Music.MUSIC:
                StaticData.OptionsData.levelsMusic = InterfaceScript.Music.WAVES;
                break;
            case InterfaceScript.Music.WAVES:
                StaticData.OptionsData.levelsMusic = InterfaceScript.Music.MUTE;
                break;
            case InterfaceScript.Music.MUTE:
                StaticData.OptionsData.levelsMusic = InterfaceScript.Music.MUSIC;
                break;
        }
        FillGaps();
    }

    public void LevelsEffectButton()
    {
        StaticData.OptionsData.levelsEffects = !StaticData.OptionsData.levelsEffects;
        FillGaps();
    }

    public void NotificationsButton()
    {
        StaticData.OptionsData.notifications = !StaticData.OptionsData.notifications;
        FillGaps();
    }

    public void ShadowsButton()
    {
        StaticData.OptionsData.shadows = !StaticData.OptionsData.shadows;
        light.shadows = StaticData.OptionsData.shadows ? LightShadows.Hard : LightShadows.None;
        FillGaps();
    }

    /// <summary>
    /// Only acts when the toggle turns on; FillGaps then turns the accelerometer toggle off, so the
    /// two always show opposite states.
    /// </summary>
    public void GyroscopeToggle()
    {
        if (gyroscopeToggle.isOn)
        {
            StaticData.OptionsData.gyroscope = true;
        }
        FillGaps();
    }

    public void AccelerometerToggle()
    {
        if (accelerometerToggle.isOn)
        {
            StaticData.OptionsData.gyroscope = false;
        }
        FillGaps();
    }
}
