// Stand-in for the Unity engine (not Unity's code): the components and assets the scripts use. Nothing is
// drawn or heard: renderers and sources keep what they were told, for the host to show.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public Color backgroundColor;
        public float orthographicSize = 5;

        /// <summary>
        /// The first enabled camera in the scene.
        /// </summary>
        public static Camera main => Engine.Active<Camera>().Find(camera => camera.enabled);
    }

    /// <summary>
    /// A named placeholder: there is no art.
    /// </summary>
    public class Sprite : Object
    {
        public Sprite(string name)
        {
            this.name = name;
        }
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
        public int sortingOrder;
    }

    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; }
    }

    /// <summary>
    /// Has no clip: it only records whether it plays.
    /// </summary>
    public class AudioSource : Behaviour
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

    public class Animator : Behaviour
    {
        /// <summary>
        /// Host-facing: the state last played.
        /// </summary>
        public string state { get; private set; }

        public void Play(string stateName)
        {
            state = stateName;
        }
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;

        public Vector2 position
        {
            get => transform.position;
            set => transform.position = value;
        }
    }
}

namespace UnityEngine.UI
{
    public class RawImage : Behaviour
    {
    }
}

namespace UnityEngine.Video
{
    /// <summary>
    /// Starts playing at its first Update; when its length has passed it stops and raises loopPointReached.
    /// </summary>
    public class VideoPlayer : Behaviour
    {
        private bool ended;
        private double playedTime;

        /// <summary>
        /// Host-facing: seconds.
        /// </summary>
        public double length;

        public bool isPlaying { get; private set; }

        public event Action<VideoPlayer> loopPointReached;

        private void Update()
        {
            if (ended) return;
            if (isPlaying) playedTime += Time.deltaTime;
            isPlaying = true;
            if (playedTime >= length)
            {
                isPlaying = false;
                ended = true;
                loopPointReached?.Invoke(this);
            }
        }
    }
}

namespace TMPro
{
    /// <summary>
    /// Placeholder, only so that `using TMPro;` compiles.
    /// </summary>
    public class TextMeshProUGUI
    {
    }
}
