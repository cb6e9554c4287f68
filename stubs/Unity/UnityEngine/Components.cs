// Stand-in for Unity's built-in components that the scripts drive: AudioSource, Animation,
// Camera, Collider, BoxCollider, Renderer, MeshRenderer. They keep their state; nothing is heard
// or drawn, and placeholder clips have no length.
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

        public void PlayOneShot(AudioClip clip, float volumeScale = 1)
        {
        }
    }

    public class Animation : Behaviour
    {
        // Placeholder clips are empty, so a play ends at once.
        public bool isPlaying
        {
            get { return false; }
        }

        public bool Play()
        {
            return true;
        }

        public bool Play(string animation)
        {
            return true;
        }

        public void Stop()
        {
        }
    }

    public class Camera : Behaviour
    {
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider
    {
    }

    public class Renderer : Component
    {
        Material mat;

        public bool enabled = true;

        public Material material
        {
            get
            {
                if (mat == null)
                {
                    mat = new Material();
                }
                return mat;
            }
            set { mat = value; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }
}
