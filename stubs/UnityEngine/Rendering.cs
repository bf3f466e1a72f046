// Stand-in for Unity's renderers, Material, Shader, Texture and Sprite: nothing is drawn; what the scripts set is kept.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material m_Material;

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }

        // As in Unity, reading material gives this renderer its own copy of a material it shares.
        public Material material
        {
            get
            {
                if (m_Material == null)
                {
                    m_Material = new Material();
                }
                else if (m_Material.owner != this)
                {
                    m_Material = new Material(m_Material);
                }
                m_Material.owner = this;
                return m_Material;
            }
            set { m_Material = value; }
        }

        // World bounds around the object's position; placeholder art has no size of its own.
        public Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.zero); }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] positions = new Vector3[2];

        public int positionCount
        {
            get { return positions.Length; }
            set { System.Array.Resize(ref positions, value < 0 ? 0 : value); }
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= positions.Length)
            {
                Debug.LogError("LineRenderer.SetPosition index out of bounds!");
                return;
            }
            positions[index] = position;
        }

        public Vector3 GetPosition(int index)
        {
            return positions[index];
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class ParticleSystemRenderer : Renderer
    {
    }

    public class Material : Object
    {
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        internal Renderer owner;

        public Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            mainTexture = source.mainTexture;
            floats = new Dictionary<string, float>(source.floats);
        }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Shader shader { get; set; }
        public Texture mainTexture { get; set; }

        public void SetFloat(string name, float value)
        {
            floats[name] = value;
        }

        public float GetFloat(string name)
        {
            float value;
            floats.TryGetValue(name, out value);
            return value;
        }
    }

    public class Shader : Object
    {
        /// <summary>
        /// In this stub any name gives a shader, and each call gives a new one; Unity returns null
        /// when no shader of that name exists.
        /// </summary>
        public static Shader Find(string name)
        {
            Shader shader = new Shader();
            shader.name = name;
            return shader;
        }
    }

    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
    }

    public class Sprite : Object
    {
    }
}
