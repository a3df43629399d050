/*
 * Plays game sound through two shared AudioSources and an AudioMixer: plain one-shot clips go to a
 * 2D source, and positioned clips go to a 3D source that is moved to the requested point first.
 * Start subscribes to PlayAudioEvent and OptionsAppliedEvent and pushes the saved volume options
 * into the mixer. It then waits for level loading to finish before hooking the local player's
 * camera, so going underwater switches mixer snapshots. OnDestroy restores the regular snapshot
 * and undoes those subscriptions. Interaction sounds come from a two-level table keyed by a
 * primary and a secondary InteractiveType, with a None entry as the fallback.
 */
using Prinelix.Events;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using Smooth.Slinq;

namespace Prinelix
{
    public class AudioManager : Singleton<AudioManager>
    {
        #region Serialized Variables

        [SerializeField]
        private AudioSource _2dAudio;
        [SerializeField]
        private AudioSource _3dAudio;
        [SerializeField]
        private AudioMixer _audioMixer;
        [SerializeField]
        private AudioMixerSnapshot _regularMixerSnapshot;
        [SerializeField]
        private AudioMixerSnapshot _underwaterMixerSnapshot;
        /// <summary>
        /// Hidden from the default inspector; the Combos property returns this same list object, so
        /// changes made through it change this field directly.
        /// </summary>
        [SerializeField, HideInInspector]
        private List<AudioCombo> _combos = new List<AudioCombo>();

        #endregion

        // These are public variables that should NOT be manually added to the _combos list
        // They should only have their sounds assigned to them
        public AudioSource AUDIOSOURCE_PLAYER;
        public AudioSource AUDIOSOURCE_PLAYER_FOOTSTEPS;
        public AudioSource AUDIOSOURCE_ENVIRONMENT;

        public AudioClip SOUNDEFFECT_COOKING_COMPLETED;
        public AudioClip SOUNDEFFECT_SMOKING_COMPLETED;

        public List<AudioCombo> Combos { get { return _combos; } }

        #region Start / Destory

        /// <summary>
        /// Runs as a coroutine so it can wait on LevelLoader; listeners and options are set up
        /// before the wait, so audio events and volume settings already work while a level is still
        /// loading.
        /// </summary>
        private IEnumerator Start()
        {
            EventManager.AddListener<PlayAudioEvent>(EventManager_PlayAudioEvent);
            EventManager.AddListener<OptionsAppliedEvent>(EventManager_OptionsAppliedEvent);

            // We might not have needed to load options into the manager yet
            // Since the camera / player may not have been loaded yet
            // Load them here just incase
            LoadOptions();

            // The local player and its camera are read only after loading ends, because the
            // underwater hook needs them to exist; in the Tutorial_Outro state the hook is skipped
            // entirely.
            while (LevelLoader.IsLoading) { yield return null; }
            if (Game.State != GameState.Tutorial_Outro)
                PlayerRegistry.LocalPlayer.PlayerCamera.ToggleUnderwater += Cameras_ToggleUnderwater;
        }

        protected override void OnDestroy()
        {
            // Forces the regular snapshot so the mixer is not left in the underwater state once
            // this manager is gone.
            Cameras_ToggleUnderwater(false);
            // The player or its camera may already be destroyed during teardown, so unsubscribing
            // is guarded.
            if (PlayerRegistry.LocalPlayer != null && PlayerRegistry.LocalPlayer.PlayerCamera != null)
            {
                PlayerRegistry.LocalPlayer.PlayerCamera.ToggleUnderwater -= Cameras_ToggleUnderwater;
            }

            EventManager.RemoveListener<PlayAudioEvent>(EventManager_PlayAudioEvent);
            EventManager.RemoveListener<OptionsAppliedEvent>(EventManager_OptionsAppliedEvent);

            base.OnDestroy();
        }

        #endregion

        #region Custom Functions

        public void LoadOptions()
        {
            // Maps each option value v to (1 - v) * -80 on the mixer, so 1 gives 0, 0.5 gives -40
            // and 0 gives -80; each name must match a parameter exposed on the mixer asset.
            _audioMixer.SetFloat("MasterVolume", (1.0f - Options.AudioSettings.MasterVolume) * -80.0f);
            _audioMixer.SetFloat("MusicVolume", (1.0f - Options.AudioSettings.MusicVolume) * -80.0f);
            _audioMixer.SetFloat("EnvironmentVolume", (1.0f - Options.AudioSettings.EnvironmentVolume) * -80.0f);
            _audioMixer.SetFloat("EffectsVolume", (1.0f - Options.AudioSettings.EffectsVolume) * -80.0f);
            _audioMixer.SetFloat("VoiceVolume", (1.0f - Options.AudioSettings.VoiceVolume) * -80.0f);
            _audioMixer.SetFloat("UIVolume", (1.0f - Options.AudioSettings.UIVolume) * -80.0f);
        }

        private void EventManager_PlayAudioEvent(PlayAudioEvent e)
        {
            PlaySound(e.Clip, 1f);
        }

        private void EventManager_OptionsAppliedEvent(OptionsAppliedEvent e)
        {
            LoadOptions();
        }

        private void Cameras_ToggleUnderwater(bool underwater)
        {
            AudioMixerSnapshot snapshot = underwater ? _underwaterMixerSnapshot : _regularMixerSnapshot;
            // A transition time of zero makes the snapshot switch at once rather than blending.
            snapshot.TransitionTo(0.0f);
        }

        public void PlaySound(AudioClip clip, float volume = 1.0f)
        {
            // Missing clips are ignored, so callers can pass clip fields that were never assigned
            // without checking them first.
            if (clip == null) return;
            _2dAudio.PlayOneShot(clip, volume);
        }

        public void PlaySoundAtPosition(AudioClip clip, Vector3 position, float volume = 1.0f)
        {
            if (clip == null) return;
            // The single 3D source is moved for every call, and that move is what places the
            // one-shot in space.
            _3dAudio.transform.position = position;
            _3dAudio.PlayOneShot(clip, volume);
        }

        public bool PlayComboAudio(InteractiveType primary)
        {
            // Passing None as the secondary type goes straight to the combo's None entry.
            return PlayComboAudio(primary, InteractiveType.None);
        }

        public bool PlayComboAudio(InteractiveType primary, InteractiveType secondary)
        {
            // Only the first combo whose Type equals primary is used; if none matches, nothing
            // plays and false is returned.
            var combo = _combos.Slinq().FirstOrDefault(c => c.Type == primary);
            if (combo != null)
            {
                // An exact secondary match wins: primary A with secondary B plays B's clip, and if
                // A has no B entry, A's None entry plays instead.
                var typeCombo = combo.Combos.Slinq().FirstOrDefault(c => c.Type == secondary);
                if (typeCombo != null)
                {
                    // Unity's Object bool conversion is false for a clip that was never assigned;
                    // in that case the method returns false without trying the None fallback.
                    if (typeCombo.Value)
                    {
                        PlaySound(typeCombo.Value);
                        return true;
                    }
                }
                else
                {
                    var emptyCombo = combo.Combos.Slinq().FirstOrDefault(c => c.Type == InteractiveType.None);
                    if (emptyCombo != null)
                    {
                        if (emptyCombo.Value)
                        {
                            PlaySound(emptyCombo.Value);
                            return true;
                        }
                    }
                }
            }

            // True is returned only when a clip was actually passed to PlaySound.
            return false;
        }

        #endregion

        #region SubTypes

        [System.Serializable]
        public class AudioCombo
        {
            [SerializeField]
            InteractiveType _type;
            [SerializeField]
            private string _typeId;
            [SerializeField]
            private AudioClip _emptyClip;
            [SerializeField]
            private AudioClip _splitClip;
            [SerializeField]
            private List<AudioTypeCombo> _combos = new List<AudioTypeCombo> { new AudioTypeCombo { Type = InteractiveType.None, TypeId = InteractiveType.None.ToString() } };

            #region Properties

            public InteractiveType Type
            {
                get { return _type; }
                set { _type = value; }
            }

            public string TypeId
            {
                get { return _typeId; }
                set { _typeId = value; }
            }

            public AudioClip EmptyClip
            {
                get { return _emptyClip; }
                set { _emptyClip = value; }
            }

            public AudioClip SplitClip
            {
                get { return _splitClip; }
                set { _splitClip = value; }
            }

            public List<AudioTypeCombo> Combos
            {
                get { return _combos; }
                set { _combos = value; }
            }

            #endregion
        }

        [System.Serializable]
        public class AudioTypeCombo
        {
            [SerializeField]
            InteractiveType _type;
            [SerializeField]
            private string _typeId;
            [SerializeField]
            private AudioClip _value;

            #region Properties

            public InteractiveType Type
            {
                get { return _type; }
                set { _type = value; }
            }

            public string TypeId
            {
                get { return _typeId; }
                set { _typeId = value; }
            }

            public AudioClip Value
            {
                get { return _value; }
                set { _value = value; }
            }

            #endregion
        }

        #endregion
    }
}
