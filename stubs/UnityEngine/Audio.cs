// Stand-in for Unity's audio: a source is playing for its clip's length of real time; nothing is heard.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float time, pitch = 1;
        bool mPlaying;

        public bool isPlaying { get { return mPlaying && clip != null; } }

        public void Play() { mPlaying = true; time = 0; }
        public void Stop() { mPlaying = false; time = 0; }

        void Update()
        {
            if (!isPlaying || AudioListener.pause) return;
            time += Time.unscaledDeltaTime;
            if (time >= clip.length) Stop();
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume = 1;
        public static bool pause;
    }
}
