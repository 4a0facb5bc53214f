// Stand-in for Unity's cameras, renderers, materials, sound, animators, particle systems, UI
// graphics and nav agents. Nothing is drawn or heard; each keeps the state that the scripts read.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    /// <summary>
    /// Components that only store what scripts set and read back, with camera projection worked out
    /// from the screen size and field of view.
    /// </summary>
    public class Camera : Behaviour {
        public float fieldOfView = 60f;

        public static Camera main {
            // Any enabled camera counts, while Unity's main camera is the first enabled one tagged
            // MainCamera.
            get { return Host.Components<Camera>().FirstOrDefault(c => c.enabled); }
        }

        /// <summary>The camera that is rendering now, during OnWillRenderObject.</summary>
        public static Camera current { get; internal set; }

        float Focal {
            get { return Screen.height * 0.5f / (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }
        }

        public Vector3 WorldToScreenPoint(Vector3 position) {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3(Screen.width * 0.5f + local.x / local.z * Focal, Screen.height * 0.5f + local.y / local.z * Focal, local.z);
        }

        public Ray ScreenPointToRay(Vector3 position) {
            Vector3 local = new Vector3(position.x - Screen.width * 0.5f, position.y - Screen.height * 0.5f, Focal);
            return new Ray(transform.position, transform.rotation * local);
        }
    }

    public class Material : Object {
        public Color color = Color.white;

        public Material(string name) {
            this.name = name;
        }
    }

    public class Renderer : Component {
        public Material sharedMaterial;
    }

    public class MeshRenderer : Renderer {
    }

    public class AudioClip : Object {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public class AudioSource : Behaviour {
        public AudioClip clip;
        public bool loop;
        public float pitch = 1f;
        private float playedAt = float.NegativeInfinity;

        public bool isPlaying {
            get { return clip != null && (Time.time < playedAt + clip.length / Math.Abs(pitch) || loop && playedAt > float.NegativeInfinity); }
        }

        public void Play() {
            playedAt = Time.time;
        }

        /// <summary>
        /// Plays nothing and leaves isPlaying unchanged, while Unity plays the clip once.
        /// </summary>
        public void PlayOneShot(AudioClip clip) {
        }
    }

    public class Animator : Behaviour {
        private readonly Dictionary<string, bool> parameters = new Dictionary<string, bool>();

        public void SetBool(string name, bool value) {
            parameters[name] = value;
        }

        public bool GetBool(string name) {
            return parameters.TryGetValue(name, out bool value) && value;
        }

        public void SetTrigger(string name) {
            // The trigger stays set until something sets it false, while Unity clears a trigger
            // when a transition uses it.
            parameters[name] = true;
        }
    }

    public struct ParticleCollisionEvent {
        public Vector3 intersection, normal;
    }

    public class ParticleSystem : Component {
        private readonly Dictionary<GameObject, List<ParticleCollisionEvent>> collisions = new Dictionary<GameObject, List<ParticleCollisionEvent>>();

        public bool isPlaying { get; private set; }
        public bool enableEmission { get; set; } = true;
        public int particleCount { get; private set; }

        public void Play() {
            isPlaying = true;
        }

        public void Stop() {
            isPlaying = false;
        }

        public void Emit(int count) {
            particleCount += count;
        }

        /// <summary>The host records a collision of this system's particles with another object.</summary>
        public void RecordCollision(GameObject other, ParticleCollisionEvent collision) {
            if (!collisions.ContainsKey(other)) collisions[other] = new List<ParticleCollisionEvent>();
            collisions[other].Add(collision);
        }

        public int GetCollisionEvents(GameObject go, List<ParticleCollisionEvent> collisionEvents) {
            collisionEvents.Clear();
            if (collisions.TryGetValue(go, out List<ParticleCollisionEvent> list)) collisionEvents.AddRange(list);
            return collisionEvents.Count;
        }
    }
}

namespace UnityEngine.UI {
    public class Image : Behaviour {
        public float fillAmount = 1f;
    }

    public class Text : Behaviour {
        public string text = "";
        public Color color = Color.white;
    }
}

namespace UnityEngine.AI {
    /// <summary>No nav mesh: the agent walks straight to its destination over open ground.</summary>
    public class NavMeshAgent : Behaviour {
        public float speed = 3.5f, acceleration = 8f;
        public bool updatePosition = true, updateRotation = true;
        private Vector3? destination;

        public Vector3 velocity { get; set; }

        public Vector3 pathEndPosition {
            get { return destination ?? transform.position; }
        }

        public float remainingDistance {
            get { return Flat(pathEndPosition - transform.position).magnitude; }
        }

        public bool SetDestination(Vector3 target) {
            destination = target;
            return true;
        }

        static Vector3 Flat(Vector3 v) {
            return new Vector3(v.x, 0, v.z);
        }

        internal void Step(float dt) {
            if (!enabled || destination == null) return;
            Vector3 to = Flat(destination.Value - transform.position);
            float distance = to.magnitude;
            Vector3 wanted = to.normalized * Math.Min(speed, Mathf.Sqrt(2 * acceleration * distance));
            velocity = Vector3.MoveTowards(velocity, wanted, acceleration * dt);
            Vector3 step = velocity * dt;
            if (step.magnitude >= distance) {
                step = to;
                velocity = Vector3.zero;
            }
            // The agent never turns here, whatever updateRotation says, while Unity turns it to
            // face its movement when updateRotation is true.
            if (updatePosition) transform.position += step;
        }
    }
}

namespace UnityStandardAssets.Water {
    using UnityEngine;

    /// <summary>What both water renderers keep: the last tile and camera. Nothing is drawn.</summary>
    public abstract class WaterTileRenderer : MonoBehaviour {
        public Transform tile;
        public Camera renderingCamera;

        public void WaterTileBeingRendered(Transform tr, Camera currentCam) {
            tile = tr;
            renderingCamera = currentCam;
        }
    }

    /// <summary>Stand-in for the water reflection renderer.</summary>
    public class PlanarReflection : WaterTileRenderer {
    }

    /// <summary>Stand-in for the water base renderer.</summary>
    public class WaterBase : WaterTileRenderer {
    }
}
