// Stand-in for UnityEngine.Rect and UnityEngine.RectInt: 2D rectangles (x, y is the minimum corner).
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Rect : IEquatable<Rect>
	{
		private float m_XMin;
		private float m_YMin;
		private float m_Width;
		private float m_Height;

		public Rect(float x, float y, float width, float height)
		{
			m_XMin = x;
			m_YMin = y;
			m_Width = width;
			m_Height = height;
		}

		public Rect(Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y)
		{
		}

		public Rect(Rect source) : this(source.x, source.y, source.width, source.height)
		{
		}

		public static Rect zero => new Rect(0f, 0f, 0f, 0f);

		public float x { get => m_XMin; set => m_XMin = value; }
		public float y { get => m_YMin; set => m_YMin = value; }
		public float width { get => m_Width; set => m_Width = value; }
		public float height { get => m_Height; set => m_Height = value; }

		public Vector2 position
		{
			get => new Vector2(m_XMin, m_YMin);
			set
			{
				m_XMin = value.x;
				m_YMin = value.y;
			}
		}

		public Vector2 size
		{
			get => new Vector2(m_Width, m_Height);
			set
			{
				m_Width = value.x;
				m_Height = value.y;
			}
		}

		public Vector2 center
		{
			get => new Vector2(m_XMin + m_Width / 2f, m_YMin + m_Height / 2f);
			set
			{
				m_XMin = value.x - m_Width / 2f;
				m_YMin = value.y - m_Height / 2f;
			}
		}

		public Vector2 min
		{
			get => new Vector2(xMin, yMin);
			set
			{
				xMin = value.x;
				yMin = value.y;
			}
		}

		public Vector2 max
		{
			get => new Vector2(xMax, yMax);
			set
			{
				xMax = value.x;
				yMax = value.y;
			}
		}

		public float xMin
		{
			// The getter gives the smaller of x and x + width, so a negative width is reordered (x
			// 10, width -4 gives xMin 6, xMax 10); Unity's getter returns m_XMin itself (xMin 10,
			// xMax 6), and yMin and yMax differ the same way.
			get => Math.Min(m_XMin, m_XMin + m_Width);
			set
			{
				float oldMax = xMax;
				m_XMin = value;
				m_Width = oldMax - m_XMin;
			}
		}

		public float yMin
		{
			get => Math.Min(m_YMin, m_YMin + m_Height);
			set
			{
				float oldMax = yMax;
				m_YMin = value;
				m_Height = oldMax - m_YMin;
			}
		}

		public float xMax
		{
			get => Math.Max(m_XMin, m_XMin + m_Width);
			set => m_Width = value - m_XMin;
		}

		public float yMax
		{
			get => Math.Max(m_YMin, m_YMin + m_Height);
			set => m_Height = value - m_YMin;
		}

		public void Set(float x, float y, float width, float height)
		{
			m_XMin = x;
			m_YMin = y;
			m_Width = width;
			m_Height = height;
		}

		public bool Contains(Vector2 point)
		{
			// Because the bounds are reordered, a rect with negative width or height still
			// contains points here, while Unity's Contains(Vector2) returns false for it unless
			// its allowInverse overload is used.
			return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
		}

		public bool Contains(Vector3 point)
		{
			return Contains(new Vector2(point.x, point.y));
		}

		public bool Overlaps(Rect other)
		{
			return other.xMax > xMin && other.xMin < xMax && other.yMax > yMin && other.yMin < yMax;
		}

		public static bool operator ==(Rect lhs, Rect rhs) => lhs.Equals(rhs);
		public static bool operator !=(Rect lhs, Rect rhs) => !lhs.Equals(rhs);

		public override bool Equals(object other) => other is Rect r && Equals(r);
		public bool Equals(Rect other) => x == other.x && y == other.y && width == other.width && height == other.height;
		public override int GetHashCode() => x.GetHashCode() ^ (width.GetHashCode() << 2) ^ (y.GetHashCode() >> 2) ^ (height.GetHashCode() >> 1);
		public override string ToString() => "(x:" + x.ToString("F2") + ", y:" + y.ToString("F2") + ", width:" + width.ToString("F2") + ", height:" + height.ToString("F2") + ")";
	}

	[Serializable]
	public struct RectInt : IEquatable<RectInt>
	{
		public int x;
		public int y;
		public int width;
		public int height;

		public RectInt(int xMin, int yMin, int width, int height)
		{
			x = xMin;
			y = yMin;
			this.width = width;
			this.height = height;
		}

		public RectInt(Vector2Int position, Vector2Int size) : this(position.x, position.y, size.x, size.y)
		{
		}

		public int xMin => Math.Min(x, x + width);
		public int yMin => Math.Min(y, y + height);
		public int xMax => Math.Max(x, x + width);
		public int yMax => Math.Max(y, y + height);
		public Vector2Int position => new Vector2Int(x, y);
		public Vector2Int size => new Vector2Int(width, height);
		public Vector2 center => new Vector2(x + width / 2f, y + height / 2f);

		public bool Contains(Vector2Int position)
		{
			return position.x >= xMin && position.y >= yMin && position.x < xMax && position.y < yMax;
		}

		public bool Overlaps(RectInt other)
		{
			return other.xMin < xMax && other.xMax > xMin && other.yMin < yMax && other.yMax > yMin;
		}

		public override bool Equals(object other) => other is RectInt r && Equals(r);
		public bool Equals(RectInt other) => x == other.x && y == other.y && width == other.width && height == other.height;
		public override int GetHashCode() => x ^ (width << 2) ^ (y >> 2) ^ (height >> 1);
		public override string ToString() => "(x:" + x + ", y:" + y + ", width:" + width + ", height:" + height + ")";
	}
}
