/*
 * Plays background music on a single AudioSource, choosing among clips set per TrackType in the
 * inspector. Awake silences the source and copies the serialized list into a lookup. Start picks a
 * track from the game state, fades it in only on the main menu, and schedules UpdateSoundtrack
 * every 10 seconds. During play or the outro, each update switches to the looping danger track
 * while an active creature targets the local player, restarts non-looping ambience at intervals,
 * and otherwise fades out any other track. Fades run as coroutines that change the volume by 0.01
 * per second.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Smooth.Slinq;
using System;

[RequireComponent(typeof(AudioSource))]
public class SoundtrackManager : Prinelix.Singleton<SoundtrackManager> {

    [Serializable]
    public class Track
    {
        public TrackType Type;
        public AudioClip Clip;
    }

    public enum TrackType
    {
        MENU_AMBIENCE,
        INTRO_AMBIENCE,
        INGAME_AMBIENCE,
        INGAME_DANGER,
        NONE
    }

    [SerializeField]
    List<Track> _tracks_EDITOR = new List<Track>();

    Dictionary<TrackType, AudioClip> _tracks = new Dictionary<TrackType, AudioClip>();

    TrackType _currentTrackType;
    /// <summary>
    /// Seconds counted in 10-second ticks since ambience last started.
    /// </summary>
    float _lastAmbienceTime;
    
    AudioSource our_source;

    float _previousNearEnemyDist = 0;
    float _nearestEnemyDistance;

    public float NearestEnemyDistance
    {
        get { return _nearestEnemyDistance; }
        set { _nearestEnemyDistance = value; }
    }

	void Awake ()
    {
        our_source = GetComponent<AudioSource>();
        // Starts silent so the fade-in coroutines begin from zero.
        our_source.volume = 0f;

        DeserializeTrackList();
    }

    void Start()
    {
        switch(Prinelix.Game.State)
        {
            case Prinelix.GameState.MainMenu:
                _currentTrackType = TrackType.MENU_AMBIENCE;
                break;
            case Prinelix.GameState.Intro:
                _currentTrackType = TrackType.INTRO_AMBIENCE;
                break;
            case Prinelix.GameState.Outro:
                _currentTrackType = TrackType.INGAME_AMBIENCE;
                break;
            case Prinelix.GameState.InGame:
                _currentTrackType = TrackType.INGAME_AMBIENCE;
                break;
        }
        // States not listed in the switch leave _currentTrackType at its default, MENU_AMBIENCE;
        // only the main menu starts music here, and every other state waits for UpdateSoundtrack.
        if (Prinelix.Game.State == Prinelix.GameState.MainMenu)
        {
            _currentTrackType = TrackType.MENU_AMBIENCE;
            StopCoroutine("IntroduceMusic");
            // The string form of StartCoroutine lets StopCoroutine stop it by name; a TrackType
            // with no entry in _tracks throws KeyNotFoundException.
            StartCoroutine("IntroduceMusic", _tracks[_currentTrackType]);
        }
        // The first update comes after 1 second and then every 10 seconds, the interval that
        // _lastAmbienceTime relies on.
        InvokeRepeating("UpdateSoundtrack", 1f, 10f);
    }

    void DeserializeTrackList()
    {
        foreach(var track in _tracks_EDITOR)
        {
            // Dictionary.Add throws on a duplicate key, so each TrackType may appear only once in
            // the list.
            _tracks.Add(track.Type, track.Clip);
        }
    }

    void UpdateSoundtrack()
    {
        if (Prinelix.Game.State == Prinelix.GameState.InGame || Prinelix.Game.State == Prinelix.GameState.Outro)
        {
            bool danger = false;
            // The check is made on every tick, so danger stays true while a creature keeps
            // targeting the local player.
            if (Prinelix.Singleton<PiscusInspectionManager>.Instance)
            {
                foreach (Piscus_Creature p in Prinelix.Singleton<PiscusInspectionManager>.Instance.piscuses)
                {
                    if (p != null)
                    {
                        // Once one threatening creature is found, the rest are skipped.
                        if (!danger)
                        {
                            if (p.gameObject.activeSelf == true && p.CurrentTarget != null && p.AttackHumans == true)
                            {
                                if (p.CurrentTarget.transform == Prinelix.PlayerRegistry.LocalPlayer.Movement.transform)
                                {
                                    danger = true;
                                }
                            }
                        }
                    }
                }
            }

            if (danger)
            {
                // If danger is already playing, nothing restarts; the danger track loops until the
                // danger check fails.
                if (_currentTrackType != TrackType.INGAME_DANGER)
                {
                    _currentTrackType = TrackType.INGAME_DANGER;
                    StopAllCoroutines();
                    StartCoroutine("TransitionMusic", _tracks[_currentTrackType]);
                    our_source.loop = true;
                }

            }
            else
            {
                // Starting from 0 and rising by 10 per tick, this first holds on the 182nd tick,
                // about 30 minutes in, and again about 30 minutes after each ambience restart.
                if (_lastAmbienceTime > 1800)
                {
                    // Ambience does not loop, so once it ends isPlaying becomes false and it can
                    // start again on the next tick that passes the timer check.
                    if (_currentTrackType != TrackType.INGAME_AMBIENCE || !our_source.isPlaying)
                    {
                        _currentTrackType = TrackType.INGAME_AMBIENCE;
                        StopAllCoroutines();
                        StartCoroutine("TransitionMusic", _tracks[_currentTrackType]);
                        our_source.loop = false;
                        _lastAmbienceTime = 0;
                    }
                }
                else
                {
                    // Between ambience slots, any other audible track, such as danger after the
                    // threat ends, is faded out and marked NONE; ambience that is already playing
                    // is left to finish.
                    if (our_source.volume > 0 && _currentTrackType != TrackType.INGAME_AMBIENCE && _currentTrackType != TrackType.NONE)
                    {
                        _currentTrackType = TrackType.NONE;
                        StopAllCoroutines();
                        StartCoroutine(FadeOutSource());
                    }
                }
            }

            if (our_source.volume > 1)
            {
                our_source.volume = 1;
            }

            // Need to move this if using a different interval time
            _lastAmbienceTime += 10;
        }
    }

    /// <summary>
    /// At 0.01 per second, a fade from silence to full volume takes about 100 seconds.
    /// </summary>
    IEnumerator IntroduceMusic(AudioClip clip)
    {
        our_source.volume = 0;
        our_source.clip = clip;
        our_source.Play();
        while (true)
        {
            // This loop yields once per frame until the volume reaches 1.
            our_source.volume += 0.01f * Time.deltaTime;
            if (our_source.volume >= 1)
            {
                yield break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Fades the current clip down at the same rate, swaps in the new clip at zero, then fades it
    /// up; from full volume that takes about 100 seconds out and 100 seconds in.
    /// </summary>
    IEnumerator TransitionMusic(AudioClip clip)
    {
        bool transitioned = false;
        // Like IntroduceMusic, this loop yields once per frame, so the fade runs over time.
        while (true)
        {
            if (!transitioned)
            {
                our_source.volume -= 0.01f * Time.deltaTime;
                if (our_source.volume <= 0)
                {
                    our_source.clip = clip;
                    our_source.Play();
                    transitioned = true;
                }
            }
            else
            {
                our_source.volume += 0.01f * Time.deltaTime;
                if (our_source.volume >= 1)
                {
                    yield break;
                }
            }
            yield return null;
        }
    }

    IEnumerator FadeOutSource()
    {
        while (true)
        {
            our_source.volume -= 0.01f * Time.deltaTime;
            if (our_source.volume <= 0)
            {
                _currentTrackType = TrackType.NONE;
                our_source.clip = null;
                // Clearing the clip leaves nothing to resume, and break ends the coroutine.
                break;
            }
            else
            {
                yield return null;
            }
        }
    }
}
