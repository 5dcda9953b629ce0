// Stand-in for UnityEngine's renderers, lights and effects: plain data, nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private bool isEnabled = true;
        private Material ownMaterial;

        public bool enabled
        {
            get { return isEnabled; }
            set { isEnabled = value; }
        }

        public bool isVisible
        {
            get { return isEnabled && gameObject.activeInHierarchy; }
        }

        public Material sharedMaterial { get; set; }

        // Reading material gives this renderer its own copy, as Unity does.
        public Material material
        {
            get
            {
                if (ownMaterial == null)
                {
                    ownMaterial = sharedMaterial != null ? new Material(sharedMaterial) : new Material((Shader)null);
                    sharedMaterial = ownMaterial;
                }
                return ownMaterial;
            }
            set
            {
                ownMaterial = value;
                sharedMaterial = value;
            }
        }

        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
    }

    public class LineRenderer : Renderer
    {
        private readonly List<Vector3> points = new List<Vector3>();

        public bool loop { get; set; }
        public bool useWorldSpace { get; set; } = true;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;

        public int positionCount
        {
            get { return points.Count; }
            set
            {
                while (points.Count < value)
                    points.Add(Vector3.zero);
                if (points.Count > value)
                    points.RemoveRange(value, points.Count - value);
            }
        }

        public void SetPosition(int index, Vector3 position)
        {
            points[index] = position;
        }

        public Vector3 GetPosition(int index)
        {
            return points[index];
        }

        public void SetPositions(Vector3[] positions)
        {
            for (int i = 0; i < positions.Length && i < points.Count; i++)
                points[i] = positions[i];
        }

        public int GetPositions(Vector3[] positions)
        {
            int n = 0;
            for (; n < positions.Length && n < points.Count; n++)
                positions[n] = points[n];
            return n;
        }
    }

    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
        public bool emitting { get; set; } = true;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;

        public void Clear()
        {
        }
    }

    public class Light : Behaviour
    {
        public float intensity = 1f;
        public Color color = Color.white;
        public float range = 10f;
        public LightType type = LightType.Point;
    }

    public enum LightType
    {
        Spot,
        Directional,
        Point,
        Area
    }

    // Plays in game time: alive while playing and, unless it loops, until duration + start lifetime.
    public class ParticleSystem : Behaviour
    {
        private bool playing;
        private double startTime;
        private MainModule mainModule;

        public ParticleSystem()
        {
            mainModule = new MainModule(this);
        }

        public struct MainModule
        {
            private readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public float duration { get { return system.duration; } set { system.duration = value; } }
            public bool loop { get { return system.loop; } set { system.loop = value; } }
            public bool playOnAwake { get { return system.playOnAwake; } set { system.playOnAwake = value; } }
            public float startLifetime { get { return system.startLifetime; } set { system.startLifetime = value; } }
            public float simulationSpeed { get { return system.simulationSpeed; } set { system.simulationSpeed = value; } }
            public Color startColor { get { return system.startColor; } set { system.startColor = value; } }
        }

        internal float duration = 5f;
        internal bool loop;
        internal bool playOnAwake = true;
        internal float startLifetime = 5f;
        internal float simulationSpeed = 1f;
        internal Color startColor = Color.white;

        public MainModule main
        {
            get { return mainModule; }
        }

        private void OnEnable()
        {
            if (playOnAwake && !playing)
                Play(false);
        }

        private bool AliveSelf()
        {
            if (!playing)
                return false;
            if (loop)
                return true;
            return Time.time - startTime < (duration + startLifetime) / (simulationSpeed <= 0f ? 1f : simulationSpeed);
        }

        public bool isPlaying
        {
            get { return playing && (loop || Time.time - startTime < duration); }
        }

        public bool isStopped
        {
            get { return !AliveSelf(); }
        }

        public bool isPaused
        {
            get { return false; }
        }

        public float time
        {
            get { return playing ? (float)(Time.time - startTime) : 0f; }
        }

        public void Play()
        {
            Play(true);
        }

        public void Play(bool withChildren)
        {
            playing = true;
            startTime = Time.time;
            if (withChildren)
            {
                foreach (ParticleSystem child in GetComponentsInChildren<ParticleSystem>(true))
                {
                    if (child != this)
                        child.Play(false);
                }
            }
        }

        public void Stop()
        {
            Stop(true);
        }

        public void Stop(bool withChildren)
        {
            playing = false;
            if (withChildren)
            {
                foreach (ParticleSystem child in GetComponentsInChildren<ParticleSystem>(true))
                {
                    if (child != this)
                        child.Stop(false);
                }
            }
        }

        public void Clear()
        {
        }

        public void Clear(bool withChildren)
        {
        }

        public void Emit(int count)
        {
        }

        public bool IsAlive()
        {
            return IsAlive(true);
        }

        public bool IsAlive(bool withChildren)
        {
            if (AliveSelf())
                return true;
            if (withChildren)
            {
                foreach (ParticleSystem child in GetComponentsInChildren<ParticleSystem>(true))
                {
                    if (child != this && child.AliveSelf())
                        return true;
                }
            }
            return false;
        }
    }

    // Animation clips are not played: Play only records the request.
    public class Animation : Behaviour
    {
        public AnimationClip clip;
        public bool playAutomatically = true;
        private bool playing;

        public bool isPlaying
        {
            get { return playing; }
        }

        public string LastPlayed { get; private set; }

        public int PlayCount { get; private set; }

        public bool Play()
        {
            return Play(clip == null ? "" : clip.name);
        }

        public bool Play(string animation)
        {
            playing = true;
            LastPlayed = animation;
            PlayCount++;
            return true;
        }

        public void Stop()
        {
            playing = false;
        }
    }

    public class AnimationClip : Object
    {
        public float length { get; set; }
    }

    public enum TextAnchor
    {
        UpperLeft,
        UpperCenter,
        UpperRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        LowerLeft,
        LowerCenter,
        LowerRight
    }

    public enum FontStyle
    {
        Normal,
        Bold,
        Italic,
        BoldAndItalic
    }
}
