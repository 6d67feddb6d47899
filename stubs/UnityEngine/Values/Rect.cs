// Stand-in for Unity's Rect: a 2D rectangle value (x, y, width, height) with its edges, Contains and Overlaps.
using System;
using System.Globalization;

namespace UnityEngine
{
    public struct Rect : IEquatable<Rect>
    {
        private float mX;
        private float mY;
        private float mWidth;
        private float mHeight;

        public Rect(float x, float y, float width, float height) { mX = x; mY = y; mWidth = width; mHeight = height; }
        public Rect(Vector2 position, Vector2 size) { mX = position.x; mY = position.y; mWidth = size.x; mHeight = size.y; }
        public Rect(Rect source) { mX = source.mX; mY = source.mY; mWidth = source.mWidth; mHeight = source.mHeight; }

        public static Rect zero => new Rect(0f, 0f, 0f, 0f);

        public static Rect MinMaxRect(float xmin, float ymin, float xmax, float ymax) => new Rect(xmin, ymin, xmax - xmin, ymax - ymin);

        public float x { get => mX; set => mX = value; }
        public float y { get => mY; set => mY = value; }
        public float width { get => mWidth; set => mWidth = value; }
        public float height { get => mHeight; set => mHeight = value; }

        public Vector2 position { get => new Vector2(mX, mY); set { mX = value.x; mY = value.y; } }
        public Vector2 size { get => new Vector2(mWidth, mHeight); set { mWidth = value.x; mHeight = value.y; } }
        public Vector2 center
        {
            get => new Vector2(mX + mWidth / 2f, mY + mHeight / 2f);
            set { mX = value.x - mWidth / 2f; mY = value.y - mHeight / 2f; }
        }
        public Vector2 min { get => new Vector2(xMin, yMin); set { xMin = value.x; yMin = value.y; } }
        public Vector2 max { get => new Vector2(xMax, yMax); set { xMax = value.x; yMax = value.y; } }

        public float xMin
        {
            // Orders the two edges, so a negative width reports x + width here, unlike Unity,
            // whose xMin returns the stored x as it is; xMax, yMin and yMax do the same.
            get => Math.Min(mX, mX + mWidth);
            set { float old = xMax; mX = value; mWidth = old - mX; }
        }
        public float xMax
        {
            get => Math.Max(mX, mX + mWidth);
            set => mWidth = value - mX;
        }
        public float yMin
        {
            get => Math.Min(mY, mY + mHeight);
            set { float old = yMax; mY = value; mHeight = old - mY; }
        }
        public float yMax
        {
            get => Math.Max(mY, mY + mHeight);
            set => mHeight = value - mY;
        }

        public void Set(float x, float y, float width, float height) { mX = x; mY = y; mWidth = width; mHeight = height; }

        public bool Contains(Vector2 point) => point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
        public bool Contains(Vector3 point) => Contains(new Vector2(point.x, point.y));
        /// <summary>
        /// allowInverse is ignored, but because the edges are ordered, every Contains call acts as
        /// Unity does with allowInverse true.
        /// </summary>
        public bool Contains(Vector3 point, bool allowInverse) => Contains(new Vector2(point.x, point.y));

        public bool Overlaps(Rect other) =>
            other.xMax > xMin && other.xMin < xMax && other.yMax > yMin && other.yMin < yMax;
        /// <summary>
        /// allowInverse is ignored; the ordered edges already make Overlaps behave as Unity's does
        /// with allowInverse true.
        /// </summary>
        public bool Overlaps(Rect other, bool allowInverse) => Overlaps(other);

        public static Vector2 NormalizedToPoint(Rect rectangle, Vector2 normalizedRectCoordinates) => new Vector2(
            Mathf.Lerp(rectangle.x, rectangle.xMax, normalizedRectCoordinates.x),
            Mathf.Lerp(rectangle.y, rectangle.yMax, normalizedRectCoordinates.y));

        public static Vector2 PointToNormalized(Rect rectangle, Vector2 point) => new Vector2(
            Mathf.InverseLerp(rectangle.x, rectangle.xMax, point.x),
            Mathf.InverseLerp(rectangle.y, rectangle.yMax, point.y));

        public static bool operator ==(Rect a, Rect b) => a.mX == b.mX && a.mY == b.mY && a.mWidth == b.mWidth && a.mHeight == b.mHeight;
        public static bool operator !=(Rect a, Rect b) => !(a == b);

        public bool Equals(Rect other) => mX.Equals(other.mX) && mY.Equals(other.mY) && mWidth.Equals(other.mWidth) && mHeight.Equals(other.mHeight);
        public override bool Equals(object other) => other is Rect r && Equals(r);
        public override int GetHashCode() => HashCode.Combine(mX, mY, mWidth, mHeight);

        public override string ToString() => ToString("F2");
        public string ToString(string format) =>
            "(x:" + mX.ToString(format, CultureInfo.InvariantCulture) + ", y:" + mY.ToString(format, CultureInfo.InvariantCulture) +
            ", width:" + mWidth.ToString(format, CultureInfo.InvariantCulture) + ", height:" + mHeight.ToString(format, CultureInfo.InvariantCulture) + ")";
    }
}
