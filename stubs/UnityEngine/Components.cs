// Stand-in for the Unity engine: the built-in components that the game's scripts use. There is
// no renderer or speaker: drawing is a flag, and a sound is a printed line.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// An orthographic camera at the world origin: one screen pixel is one world unit.
    /// </summary>
    public class Camera : Component
    {
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return position;
        }
    }

    /// <summary>
    /// A grid of cells of cellSize, its cell (0, 0) starting at the object's position.
    /// </summary>
    public class Grid : Component
    {
        public Vector3 cellSize { get; set; } = new Vector3(1f, 1f, 0f);

        public Vector3Int WorldToCell(Vector3 worldPosition)
        {
            Vector3 local = worldPosition - transform.position;
            return new Vector3Int((int)Math.Floor(local.x / cellSize.x), (int)Math.Floor(local.y / cellSize.y));
        }
    }

    /// <summary>
    /// Draws a sprite while enabled.
    /// </summary>
    public class SpriteRenderer : Component
    {
        public bool enabled { get; set; } = true;
    }

    /// <summary>
    /// An image asset; a blank placeholder here.
    /// </summary>
    public class Sprite : Object
    {
    }

    /// <summary>
    /// Holds the animation flags that the scripts set.
    /// </summary>
    public class Animator : Component
    {
        private readonly Dictionary<string, bool> m_bools = new Dictionary<string, bool>();

        public void SetBool(string name, bool value)
        {
            m_bools[name] = value;
        }

        public bool GetBool(string name)
        {
            return m_bools.TryGetValue(name, out bool value) && value;
        }
    }

    /// <summary>
    /// A sound asset: a placeholder with a name and a length and no samples.
    /// </summary>
    public class AudioClip : Object
    {
        public AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }

        public float length { get; }
    }

    /// <summary>
    /// Plays clips; each clip it starts is printed as a line, standing in for the speaker.
    /// </summary>
    public class AudioSource : Component
    {
        private float m_endTime = float.NegativeInfinity;

        public AudioClip clip { get; set; }

        /// <summary>
        /// True while the clip started by Play has not run its length in game time.
        /// </summary>
        public bool isPlaying
        {
            get { return Time.time < m_endTime; }
        }

        public void Play()
        {
            if (clip != null)
            {
                m_endTime = Time.time + clip.length;
                Console.WriteLine("[sound] " + clip.name);
            }
        }

        public void PlayOneShot(AudioClip oneShot)
        {
            if (oneShot == null)
            {
                Debug.LogError("PlayOneShot was called with a null AudioClip.");
                return;
            }
            Console.WriteLine("[sound] " + oneShot.name);
        }
    }

    /// <summary>
    /// Emits particles between Play and Stop.
    /// </summary>
    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    /// <summary>
    /// A box of size world units centred on the object.
    /// </summary>
    public class Collider2D : Component
    {
        public Vector2 size { get; set; } = new Vector2(1f, 1f);

        public bool OverlapPoint(Vector2 point)
        {
            Vector2 offset = point - (Vector2)transform.position;
            return Math.Abs(offset.x) <= size.x / 2 && Math.Abs(offset.y) <= size.y / 2;
        }
    }
}
