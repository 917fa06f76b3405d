// Stand-in for the 3D renderer toolkit (namespace HPS), which can't be had here: only the members the
// viewer's code calls, written from those callers. It draws nothing; World refuses every licence key.
// This file: windows, views, key paths with coordinate conversion, and selection.
using System;
using System.Collections.Generic;
using System.Linq;

namespace HPS
{
    public static class Coordinate { public enum Space { World, Window, WindowPixel, InnerWindow } }

    public static class Selection
    {
        public enum Algorithm { Visual, Analytic }
        public enum Level { Segment, Entity }
    }

    /// <summary>A window of the given pixel size, showing one attached view.</summary>
    public class WindowKey
    {
        private View view;
        internal int width;
        internal int height;

        public WindowKey(int in_width, int in_height)
        {
            SetSize(in_width, in_height);
        }

        public void SetSize(int in_width, int in_height)
        {
            width = Math.Max(1, in_width);
            height = Math.Max(1, in_height);
        }

        public void AttachView(View in_view)
        {
            view = in_view;
        }

        public View GetAttachedView()
        {
            return view;
        }

        public SelectionOptionsControl GetSelectionOptionsControl()
        {
            return new SelectionOptionsControl();
        }

        public SelectionControl GetSelectionControl()
        {
            return new SelectionControl(this);
        }
    }

    /// <summary>A view: its segment (which holds the camera), portfolio and operator stack.</summary>
    public class View
    {
        private readonly SegmentKey segment;
        private readonly PortfolioKey portfolio = new PortfolioKey();
        public readonly OperatorControl Operators;

        public View(string in_name)
        {
            segment = new SegmentKey(in_name, null);
            segment.SetCamera(new CameraKit());
            Operators = new OperatorControl(this);
        }

        public SegmentKey GetSegmentKey()
        {
            return segment;
        }

        public PortfolioKey GetPortfolioKey()
        {
            return portfolio;
        }

        /// <summary>Would redraw the view; the stand-in draws nothing.</summary>
        public void Update() { }
    }

    /// <summary>
    /// A view's operators in the order they get input: higher priority first, and within a priority
    /// the last pushed first.
    /// </summary>
    public class OperatorControl
    {
        private readonly View view;
        private readonly List<KeyValuePair<Operator, Operator.Priority>> stack = new List<KeyValuePair<Operator, Operator.Priority>>();

        internal OperatorControl(View in_view)
        {
            view = in_view;
        }

        public void Push(Operator in_operator, Operator.Priority in_priority)
        {
            int i = stack.FindIndex(e => e.Value <= in_priority);
            stack.Insert(i < 0 ? stack.Count : i, new KeyValuePair<Operator, Operator.Priority>(in_operator, in_priority));
            in_operator.Attach(view);
        }

        internal Operator[] ToArray()
        {
            return stack.Select(e => e.Key).ToArray();
        }
    }

    /// <summary>
    /// The path from a window to its view. Coordinates are converted through world space with an
    /// orthographic mapping of the view's camera: window x and y run -1 to 1 across the camera's
    /// field about the target, window z is the distance along the view direction from the target;
    /// inner-window space is window space here; pixels run from the top left corner.
    /// </summary>
    public class KeyPath
    {
        private readonly WindowKey window;

        public KeyPath(WindowKey in_window)
        {
            window = in_window;
        }

        public KeyPath(KeyPath in_path) : this(in_path.window) { }

        public bool ConvertCoordinate(Coordinate.Space in_space, Point in_point, Coordinate.Space out_space, out Point out_point)
        {
            out_point = FromWorld(out_space, ToWorld(in_space, in_point));
            return true;
        }

        private Point ToWorld(Coordinate.Space space, Point p)
        {
            if (space == Coordinate.Space.World)
                return new Point(p);
            if (space == Coordinate.Space.WindowPixel)
                p = new Point(2 * p.x / window.width - 1, 1 - 2 * p.y / window.height, p.z);
            Point target; Vector right, up, dir; float hw, hh;
            Basis(out target, out right, out up, out dir, out hw, out hh);
            return target + right * (p.x * hw) + up * (p.y * hh) + dir * p.z;
        }

        private Point FromWorld(Coordinate.Space space, Point p)
        {
            if (space == Coordinate.Space.World)
                return p;
            Point target; Vector right, up, dir; float hw, hh;
            Basis(out target, out right, out up, out dir, out hw, out hh);
            Vector d = p - target;
            Point w = new Point(d.Dot(right) / hw, d.Dot(up) / hh, d.Dot(dir));
            if (space == Coordinate.Space.WindowPixel)
                return new Point((w.x + 1) * window.width / 2, (1 - w.y) * window.height / 2, w.z);
            return w;
        }

        private void Basis(out Point target, out Vector right, out Vector up, out Vector dir, out float hw, out float hh)
        {
            CameraKit camera;
            window.GetAttachedView().GetSegmentKey().ShowCamera(out camera);
            Point position;
            Vector cameraUp;
            camera.ShowPosition(out position);
            camera.ShowTarget(out target);
            camera.ShowUpVector(out cameraUp);
            camera.ShowField(out hw, out hh);
            hw /= 2;
            hh /= 2;
            dir = (target - position).Normalize(false);
            right = dir.Cross(cameraUp).Normalize(false);
            up = right.Cross(dir);
        }
    }

    /// <summary>
    /// Options of a selection. The algorithm and sorting are used: a visual selection keeps only the
    /// nearest item; the others are taken and not used by the stand-in.
    /// </summary>
    public class SelectionOptionsKit
    {
        internal Selection.Algorithm algorithm = Selection.Algorithm.Visual;
        internal bool sorting = true;

        public SelectionOptionsKit SetAlgorithm(Selection.Algorithm in_algorithm) { algorithm = in_algorithm; return this; }
        public SelectionOptionsKit SetSorting(bool in_sorting) { sorting = in_sorting; return this; }
        public SelectionOptionsKit SetLevel(Selection.Level in_level) { return this; }
        public SelectionOptionsKit SetProximity(float in_proximity) { return this; }
        public SelectionOptionsKit SetInternalLimit(int in_limit) { return this; }
        public SelectionOptionsKit SetRelatedLimit(int in_limit) { return this; }
    }

    /// <summary>A window's own selection options: taken and not used, as the stand-in's selections use the kit they are given.</summary>
    public class SelectionOptionsControl
    {
        internal SelectionOptionsControl() { }

        public SelectionOptionsControl SetAlgorithm(Selection.Algorithm in_algorithm) { return this; }
        public SelectionOptionsControl SetLevel(Selection.Level in_level) { return this; }
    }

    /// <summary>
    /// Selects the visible segments that hold geometry, by the window-space rectangle round the
    /// projection of each one's box. The item is the segment; sorted items come nearest first.
    /// </summary>
    public class SelectionControl
    {
        private readonly WindowKey window;

        internal SelectionControl(WindowKey in_window)
        {
            window = in_window;
        }

        /// <summary>Segments whose projected box holds the window point.</summary>
        public ulong SelectByPoint(Point in_location, SelectionOptionsKit in_options, out SelectionResults out_results)
        {
            return Select(r => r.left <= in_location.x && in_location.x <= r.right && r.bottom <= in_location.y && in_location.y <= r.top,
                in_options, in_location, out out_results);
        }

        /// <summary>Segments whose projected box meets the window rectangle.</summary>
        public ulong SelectByArea(Rectangle in_area, SelectionOptionsKit in_options, out SelectionResults out_results)
        {
            return Select(r => r.Intersects(in_area), in_options, null, out out_results);
        }

        /// <summary>
        /// Segments whose projected box meets the window polyline; each edge is taken as the rectangle
        /// round it, which is exact for axis-aligned edges such as a rectangle's outline.
        /// </summary>
        public ulong SelectByLine(Point[] in_points, SelectionOptionsKit in_options, out SelectionResults out_results)
        {
            return Select(r => Enumerable.Range(0, in_points.Length - 1).Any(i => new Rectangle(2, new[] { in_points[i], in_points[i + 1] }).Intersects(r)),
                in_options, null, out out_results);
        }

        private ulong Select(Func<Rectangle, bool> hit, SelectionOptionsKit options, Point pointer, out SelectionResults out_results)
        {
            KeyPath path = new KeyPath(window);
            List<SelectionItem> items = new List<SelectionItem>();
            Stack<SegmentKey> todo = new Stack<SegmentKey>(new[] { window.GetAttachedView().GetSegmentKey() });
            while (todo.Count > 0)
            {
                SegmentKey segment = todo.Pop();
                foreach (SegmentKey s in segment.VisibleSubsegments().Reverse())
                    todo.Push(s);
                List<Point> corners = segment.OwnWorldCorners();
                if (corners.Count == 0)
                    continue;
                Point[] projected = corners.Select(c => { Point w; path.ConvertCoordinate(Coordinate.Space.World, c, Coordinate.Space.Window, out w); return w; }).ToArray();
                if (!hit(new Rectangle(8, projected)))
                    continue;
                // The hit position is the pointer at the depth of the box centre, or that centre.
                Point centre = new Point(projected.Average(p => p.x), projected.Average(p => p.y), projected.Average(p => p.z));
                Point position;
                path.ConvertCoordinate(Coordinate.Space.Window, pointer == null ? centre : new Point(pointer.x, pointer.y, centre.z), Coordinate.Space.World, out position);
                items.Add(new SelectionItem(segment, position, centre.z));
            }
            if (options.sorting || options.algorithm == Selection.Algorithm.Visual)
                items = items.OrderBy(i => i.depth).ToList();
            if (options.algorithm == Selection.Algorithm.Visual && items.Count > 1)
                items.RemoveRange(1, items.Count - 1);
            out_results = new SelectionResults { items = items };
            return (ulong)items.Count;
        }
    }

    public class SelectionResults
    {
        internal List<SelectionItem> items = new List<SelectionItem>();

        public ulong GetCount()
        {
            return (ulong)items.Count;
        }

        public SelectionResultsIterator GetIterator()
        {
            return new SelectionResultsIterator(items);
        }

        /// <summary>Removes the items whose segment is also selected in the other results.</summary>
        public void Difference(SelectionResults in_other)
        {
            items.RemoveAll(i => in_other.items.Any(o => o.segment == i.segment));
        }
    }

    public class SelectionResultsIterator
    {
        private readonly List<SelectionItem> items;
        private int index;

        internal SelectionResultsIterator(List<SelectionItem> in_items)
        {
            items = in_items;
        }

        public bool IsValid() { return index < items.Count; }
        public void Next() { index++; }
        public SelectionItem GetItem() { return items[index]; }
    }

    public class SelectionItem
    {
        internal readonly SegmentKey segment;
        private readonly Point position;
        internal readonly float depth;

        internal SelectionItem(SegmentKey in_segment, Point in_position, float in_depth)
        {
            segment = in_segment;
            position = in_position;
            depth = in_depth;
        }

        /// <summary>The segment selected.</summary>
        public SegmentKey GetSegmentKey()
        {
            return segment;
        }

        /// <summary>The world point where the item was hit.</summary>
        public bool ShowSelectionPosition(out WorldPoint out_position)
        {
            out_position = new WorldPoint(position.x, position.y, position.z);
            return true;
        }
    }
}
