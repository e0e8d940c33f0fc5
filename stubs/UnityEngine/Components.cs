// Stand-in for Unity's built-in components: Transform and RectTransform (positions add up the parents'
// translations), 2D physics (a Dynamic Rigidbody2D falls at 9.81 m/s² and moves by its velocity),
// CircleCollider2D, renderers, particle systems, an orthographic Camera, and the audio device.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class Transform : Component
    {
        [NonSerialized] internal Transform parentValue;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get { return parentValue; }
        }

        public Vector3 position
        {
            get { return parentValue == null ? localPosition : parentValue.position + localPosition; }
            set { localPosition = parentValue == null ? value : value - parentValue.position; }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 world = position;
            bool wasActive = gameObject.activeInHierarchy;
            parentValue?.children.Remove(this);
            parentValue = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays)
            {
                position = world;
            }
            if (wasActive && !gameObject.activeInHierarchy)
            {
                gameObject.Deactivate();
            }
            else if (!wasActive)
            {
                gameObject.ActivateIfActive();
            }
        }

        public int GetSiblingIndex()
        {
            return parentValue == null ? 0 : parentValue.children.IndexOf(this);
        }

        public void SetSiblingIndex(int index)
        {
            List<Transform> siblings = parentValue.children;
            siblings.Remove(this);
            siblings.Insert(Mathf.Clamp(index, 0, siblings.Count), this);
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta;

        public Vector2 anchoredPosition
        {
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
    }

    public enum RigidbodyType2D
    {
        Dynamic,
        Kinematic,
        Static
    }

    public sealed class Rigidbody2D : Component
    {
        public RigidbodyType2D bodyType;
        public Vector2 velocity;
        public float gravityScale = 1f;

        internal void Simulate(float step)
        {
            // Kinematic bodies also return here, so their velocity never moves them, unlike Unity,
            // where a kinematic Rigidbody2D still moves by its velocity but ignores gravity.
            if (bodyType != RigidbodyType2D.Dynamic)
            {
                return;
            }
            velocity = velocity + new Vector2(0f, -9.81f * gravityScale * step);
            transform.position = transform.position + (Vector3)(velocity * step);
        }
    }

    public class Collider2D : Behaviour
    {
    }

    public sealed class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
    }

    public sealed class Sprite : Object
    {
        public Sprite(string name)
        {
            this.name = name;
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    public sealed class TrailRenderer : Renderer
    {
        public Gradient colorGradient;
        public bool emitting = true;

        public void Clear()
        {
        }
    }

    public sealed class ParticleSystem : Component
    {
        public Color startColor = Color.white;
        public float startSize = 1f, startSpeed = 5f;

        public struct MainModule
        {
            internal ParticleSystem system;

            public Color startColor { get { return system.startColor; } set { system.startColor = value; } }
            public float startSize { get { return system.startSize; } set { system.startSize = value; } }
            public float startSpeed { get { return system.startSpeed; } set { system.startSpeed = value; } }
        }

        public MainModule main
        {
            get { return new MainModule { system = this }; }
        }

        /// <summary>
        /// Play, Stop and Clear do nothing: no particles are ever simulated or drawn, unlike
        /// Unity's ParticleSystem.
        /// </summary>
        public void Play()
        {
        }

        public void Stop()
        {
        }

        public void Clear(bool withChildren = true)
        {
        }
    }

    public sealed class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public float nearClipPlane = 0.3f;
        float aspectValue = -1f;

        public float aspect
        {
            get { return aspectValue > 0f ? aspectValue : (float)Screen.width / Screen.height; }
            set { aspectValue = value; }
        }

        /// <summary>
        /// Takes the first active, enabled Camera in registration order; Unity instead picks an
        /// enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main
        {
            get { return (Camera)EngineLoop.components.Find(c => c is Camera camera && camera.isActiveAndEnabled); }
        }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x / Screen.width * 2f - 1f) * orthographicSize * aspect, c.y + (p.y / Screen.height * 2f - 1f) * orthographicSize, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(((p.x - c.x) / (orthographicSize * aspect) + 1f) / 2f * Screen.width, ((p.y - c.y) / orthographicSize + 1f) / 2f * Screen.height, p.z - c.z);
        }
    }

    public sealed class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    public sealed class AudioListener : Behaviour
    {
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1f;
        float playingUntil;

        public bool isPlaying
        {
            get { return Time.unscaledTime < playingUntil; }
        }

        public void Play()
        {
            // Only writes the clip name to the console and times the clip's length; no audio is
            // output, unlike Unity.
            playingUntil = Time.unscaledTime + clip.length / Math.Abs(pitch);
            Console.WriteLine("sound: " + clip.name);
        }
    }

    public static class Resources
    {
        /// <summary>
        /// Only AudioClip is loaded, from .wav files in a Resources folder beside the program;
        /// other types give an empty array, unlike Unity, which loads any asset type from the
        /// project's Resources folders.
        /// </summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            List<T> found = new List<T>();
            string folder = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            if (typeof(T) == typeof(AudioClip) && Directory.Exists(folder))
            {
                foreach (string file in Directory.GetFiles(folder, "*.wav"))
                {
                    byte[] wav = File.ReadAllBytes(file);
                    float bytesPerSecond = BitConverter.ToInt32(wav, 28);
                    AudioClip clip = new AudioClip { name = Path.GetFileNameWithoutExtension(file), length = (wav.Length - 44) / bytesPerSecond };
                    found.Add((T)(Object)clip);
                }
            }
            return found.ToArray();
        }
    }
}
