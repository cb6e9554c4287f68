// Stand-in for Unity's AudioSource and Animation: they keep their state; nothing is heard or
// drawn.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        bool playing;

        public AudioClip clip;
        public float volume = 1;
        public bool loop;

        public bool isPlaying
        {
            get { return playing; }
        }

        public void Play()
        {
            playing = clip != null;
        }

        public void Stop()
        {
            playing = false;
        }
    }

    // Placeholder clips are empty: a play starts and ends at once.
    public class Animation : Behaviour
    {
        public bool Play()
        {
            return true;
        }

        public bool Play(string animation)
        {
            return true;
        }
    }
}
