// Stand-ins for Unity's assets and built-in components: text, textures, sprites, audio (no sound
// device), the animator (a placeholder clip) and box colliders. Written for this project; not
// Unity's code.
using System;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
    }

    /// <summary>
    /// Keeps what would play; there is no sound device. lastOneShot tells the start and the tests
    /// which one-shot sound played last.
    /// </summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;
        public bool mute;
        public AudioClip lastOneShot;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            lastOneShot = clip;
        }
    }

    /// <summary>
    /// The animation clips are art the project lacks: this plays a placeholder clip of clipLength
    /// seconds and, when it ends, sends the message that the prefab names.
    /// </summary>
    public class Animator : Behaviour
    {
        public float clipLength = 1f;
        public string endMessage;
        float _playedTime;

        void Update()
        {
            if (_playedTime >= clipLength)
                return;
            _playedTime += Time.deltaTime;
            if (_playedTime >= clipLength && endMessage != null)
                gameObject.SendMessage(endMessage);
        }
    }

    public class Collider : Component
    {
        public bool isTrigger;
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;

        internal bool Overlaps(BoxCollider other)
        {
            Vector3 a = transform.position;
            Vector3 b = other.transform.position;
            return Math.Abs(a.x - b.x) * 2 < size.x + other.size.x
                && Math.Abs(a.y - b.y) * 2 < size.y + other.size.y
                && Math.Abs(a.z - b.z) * 2 < size.z + other.size.z;
        }
    }
}
