// A plain stand-in for the Unity engine: materials keep colours and shader values, nothing is drawn;
// UnityEngine.UI.Text keeps the text that the host prints.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Material : Object
    {
        public Color color = Color.white;
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public Material() { }
        public Material(Material source)
        {
            color = source.color;
            values = new Dictionary<string, object>(source.values);
        }

        public void SetFloat(string name, float value) => values[name] = value;
        public void SetVector(string name, Vector4 value) => values[name] = value;
        public Color GetColor(string name) => values.TryGetValue(name, out var value) ? (Color)value : new Color(0, 0, 0, 0);
    }

    /// <summary>materials gives this renderer its own copies of the shared materials.</summary>
    public class MeshRenderer : Component
    {
        public Material[] sharedMaterials = new Material[0];
        Material[] instances;
        public Material[] materials => instances ??= sharedMaterials.Select(m => new Material(m)).ToArray();
        public Material material => materials[0];
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
        public Color color = Color.white;
    }
}
