// Stand-in for Unity's UnityEngine.Audio.AudioMixerGroup (a named mixer output a source can be routed to).
namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
        public AudioMixerGroup()
        {
        }
    }
}
