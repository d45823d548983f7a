// Helpers that put together the objects Unity's editor would load from scenes and prefabs.
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TankMania.Run
{
    /// <summary>
    /// Static helpers, imported by Assets and Units through using static, that create named
    /// GameObjects and attach one UI or rendering component to each. Every helper goes through Go,
    /// which creates the object, parents it without keeping its world position and sets its local
    /// position, so each returned object sits at the given offset from its parent. Part is the only
    /// helper that reads Assets, through the neutral materials, so it needs Assets.Create to have
    /// run first.
    /// </summary>
    static class Build
    {
        /// <summary>
        /// SetParent with worldPositionStays false keeps the local transform, so the x, y and z set
        /// next are offsets from the parent; with no parent they are world coordinates.
        /// </summary>
        public static GameObject Go(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
        {
            var g = new GameObject(name);
            if (parent != null) g.transform.SetParent(parent, false);
            g.transform.localPosition = new Vector3(x, y, z);
            return g;
        }

        public static GameObject Go(string name, GameObject parent, float x = 0, float y = 0, float z = 0) => Go(name, parent.transform, x, y, z);

        /// <summary>
        /// An extension that deactivates the object and returns it, so it can be chained onto a Go
        /// call.
        /// </summary>
        public static GameObject Inactive(this GameObject g) { g.SetActive(false); return g; }

        public static TextMeshProUGUI Text(string name, GameObject parent, string text = "")
        {
            var t = Go(name, parent).AddComponent<TextMeshProUGUI>();
            t.text = text;
            return t;
        }

        public static TextMeshPro Text3D(string name, GameObject parent, float y = 0)
        {
            return Go(name, parent, 0, y).AddComponent<TextMeshPro>();
        }

        public static Image Image(string name, GameObject parent) => Go(name, parent).AddComponent<Image>();

        /// <summary>
        /// Adds an Image beside the Button, and wires onClick only when a handler is passed.
        /// </summary>
        public static Button Button(string name, GameObject parent, UnityAction onClick = null)
        {
            var b = Go(name, parent).AddComponent<Button>();
            b.gameObject.AddComponent<Image>();
            if (onClick != null) b.onClick.AddListener(onClick);
            return b;
        }

        /// <summary>
        /// The value is assigned last, so it is clamped against the final min and max rather than
        /// the defaults.
        /// </summary>
        public static Slider Slider(string name, GameObject parent, float min, float max, float value)
        {
            var s = Go(name, parent).AddComponent<Slider>();
            s.maxValue = max;
            s.minValue = min;
            s.value = value;
            return s;
        }

        public static TMP_Dropdown Dropdown(string name, GameObject parent, params string[] options)
        {
            var d = Go(name, parent).AddComponent<TMP_Dropdown>();
            d.AddOptions(new System.Collections.Generic.List<string>(options));
            return d;
        }

        /// <summary>A piece of a unit: a mesh in the team materials, its collider off until it breaks away.</summary>
        public static GameObject Part(string name, GameObject parent, float x, float y, float z, float radius = 0.5f, int materials = 3)
        {
            GameObject g = Go(name, parent, x, y, z);
            var r = g.AddComponent<MeshRenderer>();
            // A materials value of 3 gives the dark, mid and light neutral set; any other value
            // gives only the mid material, and the range target rings pass 1 for this.
            r.sharedMaterials = materials == 3 ? new[] { Assets.neutralDark, Assets.neutralMid, Assets.neutralLight } : new[] { Assets.neutralMid };
            var c = g.AddComponent<MeshCollider>();
            c.radius = radius;
            c.enabled = false;
            return g;
        }

        public static ParticleSystem Particles(string name, GameObject parent, float y = 0) => Go(name, parent, 0, y).AddComponent<ParticleSystem>();
    }
}
