// Stand-in for the Unity engine (built-in components): renderers, TextMesh, audio, Animator, Camera.
namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private string m_SortingLayerName = "Default";
        [SerializeField] private int m_SortingOrder;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public string sortingLayerName { get => m_SortingLayerName; set => m_SortingLayerName = value; }
        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }
    }

    public class SpriteRenderer : Renderer { }
    public class MeshRenderer : Renderer { }

    public class TextMesh : Component
    {
        [SerializeField] private string m_Text = "";
        public string text { get => m_Text; set => m_Text = value; }
    }

    public sealed class AudioClip : Object
    {
        public AudioClip(string name, float length) { this.name = name; this.length = length; }
        public float length { get; }
    }

    public class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip m_Clip;
        [SerializeField] private bool m_Mute;
        [SerializeField] private float m_Pitch = 1f;
        public AudioClip clip { get => m_Clip; set => m_Clip = value; }
        public bool mute { get => m_Mute; set => m_Mute = value; }
        public float pitch { get => m_Pitch; set => m_Pitch = value; }
        public bool isPlaying { get; private set; }
        public AudioClip lastOneShot { get; private set; }   // the clip of the last PlayOneShot, for the host and tests

        /// <summary>
        /// No sound is made, and isPlaying stays true until Stop. In Unity, isPlaying turns false
        /// when the clip ends.
        /// </summary>
        public void Play() => isPlaying = m_Clip != null && isActiveAndEnabled;
        public void Stop() => isPlaying = false;
        public void PlayOneShot(AudioClip clip) { if (clip != null && isActiveAndEnabled) lastOneShot = clip; }
    }

    public class Animator : Behaviour
    {
        public string stateName { get; private set; }   // the last state played
        public void Play(string stateName) => this.stateName = stateName;
    }

    // Screen units are world units here.
    public class Camera : Behaviour
    {
        internal static Camera cached;
        public static Camera main
        {
            get
            {
                foreach (var c in Object.FindObjectsOfType<Camera>()) if (c.enabled && c.tag == "MainCamera") return c;
                // With no enabled camera tagged MainCamera, this builds one, while Unity returns
                // null.
                if (cached == null) cached = UnityStandIn.Engine.CreatePrefab("Main Camera").AddComponent<Camera>();
                return cached;
            }
        }
        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    }
}
