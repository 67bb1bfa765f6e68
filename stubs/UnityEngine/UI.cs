// Stand-in for the Unity engine: the smaller namespaces (UI, TextMesh Pro, UnityEvents, event system, scene manager, audio mixer group).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void Invoke(T0 arg0) { foreach (var c in calls.ToArray()) c(arg0); }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Color color = Color.white;
        public Sprite sprite;
    }

    public class Slider : Behaviour
    {
        public float minValue, maxValue = 1f;
        [SerializeField] float m_Value;
        /// <summary>
        /// Setting value only clamps here; Unity's Slider also invokes onValueChanged.
        /// </summary>
        public float value { get => m_Value; set => m_Value = Mathf.Clamp(value, minValue, maxValue); }
    }
}

namespace TMPro
{
    public class TMP_Text : Behaviour
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class TextMeshProUGUI : TMP_Text { }
    public class TextMeshPro : TMP_Text { }

    public class TMP_Dropdown : Behaviour
    {
        [SerializeField] int m_Value;
        public UnityEvent<int> onValueChanged = new UnityEvent<int>();

        // Setting a different value calls onValueChanged with it.
        public int value
        {
            get => m_Value;
            set { if (value == m_Value) return; m_Value = value; onValueChanged.Invoke(value); }
        }

        /// <summary>
        /// Does nothing here, while TextMesh Pro updates the shown caption.
        /// </summary>
        public void RefreshShownValue() { }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        // The first live one is current, so a duplicate that a scene load destroys leaves the old one current
        static readonly System.Collections.Generic.List<EventSystem> live = new();
        public static EventSystem current => live.Count > 0 ? live[0] : null;
        public GameObject currentSelectedGameObject { get; private set; }
        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;

        void Awake() => live.Add(this);
        void OnDestroy() => live.Remove(this);
        internal static void Forget() => live.Clear();
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }
    }

    public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }
}

namespace UnityEngine.SceneManagement
{
    public readonly struct Scene
    {
        public string name { get; }
        public int buildIndex { get; }
        internal Scene(string name, int buildIndex) { this.name = name; this.buildIndex = buildIndex; }
    }

    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) => EngineHost.RequestLoad(sceneBuildIndex);
        public static void LoadScene(string sceneName) => EngineHost.RequestLoad(sceneName);
        public static Scene GetActiveScene() => EngineHost.activeScene;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }
}
