// Stand-in for the Unity engine's built-in components: Camera (orthographic viewport maths),
// SpriteRenderer, Rigidbody2D and the 2D colliders as plain state (no physics solver: nothing moves
// a body and nothing detects contacts), Animator with clips and their events, Animation,
// ParticleSystem, AudioSource and AudioClip (no sound output), Canvas.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public float nearClipPlane = 0.3f;
        public Rect rect = new Rect(0, 0, 1, 1);

        public float aspect => Screen.width * rect.width / (Screen.height * rect.height);

        /// <summary>
        /// Works as an orthographic camera only; Unity also projects points for perspective
        /// cameras, which this stub has no setting for.
        /// </summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3(local.x / (2 * orthographicSize * aspect) + 0.5f, local.y / (2 * orthographicSize) + 0.5f, local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            var local = new Vector3((position.x - 0.5f) * 2 * orthographicSize * aspect, (position.y - 0.5f) * 2 * orthographicSize, position.z);
            return transform.position + transform.rotation * local;
        }
    }

    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
        public Vector2 size = Vector2.one;

        /// <summary>
        /// The box takes its size from the size field and lossyScale and ignores rotation and the
        /// sprite itself, whereas Unity's bounds enclose the sprite as drawn, rotated.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position, Vector3.Scale(size, transform.lossyScale));
    }

    public enum RigidbodyType2D
    {
        Dynamic,
        Kinematic,
        Static
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity;
        public float gravityScale = 1f;
        public RigidbodyType2D bodyType;

        /// <summary>
        /// Changes the velocity as one fixed step of the force would on a body of mass 1; only
        /// dynamic bodies move.
        /// </summary>
        public void AddForce(Vector2 force)
        {
            if (bodyType == RigidbodyType2D.Dynamic)
            {
                // Velocity changes at once here; Unity keeps the force until the next physics step
                // and divides it by the body's mass.
                velocity += force * Time.fixedDeltaTime;
            }
        }

        public void AddTorque(float torque)
        {
            if (bodyType == RigidbodyType2D.Dynamic)
            {
                angularVelocity += torque * Time.fixedDeltaTime * Mathf.Rad2Deg;
            }
        }
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset;
        public bool isTrigger;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
    }

    public class PolygonCollider2D : Collider2D
    {
    }

    public struct ContactPoint2D
    {
        public Vector2 point;
    }

    /// <summary>
    /// A contact as the receiving object sees it: collider is the other object's collider.
    /// </summary>
    public class Collision2D
    {
        public Collider2D collider;
        public ContactPoint2D[] contacts = new ContactPoint2D[0];

        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
    }

    public class AnimationEvent
    {
        public string functionName;
        public float time;
    }

    public class AnimationClip : Object
    {
        AnimationEvent[] clipEvents = new AnimationEvent[0];

        public float length = 1f;

        public AnimationEvent[] events
        {
            get => clipEvents;
            set => clipEvents = value.OrderBy(e => e.time).ToArray();
        }
    }

    public struct AnimatorStateInfo
    {
        public float normalizedTime;
    }

    /// <summary>
    /// Each clip is a state of the same name. Play starts a state over (or at the given normalized
    /// time); time advances with scaled time, and each clip event is sent at its time to the
    /// components on this object. An Animator on an inactive object plays nothing.
    /// </summary>
    public class Animator : Behaviour
    {
        public List<AnimationClip> clips = new List<AnimationClip>();
        [NonSerialized] AnimationClip current;
        [NonSerialized] float seconds;
        [NonSerialized] int nextEvent;
        [NonSerialized] int plays;

        public string currentState => current?.name;

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            AnimationClip clip = clips.Find(c => c.name == stateName);
            if (!gameObject.activeInHierarchy || clip == null)
            {
                return;
            }
            current = clip;
            seconds = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime * clip.length;
            nextEvent = clip.events.Count(e => e.time < seconds);
            plays++;
        }

        internal void Step(float delta)
        {
            if (current == null)
            {
                return;
            }
            seconds += delta;
            int play = plays;
            AnimationEvent[] events = current.events;
            while (play == plays && nextEvent < events.Length && events[nextEvent].time <= seconds)
            {
                SendMessage(events[nextEvent++].functionName);
            }
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
        {
            float length = current == null ? 1f : current.length;
            return new AnimatorStateInfo { normalizedTime = seconds / length };
        }

        /// <summary>
        /// Always false, as this stub has no transitions; Unity reports true while its state
        /// machine blends between states.
        /// </summary>
        public bool IsInTransition(int layer) => false;
    }

    public class Animation : Behaviour
    {
        public bool isPlaying { get; private set; }

        /// <summary>
        /// Nothing is animated and isPlaying stays true from then on, while Unity clears it when
        /// the clip ends.
        /// </summary>
        public bool Play()
        {
            isPlaying = true;
            return true;
        }
    }

    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear,
        StopEmitting
    }

    public class ParticleSystem : Component
    {
        Vector3 shapeScale = Vector3.one;

        public bool isPlaying { get; private set; }

        public struct ShapeModule
        {
            readonly ParticleSystem system;

            internal ShapeModule(ParticleSystem system)
            {
                this.system = system;
            }

            public Vector3 scale { get => system.shapeScale; set => system.shapeScale = value; }
        }

        public ShapeModule shape => new ShapeModule(this);

        /// <summary>
        /// Only the isPlaying flag changes: no particles are emitted or cleared, and Stop's
        /// stopBehavior makes no difference.
        /// </summary>
        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem system in withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this })
            {
                system.isPlaying = true;
            }
        }

        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            foreach (ParticleSystem system in withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this })
            {
                system.isPlaying = false;
            }
        }
    }

    public class AudioClip : Object
    {
        int samples;
        int frequency;

        public float length => frequency == 0 ? 0f : (float)samples / frequency;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
        }
    }

    /// <summary>
    /// Plays its clip for the clip's length in unscaled time, faster or slower with the pitch.
    /// </summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        [NonSerialized] bool playing;
        [NonSerialized] bool paused;
        [NonSerialized] public float time;

        public bool isPlaying => playing && !paused;

        public void Play()
        {
            playing = clip != null;
            paused = false;
            time = 0;
        }

        public void Stop()
        {
            playing = false;
            paused = false;
            time = 0;
        }

        public void Pause() => paused = playing;

        public void UnPause() => paused = false;

        internal void Step(float seconds)
        {
            if (!isPlaying)
            {
                return;
            }
            time += seconds * pitch;
            if (time >= clip.length)
            {
                playing = loop && clip.length > 0;
                time = playing ? time % clip.length : 0;
            }
        }
    }
}
