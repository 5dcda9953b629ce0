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
    }

    public class SpriteRenderer : Renderer
    {
    }

    public class LineRenderer : Renderer
    {
        private readonly List<Vector3> points = new List<Vector3>();

        public bool loop { get; set; }
        public bool useWorldSpace { get; set; } = true;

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

        public void SetPositions(Vector3[] positions)
        {
            for (int i = 0; i < positions.Length && i < points.Count; i++)
                points[i] = positions[i];
        }
    }

    public class Light : Behaviour
    {
    }

    // Plays in game time: alive while playing, until duration + start lifetime.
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
            public float startLifetime { get { return system.startLifetime; } set { system.startLifetime = value; } }
        }

        internal float duration = 5f;
        internal float startLifetime = 5f;

        public MainModule main
        {
            get { return mainModule; }
        }

        private void OnEnable()
        {
            if (!playing)
                Play(false);
        }

        private bool AliveSelf()
        {
            if (!playing)
                return false;
            // Ignores looping and remaining particles, unlike Unity, where a looping system (the
            // default) stays alive while playing.
            return Time.time - startTime < duration + startLifetime;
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

        public int PlayCount { get; private set; }

        public bool Play()
        {
            return Play(clip == null ? "" : clip.name);
        }

        /// <summary>
        /// Ignores the name and always returns true; Unity's returns false when no clip of that
        /// name can play.
        /// </summary>
        public bool Play(string animation)
        {
            PlayCount++;
            return true;
        }
    }

    public class AnimationClip : Object
    {
    }

    /// <summary>
    /// Only the first five of Unity's nine anchors, with the same numeric values.
    /// </summary>
    public enum TextAnchor
    {
        UpperLeft,
        UpperCenter,
        UpperRight,
        MiddleLeft,
        MiddleCenter
    }
}
