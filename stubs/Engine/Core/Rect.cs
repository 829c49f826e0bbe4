// Stand-in for UnityEngine's Rect and RectInt: axis-aligned rectangles.
namespace UnityEngine
{
    /// <summary>
    /// Far fewer members than Unity's Rect: no max, center, Contains or Overlaps.
    /// </summary>
    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
        public Rect(Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y) { }

        public Vector2 size { get { return new Vector2(width, height); } }
        public Vector2 min { get { return new Vector2(x, y); } }
    }

    public struct RectInt
    {
        public int x;
        public int y;
        public int width;
        public int height;

        public RectInt(int x, int y, int width, int height) { this.x = x; this.y = y; this.width = width; this.height = height; }
        public RectInt(Vector2Int position, Vector2Int size) : this(position.x, position.y, size.x, size.y) { }

        public Vector2Int min { get { return new Vector2Int(x, y); } }
        public Vector2Int max { get { return new Vector2Int(x + width, y + height); } }
        public Vector2Int size { get { return new Vector2Int(width, height); } }
    }
}
