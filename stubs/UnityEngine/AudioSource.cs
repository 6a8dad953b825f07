// Stand-in for Unity's UnityEngine.AudioSource (keeps what is set and follows playback time; no sound is made).
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        private float pitchValue = 1f;
        private bool playing;
        private bool paused;
        private float startClock;
        private float startPosition;
        private float pausedPosition;
        private float oneShotEndClock = float.NegativeInfinity;
        private float pausedOneShotRemaining;

        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool mute;
        public float panStereo;
        public AudioMixerGroup outputAudioMixerGroup;

        public AudioSource()
        {
        }

        private static float Clock
        {
            get { return Time.unscaledTime; }
        }

        private float ClipLength
        {
            get { return clip != null ? clip.length : 0f; }
        }

        private float Position
        {
            get
            {
                if (!playing)
                {
                    return 0f;
                }
                if (paused)
                {
                    return pausedPosition;
                }
                return startPosition + (Clock - startClock) * Mathf.Abs(pitchValue);
            }
        }

        public float pitch
        {
            get { return pitchValue; }
            set
            {
                float position = Position;
                float oneShotRemaining = oneShotEndClock - Clock;
                startPosition = position;
                startClock = Clock;
                if (oneShotRemaining > 0f && value != 0f)
                {
                    oneShotEndClock = Clock + oneShotRemaining * Mathf.Abs(pitchValue) / Mathf.Abs(value);
                }
                pitchValue = value;
            }
        }

        public float time
        {
            get
            {
                float position = Position;
                float length = ClipLength;
                if (length <= 0f)
                {
                    return 0f;
                }
                if (loop)
                {
                    return position % length;
                }
                return position < length ? position : 0f;
            }
        }

        public bool isPlaying
        {
            get
            {
                if (paused)
                {
                    return false;
                }
                if (playing && clip != null && (loop || Position < ClipLength))
                {
                    return true;
                }
                return Clock < oneShotEndClock;
            }
        }

        public void Play()
        {
            if (clip == null)
            {
                return;
            }
            playing = true;
            paused = false;
            startPosition = 0f;
            startClock = Clock;
        }

        public void PlayOneShot(AudioClip clip)
        {
            if (clip == null || pitchValue == 0f)
            {
                return;
            }
            float end = Clock + clip.length / Mathf.Abs(pitchValue);
            if (paused)
            {
                pausedOneShotRemaining = Mathf.Max(pausedOneShotRemaining, end - Clock);
            }
            else
            {
                oneShotEndClock = Mathf.Max(oneShotEndClock, end);
            }
        }

        public void Stop()
        {
            playing = false;
            paused = false;
            startPosition = 0f;
            oneShotEndClock = float.NegativeInfinity;
            pausedOneShotRemaining = 0f;
        }

        public void Pause()
        {
            if (paused)
            {
                return;
            }
            pausedPosition = Position;
            pausedOneShotRemaining = Mathf.Max(0f, oneShotEndClock - Clock);
            paused = true;
        }

        public void UnPause()
        {
            if (!paused)
            {
                return;
            }
            paused = false;
            startPosition = pausedPosition;
            startClock = Clock;
            oneShotEndClock = pausedOneShotRemaining > 0f ? Clock + pausedOneShotRemaining : float.NegativeInfinity;
            pausedOneShotRemaining = 0f;
        }
    }
}
