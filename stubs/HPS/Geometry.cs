// Stand-in for the 3D renderer toolkit (namespace HPS), which can't be had here: only the members the
// viewer's code calls, written from those callers. It draws nothing; World refuses every licence key.
// This file: points, vectors, matrices and the window rectangle.
using System;

namespace HPS
{
    public class Point
    {
        public float x;
        public float y;
        public float z;

        public Point() { }

        public Point(float in_x, float in_y, float in_z)
        {
            x = in_x;
            y = in_y;
            z = in_z;
        }

        public Point(Point in_point) : this(in_point.x, in_point.y, in_point.z) { }

        public static Vector operator -(Point a, Point b)
        {
            return new Vector(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static Point operator +(Point a, Vector b)
        {
            return new Point(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Point operator -(Point a, Vector b)
        {
            return new Point(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public override bool Equals(object obj)
        {
            Point p = obj as Point;
            return p != null && p.x == x && p.y == y && p.z == z;
        }

        public override int GetHashCode()
        {
            return x.GetHashCode() ^ (y.GetHashCode() * 31) ^ (z.GetHashCode() * 17);
        }
    }

    /// <summary>A point in world space.</summary>
    public class WorldPoint : Point
    {
        public WorldPoint() { }
        public WorldPoint(float in_x, float in_y, float in_z) : base(in_x, in_y, in_z) { }
    }

    /// <summary>A point in window space: -1 to 1 across the window, y up.</summary>
    public class WindowPoint : Point
    {
        public WindowPoint(float in_x, float in_y, float in_z) : base(in_x, in_y, in_z) { }
        public WindowPoint(Point in_point) : base(in_point) { }
    }

    /// <summary>A point in window pixels: from the top left corner, y down.</summary>
    public class PixelPoint : Point
    {
        public PixelPoint(float in_x, float in_y) : base(in_x, in_y, 0) { }
    }

    public class Vector
    {
        public float x;
        public float y;
        public float z;

        public Vector() { }

        public Vector(float in_x, float in_y, float in_z)
        {
            x = in_x;
            y = in_y;
            z = in_z;
        }

        public static Vector operator *(Vector a, float s)
        {
            return new Vector(a.x * s, a.y * s, a.z * s);
        }

        /// <summary>Scales this vector to length 1 (a zero vector stays zero) and returns it.</summary>
        public Vector Normalize(bool in_unused)
        {
            float length = (float)Math.Sqrt(Dot(this));
            if (length > 0)
            {
                x /= length;
                y /= length;
                z /= length;
            }
            return this;
        }

        public Vector Cross(Vector v)
        {
            return new Vector(y * v.z - z * v.y, z * v.x - x * v.z, x * v.y - y * v.x);
        }

        internal float Dot(Vector v)
        {
            return x * v.x + y * v.y + z * v.z;
        }
    }

    /// <summary>A 4x4 matrix acting on column vectors; m[row, column].</summary>
    public class MatrixKit
    {
        private float[,] m = new float[4, 4];

        public MatrixKit()
        {
            for (int i = 0; i < 4; i++)
                m[i, i] = 1;
        }

        public MatrixKit(MatrixKit in_kit)
        {
            m = (float[,])in_kit.m.Clone();
        }

        public static MatrixKit GetDefault()
        {
            return new MatrixKit();
        }

        /// <summary>
        /// Follows this matrix with a turn of the given degrees about the axis through the origin
        /// (right-handed) and returns it.
        /// </summary>
        public MatrixKit RotateOffAxis(Vector in_axis, float in_degrees)
        {
            Vector a = new Vector(in_axis.x, in_axis.y, in_axis.z).Normalize(false);
            double r = in_degrees * Math.PI / 180.0;
            float c = (float)Math.Cos(r), s = (float)Math.Sin(r), t = 1 - c;
            MatrixKit rot = new MatrixKit();
            rot.m[0, 0] = t * a.x * a.x + c; rot.m[0, 1] = t * a.x * a.y - s * a.z; rot.m[0, 2] = t * a.x * a.z + s * a.y;
            rot.m[1, 0] = t * a.x * a.y + s * a.z; rot.m[1, 1] = t * a.y * a.y + c; rot.m[1, 2] = t * a.y * a.z - s * a.x;
            rot.m[2, 0] = t * a.x * a.z - s * a.y; rot.m[2, 1] = t * a.y * a.z + s * a.x; rot.m[2, 2] = t * a.z * a.z + c;
            return Follow(rot);
        }

        /// <summary>Follows this matrix with a move by the given offset and returns it.</summary>
        public MatrixKit Translate(float in_x, float in_y, float in_z)
        {
            MatrixKit move = new MatrixKit();
            move.m[0, 3] = in_x;
            move.m[1, 3] = in_y;
            move.m[2, 3] = in_z;
            return Follow(move);
        }

        public Point Transform(Point p)
        {
            return new Point(Row(0, p.x, p.y, p.z, 1), Row(1, p.x, p.y, p.z, 1), Row(2, p.x, p.y, p.z, 1));
        }

        public Vector Transform(Vector v)
        {
            return new Vector(Row(0, v.x, v.y, v.z, 0), Row(1, v.x, v.y, v.z, 0), Row(2, v.x, v.y, v.z, 0));
        }

        private float Row(int i, float x, float y, float z, float w)
        {
            return m[i, 0] * x + m[i, 1] * y + m[i, 2] * z + m[i, 3] * w;
        }

        /// <summary>This becomes next × this, so next applies after what this already does.</summary>
        internal MatrixKit Follow(MatrixKit next)
        {
            float[,] r = new float[4, 4];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    for (int k = 0; k < 4; k++)
                        r[i, j] += next.m[i, k] * m[k, j];
            m = r;
            return this;
        }
    }

    /// <summary>An axis-aligned rectangle in window space.</summary>
    public class Rectangle
    {
        public float left;
        public float right;
        public float bottom;
        public float top;

        /// <summary>The smallest rectangle holding the first in_count points.</summary>
        public Rectangle(int in_count, Point[] in_points)
        {
            left = bottom = float.MaxValue;
            right = top = float.MinValue;
            for (int i = 0; i < in_count; i++)
            {
                left = Math.Min(left, in_points[i].x);
                right = Math.Max(right, in_points[i].x);
                bottom = Math.Min(bottom, in_points[i].y);
                top = Math.Max(top, in_points[i].y);
            }
        }

        internal bool Intersects(Rectangle r)
        {
            return left <= r.right && r.left <= right && bottom <= r.top && r.bottom <= top;
        }
    }
}
