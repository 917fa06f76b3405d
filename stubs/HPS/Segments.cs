// Stand-in for the 3D renderer toolkit (namespace HPS), which can't be had here: only the members the
// viewer's code calls, written from those callers. It draws nothing; World refuses every licence key.
// This file: the segment tree, its geometry, attributes, camera and bounding, and portfolios.
using System;
using System.Collections.Generic;
using System.Linq;

namespace HPS
{
    /// <summary>
    /// Keeps a scene tree in memory. SegmentKey nodes own their subsegments, copies of inserted
    /// geometry points and plain attribute fields, and the attribute and portfolio controls write
    /// straight into those fields. Bounding boxes are worked out from the stored points, with
    /// modelling matrices applied upward through the owners. Any segment call guarded by Check
    /// throws once the segment, or one of its owners, has been deleted or flushed away.
    /// </summary>
    public static class Search { public enum Type { Everything } }
    public static class Drawing { public enum Overlay { None, Default } }
    public static class LinePattern { public enum Default { Solid, Dashed } }
    public static class Glyph { public enum Default { Plus } }

    /// <summary>
    /// A named node of the scene tree. It holds geometry, subsegments, a modelling matrix (applied to
    /// all it holds), a camera, visibility, a highlight style and line, drawing and portfolio attributes.
    /// </summary>
    public class SegmentKey
    {
        private readonly string name;
        private readonly SegmentKey owner;
        private readonly List<SegmentKey> subsegments = new List<SegmentKey>();
        internal readonly List<GeometryKey> geometry = new List<GeometryKey>();
        private MatrixKit matrix = new MatrixKit();
        private CameraKit camera;
        private bool visible = true;
        private string highlight;
        private bool deleted;
        internal string linePattern;
        internal Drawing.Overlay overlay;
        internal readonly List<PortfolioKey> portfolios = new List<PortfolioKey>();

        internal SegmentKey(string in_name, SegmentKey in_owner)
        {
            name = in_name;
            owner = in_owner;
        }

        public string Name()
        {
            return name;
        }

        /// <summary>The subsegment with this name, made if there is none yet.</summary>
        public SegmentKey Subsegment(string in_name)
        {
            Check();
            SegmentKey s = subsegments.FirstOrDefault(k => k.name == in_name);
            if (s == null)
            {
                s = new SegmentKey(in_name, this);
                subsegments.Add(s);
            }
            return s;
        }

        /// <summary>Removes the segment from its owner; it and all below it become invalid.</summary>
        public void Delete()
        {
            deleted = true;
            owner?.subsegments.Remove(this);
        }

        /// <summary>Removes the geometry and subsegments the segment holds.</summary>
        public void Flush(Search.Type in_type)
        {
            Check();
            subsegments.ForEach(s => s.deleted = true);
            subsegments.Clear();
            geometry.Clear();
        }

        public LineKey InsertLine(Point[] in_points)
        {
            return Insert(new LineKey(), in_points);
        }

        public PolygonKey InsertPolygon(Point[] in_points)
        {
            return Insert(new PolygonKey(), in_points);
        }

        public MarkerKey InsertMarker(Point in_point)
        {
            return Insert(new MarkerKey(), new[] { in_point });
        }

        private T Insert<T>(T key, Point[] in_points) where T : GeometryKey
        {
            Check();
            key.owner = this;
            key.points = in_points.Select(p => new Point(p)).ToArray();
            geometry.Add(key);
            return key;
        }

        public void SetCamera(CameraKit in_camera)
        {
            camera = new CameraKit(in_camera);
        }

        public bool ShowCamera(out CameraKit out_camera)
        {
            out_camera = new CameraKit(camera ?? new CameraKit());
            return camera != null;
        }

        public void SetModellingMatrix(MatrixKit in_matrix)
        {
            matrix = new MatrixKit(in_matrix);
        }

        /// <summary>
        /// Always returns true, giving the identity when no matrix was set, whereas the toolkit
        /// returns false for a segment that has no modelling matrix.
        /// </summary>
        public bool ShowModellingMatrix(out MatrixKit out_matrix)
        {
            out_matrix = new MatrixKit(matrix);
            return true;
        }

        public void SetVisibility(bool in_visible)
        {
            visible = in_visible;
        }

        public bool ShowVisibility(out bool out_visible)
        {
            out_visible = visible;
            return true;
        }

        /// <summary>Highlights the segment in the named style; null removes the highlight.</summary>
        public void SetHighlight(string in_style)
        {
            highlight = in_style;
        }

        public bool ShowHighlight(out string out_style)
        {
            out_style = highlight;
            return highlight != null;
        }

        public LineAttributeControl GetLineAttributeControl()
        {
            return new LineAttributeControl(this);
        }

        public DrawingAttributeControl GetDrawingAttributeControl()
        {
            return new DrawingAttributeControl(this);
        }

        public PortfolioControl GetPortfolioControl()
        {
            return new PortfolioControl(this);
        }

        /// <summary>
        /// The box round all geometry held here and below, in the owner's space (this segment's
        /// modelling matrix applied). False when the segment holds no geometry.
        /// </summary>
        public bool ShowBounding(out BoundingKit out_bounding)
        {
            List<Point> corners = new List<Point>();
            AddCorners(corners);
            out_bounding = new BoundingKit(corners);
            return corners.Count > 0;
        }

        private void AddCorners(List<Point> into)
        {
            List<Point> local = geometry.SelectMany(g => g.points).ToList();
            subsegments.ForEach(s => s.AddCorners(local));
            if (local.Count > 0)
                into.AddRange(new BoundingKit(local).cuboid.Corners().Select(matrix.Transform));
        }

        /// <summary>The world-space corners of the box round this segment's own geometry.</summary>
        internal List<Point> OwnWorldCorners()
        {
            if (geometry.Count == 0)
                return new List<Point>();
            MatrixKit toWorld = new MatrixKit(matrix);
            for (SegmentKey s = owner; s != null; s = s.owner)
                toWorld.Follow(s.matrix);
            return new BoundingKit(geometry.SelectMany(g => g.points).ToList()).cuboid.Corners().Select(toWorld.Transform).ToList();
        }

        internal IEnumerable<SegmentKey> VisibleSubsegments()
        {
            return subsegments.Where(s => s.visible);
        }

        private void Check()
        {
            for (SegmentKey s = this; s != null; s = s.owner)
                if (s.deleted)
                    throw new InvalidObjectException("The segment '" + name + "' was deleted.");
        }
    }

    /// <summary>Geometry in a segment; deleting it twice does nothing more.</summary>
    public class GeometryKey
    {
        internal SegmentKey owner;
        internal Point[] points;

        public void Delete()
        {
            owner.geometry.Remove(this);
        }
    }

    public class LineKey : GeometryKey { }
    public class PolygonKey : GeometryKey { }
    public class MarkerKey : GeometryKey { }

    public class LineAttributeControl
    {
        private readonly SegmentKey segment;
        internal LineAttributeControl(SegmentKey in_segment) { segment = in_segment; }

        /// <summary>Names a line pattern defined in a portfolio pushed onto the segment.</summary>
        public LineAttributeControl SetPattern(string in_pattern)
        {
            segment.linePattern = in_pattern;
            return this;
        }
    }

    public class DrawingAttributeControl
    {
        private readonly SegmentKey segment;
        internal DrawingAttributeControl(SegmentKey in_segment) { segment = in_segment; }

        public DrawingAttributeControl SetOverlay(Drawing.Overlay in_overlay)
        {
            segment.overlay = in_overlay;
            return this;
        }
    }

    public class PortfolioControl
    {
        private readonly SegmentKey segment;
        internal PortfolioControl(SegmentKey in_segment) { segment = in_segment; }

        public PortfolioControl Push(PortfolioKey in_portfolio)
        {
            segment.portfolios.Add(in_portfolio);
            return this;
        }
    }

    /// <summary>Named line patterns and glyphs.</summary>
    public class PortfolioKey
    {
        private readonly Dictionary<string, LinePatternKit> linePatterns = new Dictionary<string, LinePatternKit>();
        private readonly Dictionary<string, GlyphDefinition> glyphs = new Dictionary<string, GlyphDefinition>();

        public void DefineLinePattern(string in_name, LinePatternKit in_kit)
        {
            linePatterns[in_name] = in_kit;
        }

        public GlyphDefinition DefineGlyph(string in_name, GlyphKit in_kit)
        {
            return glyphs[in_name] = new GlyphDefinition(in_name, in_kit);
        }

        public bool ShowGlyphDefinition(string in_name, out GlyphDefinition out_definition)
        {
            return glyphs.TryGetValue(in_name, out out_definition);
        }
    }

    public class LinePatternKit
    {
        private readonly LinePattern.Default pattern;
        private LinePatternKit(LinePattern.Default in_pattern) { pattern = in_pattern; }
        public static LinePatternKit GetDefault(LinePattern.Default in_pattern) { return new LinePatternKit(in_pattern); }
    }

    public class GlyphKit
    {
        private readonly Glyph.Default glyph;
        private GlyphKit(Glyph.Default in_glyph) { glyph = in_glyph; }
        public static GlyphKit GetDefault(Glyph.Default in_glyph) { return new GlyphKit(in_glyph); }
    }

    public class GlyphDefinition
    {
        private readonly string name;
        private readonly GlyphKit kit;
        internal GlyphDefinition(string in_name, GlyphKit in_kit) { name = in_name; kit = in_kit; }
    }

    /// <summary>
    /// A camera: position, target, up vector and the field (world width and height seen across the
    /// window at the target).
    /// </summary>
    public class CameraKit
    {
        /// <summary>
        /// A new kit here already holds a camera at (0,0,5) looking at the origin, with up along y
        /// and a 2 by 2 field, and every Show method returns true. A new toolkit kit is empty, and
        /// its Show methods return false for values that were never set.
        /// </summary>
        private Point position = new Point(0, 0, 5);
        private Point target = new Point(0, 0, 0);
        private Vector up = new Vector(0, 1, 0);
        private float width = 2;
        private float height = 2;

        public CameraKit() { }

        public CameraKit(CameraKit in_kit)
        {
            position = new Point(in_kit.position);
            target = new Point(in_kit.target);
            up = new Vector(in_kit.up.x, in_kit.up.y, in_kit.up.z);
            width = in_kit.width;
            height = in_kit.height;
        }

        public CameraKit SetPosition(Point in_position) { position = new Point(in_position); return this; }
        public CameraKit SetTarget(Point in_target) { target = new Point(in_target); return this; }
        public CameraKit SetUpVector(Vector in_up) { up = new Vector(in_up.x, in_up.y, in_up.z); return this; }
        public CameraKit SetField(float in_width, float in_height) { width = in_width; height = in_height; return this; }

        public bool ShowPosition(out Point out_position) { out_position = new Point(position); return true; }
        public bool ShowTarget(out Point out_target) { out_target = new Point(target); return true; }
        public bool ShowUpVector(out Vector out_up) { out_up = new Vector(up.x, up.y, up.z); return true; }
        public bool ShowField(out float out_width, out float out_height) { out_width = width; out_height = height; return true; }
    }

    public class SimpleCuboid
    {
        public Point min = new Point();
        public Point max = new Point();

        internal IEnumerable<Point> Corners()
        {
            for (int i = 0; i < 8; i++)
                yield return new Point((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z);
        }
    }

    public class SimpleSphere
    {
        public Point center = new Point();
        public float radius;
    }

    /// <summary>A bounding volume: the box round some points and the sphere round that box.</summary>
    public class BoundingKit
    {
        internal readonly SimpleCuboid cuboid = new SimpleCuboid();

        public BoundingKit() { }

        internal BoundingKit(List<Point> in_points)
        {
            if (in_points.Count == 0)
                return;
            cuboid.min = new Point(in_points.Min(p => p.x), in_points.Min(p => p.y), in_points.Min(p => p.z));
            cuboid.max = new Point(in_points.Max(p => p.x), in_points.Max(p => p.y), in_points.Max(p => p.z));
        }

        public bool ShowVolume(out SimpleSphere out_sphere, out SimpleCuboid out_cuboid)
        {
            Vector half = (cuboid.max - cuboid.min) * 0.5f;
            out_sphere = new SimpleSphere { center = cuboid.min + half, radius = (float)Math.Sqrt(half.Dot(half)) };
            out_cuboid = new SimpleCuboid { min = new Point(cuboid.min), max = new Point(cuboid.max) };
            return true;
        }
    }
}
