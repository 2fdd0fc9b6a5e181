using I2.Loc;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace SBJB2TE.Host
{
    /// <summary>
    /// Builds the objects of a scene in code, as Unity would load them from the scene: placed, named, with blank art.
    /// </summary>
    internal static class UI
    {
        /// <summary>A scene's root, built inactive: its scripts wake when it is activated, after the fields are set.</summary>
        public static GameObject Root(string name)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            return go;
        }

        public static GameObject Node(string name, Transform parent, float x = 0f, float y = 0f, bool active = true)
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            ((RectTransform)go.transform).anchoredPosition = new Vector2(x, y);
            go.SetActive(active);
            return go;
        }

        public static T Add<T>(GameObject go) where T : Component => go.AddComponent<T>();

        public static Text Label(Transform parent, string name, string text = "", string term = null, float x = 0f, float y = 0f)
        {
            GameObject go = Node(name, parent, x, y);
            Text label = go.AddComponent<Text>();
            label.text = text;
            if (term != null) go.AddComponent<Localize>().Term = term;
            return label;
        }

        public static Image Picture(Transform parent, string name, string art = null, float x = 0f, float y = 0f, bool active = true)
        {
            GameObject go = Node(name, parent, x, y, active);
            Image image = go.AddComponent<Image>();
            if (art != null) image.sprite = Art(art);
            return image;
        }

        public static Button Button(Transform parent, string name, string label, string term, UnityAction onClick, float x = 0f, float y = 0f)
        {
            GameObject go = Node(name, parent, x, y);
            go.AddComponent<Image>();
            Button button = go.AddComponent<Button>();
            if (label != null || term != null) Label(go.transform, "Text", label ?? string.Empty, term);
            if (onClick != null) button.onClick.AddListener(onClick);
            return button;
        }

        /// <summary>Missing art: a blank placeholder named after its path.</summary>
        public static Sprite Art(string path) => Resources.Load<Sprite>(path);
        public static AudioClip Sound(string path) => Resources.Load<AudioClip>(path);
    }
}
