// Stand-in for UnityEngine.AudioSource (engine API, written for this project): a clip "plays" for its length in game time, nothing is heard.
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        [SerializeField]
        AudioClip clipValue;
        [SerializeField]
        float volumeValue = 1f;
        [SerializeField]
        float pitchValue = 1f;
        [SerializeField]
        bool loopValue;
        [SerializeField]
        bool playOnAwakeValue = true;
        [SerializeField]
        float spatialBlendValue;
        [SerializeField]
        AudioMixerGroup outputValue;
        readonly List<float> oneShots = new List<float>();
        float position;
        bool playing;
        bool paused;

        // A new clip stops the one it replaces; it plays from its start.
        public AudioClip clip
        {
            get { return clipValue; }
            set
            {
                if (value != clipValue)
                {
                    playing = false;
                    paused = false;
                    position = 0f;
                }
                clipValue = value;
            }
        }

        public float volume { get { return volumeValue; } set { volumeValue = Mathf.Clamp01(value); } }

        public float pitch { get { return pitchValue; } set { pitchValue = value; } }

        public bool loop { get { return loopValue; } set { loopValue = value; } }

        public bool playOnAwake { get { return playOnAwakeValue; } set { playOnAwakeValue = value; } }

        public float spatialBlend { get { return spatialBlendValue; } set { spatialBlendValue = Mathf.Clamp01(value); } }

        public AudioMixerGroup outputAudioMixerGroup { get { return outputValue; } set { outputValue = value; } }

        public float time
        {
            get { return position; }
            set { position = Mathf.Max(0f, value); }
        }

        public bool isPlaying { get { return playing || oneShots.Count > 0; } }

        public void Play()
        {
            if (clipValue == null)
            {
                return;
            }
            if (playing || clipValue.length > 0f && position >= clipValue.length)
            {
                position = 0f;
            }
            playing = true;
            paused = false;
        }

        public void PlayOneShot(AudioClip clip)
        {
            if (clip != null && isActiveAndEnabled)
            {
                oneShots.Add(clip.length);
            }
        }

        public void Pause()
        {
            if (playing)
            {
                playing = false;
                paused = true;
            }
        }

        public void UnPause()
        {
            if (paused)
            {
                playing = true;
                paused = false;
            }
        }

        public void Stop()
        {
            playing = false;
            paused = false;
            position = 0f;
            oneShots.Clear();
        }

        void OnEnable()
        {
            if (playOnAwakeValue)
            {
                Play();
            }
        }

        void OnDisable()
        {
            Stop();
        }

        // Playback runs at the pitch's rate in game time; a clip that reaches its end stops there unless it loops.
        void Update()
        {
            // A negative pitch advances playback here by its absolute value, whereas Unity plays
            // the clip backwards.
            float step = Time.deltaTime * Mathf.Abs(pitchValue);
            for (int i = oneShots.Count - 1; i >= 0; i--)
            {
                oneShots[i] -= step;
                if (oneShots[i] <= 0f)
                {
                    oneShots.RemoveAt(i);
                }
            }
            if (!playing)
            {
                return;
            }
            if (clipValue == null)
            {
                Stop();
                return;
            }
            float length = clipValue.length;
            position += step;
            if (position >= length)
            {
                if (loopValue && length > 0f)
                {
                    position %= length;
                }
                else
                {
                    Stop();
                }
            }
        }
    }
}
