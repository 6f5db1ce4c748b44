// Stand-in for the Unity engine: camera, audio, renderer and UI components. The renderer and the
// UI hold their values and draw nothing; audio prints a line for each clip played.
using System;
using System.Linq;

namespace UnityEngine {
    public class Camera : Component {
        public float fieldOfView = 60f;
        public float aspect = 16f / 9f;

        /// <summary>The active camera tagged "MainCamera".</summary>
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.gameObject.tag == "MainCamera");
    }

    public sealed class AudioClip : Object {
        /// <summary>A clip of the given length in seconds (stand-in only).</summary>
        public AudioClip(string name, float length) {
            this.name = name;
            this.length = length;
        }

        public float length { get; }
    }

    public class AudioSource : Component {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool playOnAwake = true;
        public float spatialBlend;
        private double _end = -1;

        /// <summary>True for the clip's length of game time after Play.</summary>
        public bool isPlaying => Engine.time < _end;

        public void Play() {
            if (clip == null) {
                return;
            }
            _end = Engine.time + clip.length;
            Console.WriteLine($"[audio] {name} plays '{clip.name}'");
        }

        public void Stop() => _end = -1;
    }

    public class SpriteRenderer : Component {
        public Color color = Color.white;
    }

    public class Animator : Component {
        private string _trigger;

        public void SetTrigger(string name) => _trigger = name;
    }

    /// <summary>The editor's drawing aids; never called in play.</summary>
    public static class Gizmos {
        public static Color color { get; set; }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}

namespace UnityEngine.UI {
    public class Text : Component {
        public string text;
    }

    public class Image : Component {
        public Transform rectTransform => transform;
    }
}
