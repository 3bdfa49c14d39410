// Stand-in for Unity's engine (UnityEngine): components and assets that only hold state (no
// rendering, physics or audio output), and the orthographic Camera.
using System;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
        public Material material { get; set; }
        public ShadowCastingMode shadowCastingMode { get; set; }
        public bool receiveShadows { get; set; } = true;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    /// <summary>Points are world positions, as with Unity's useWorldSpace.</summary>
    public class LineRenderer : Renderer
    {
        Vector3[] points = new Vector3[2];

        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public float startWidth { get; set; } = 1;
        public float endWidth { get; set; } = 1;
        public int numCapVertices { get; set; }

        public int positionCount
        {
            get => points.Length;
            set => Array.Resize(ref points, value);
        }

        public void SetPosition(int index, Vector3 position) => points[index] = position;
        public Vector3 GetPosition(int index) => points[index];

        public Bounds bounds => new Bounds(new Vector3(
            (points.Min(p => p.x) + points.Max(p => p.x)) / 2,
            (points.Min(p => p.y) + points.Max(p => p.y)) / 2,
            (points.Min(p => p.z) + points.Max(p => p.z)) / 2));

        internal override void OnCloned() => points = (Vector3[])points.Clone();
    }

    public class Collider2D : Component
    {
        public bool usedByComposite { get; set; }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
    }

    public class PolygonCollider2D : Collider2D { }

    public class CompositeCollider2D : Collider2D
    {
        public enum GeometryType { Polygons }
        public GeometryType geometryType { get; set; }
    }

    public enum RigidbodyType2D { Kinematic, Static }

    public class Rigidbody2D : Component
    {
        public RigidbodyType2D bodyType { get; set; }
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
    }

    public class Material : Object { }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    public class Texture2D : Object
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public int width { get; }
        public int height { get; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
            => new Sprite { texture = texture, rect = rect, name = texture.name };
    }

    public class AudioClip : Object
    {
        internal AudioClip() { }

        /// <summary>For the host, which makes the clips a scene file would hold.</summary>
        public AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }

        public float length { get; internal set; }
    }

    /// <summary>Orthographic: orthographicSize world units from the screen's centre to its top edge,
    /// the screen's centre on the camera's position.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        /// <summary>
        /// Fixed at 1440×900 and writable here; Unity's are read-only and follow the screen or
        /// target texture.
        /// </summary>
        public int pixelWidth = 1440, pixelHeight = 900;

        /// <summary>
        /// Any Camera found counts here, whatever its tag; Unity's main is the first enabled camera
        /// tagged MainCamera.
        /// </summary>
        public static Camera main => FindObjectOfType<Camera>();

        /// <summary>
        /// Only the camera's position is used. Rotation is ignored and z is simply added to the
        /// camera's z, which matches Unity only for a camera looking along +z.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 screen)
        {
            float unitsPerPixel = 2 * orthographicSize / pixelHeight;
            Vector3 centre = transform.position;
            return new Vector3(centre.x + (screen.x - pixelWidth / 2f) * unitsPerPixel,
                centre.y + (screen.y - pixelHeight / 2f) * unitsPerPixel, centre.z + screen.z);
        }
    }
}
