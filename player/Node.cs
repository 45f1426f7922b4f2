using System;
using System.Collections.Generic;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// Builds the scene's objects as the scene file would hold them: nodes found by path (missing
    /// parents made on the way), texts, images with blank placeholder sprites, buttons wired to
    /// the public methods they call.
    /// </summary>
    public static class Node
    {
        static readonly Dictionary<string, Sprite> s_sprites = new Dictionary<string, Sprite>();

        static Node()
        {
            Engine.Resetting += () => s_sprites.Clear();
        }

        /// <summary>The UI object at path under parent (a RectTransform), made if missing, with the components.</summary>
        public static GameObject Ui(Transform parent, string path, params Type[] components)
        {
            return Make(parent, path, true, components);
        }

        /// <summary>The 3D object at path under parent (a Transform), made if missing, with the components.</summary>
        public static GameObject Obj(Transform parent, string path, params Type[] components)
        {
            return Make(parent, path, false, components);
        }

        static GameObject Make(Transform parent, string path, bool ui, Type[] components)
        {
            Transform cur = parent;
            foreach (string part in path.Split('/'))
            {
                if (part.Length == 0) continue;
                GameObject root = cur == null ? Engine.FindAny("/" + part) : null;
                Transform next = root != null ? root.transform : cur == null ? null : cur.Find(part);
                if (next == null)
                {
                    GameObject go = ui ? new GameObject(part, typeof(RectTransform)) : new GameObject(part);
                    if (cur != null) go.transform.SetParent(cur, false);
                    next = go.transform;
                }
                cur = next;
            }
            foreach (Type t in components)
            {
                if (cur.gameObject.GetComponent(t) == null) cur.gameObject.AddComponent(t);
            }
            return cur.gameObject;
        }

        public static T Get<T>(Transform parent, string path) where T : Component
        {
            GameObject go = Ui(parent, path, typeof(T));
            return go.GetComponent<T>();
        }

        public static RectTransform Rect(Transform parent, string path, float width, float height)
        {
            RectTransform rt = (RectTransform)Ui(parent, path).transform;
            rt.sizeDelta = new Vector2(width, height);
            return rt;
        }

        public static TextMeshProUGUI Text(Transform parent, string path, string text = "")
        {
            TextMeshProUGUI t = Get<TextMeshProUGUI>(parent, path);
            t.text = text;
            return t;
        }

        public static Image Image(Transform parent, string path, string sprite = null)
        {
            Image img = Get<Image>(parent, path);
            if (sprite != null) img.sprite = Sprite(sprite);
            return img;
        }

        public static Button Button(Transform parent, string path, UnityAction onClick)
        {
            Button b = Get<Button>(parent, path);
            if (onClick != null) b.onClick.AddListener(onClick);
            return b;
        }

        public static GameObject Inactive(GameObject go)
        {
            go.SetActive(false);
            return go;
        }

        /// <summary>A blank placeholder sprite with a name, one per name.</summary>
        public static Sprite Sprite(string name)
        {
            Sprite s;
            if (!s_sprites.TryGetValue(name, out s))
            {
                Texture2D tex = new Texture2D(64, 64);
                tex.name = name;
                s = UnityEngine.Sprite.Create(tex, new Rect(0f, 0f, 64f, 64f), new Vector2(0.5f, 0.5f));
                s_sprites.Add(name, s);
            }
            return s;
        }

        public static Sprite[] Sprites(params string[] names)
        {
            return Array.ConvertAll(names, Sprite);
        }
    }
}
