// Stand-in for Unity's UnityEngine.AudioClip (a named sound of a given length; no samples are played).
namespace UnityEngine
{
    public class AudioClip : Object
    {
        private int sampleCount;
        private int sampleRate;

        public AudioClip()
        {
        }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip.sampleCount = lengthSamples;
            clip.sampleRate = frequency;
            return clip;
        }

        public float length
        {
            get { return sampleRate > 0 ? (float)sampleCount / sampleRate : 0f; }
        }
    }
}
