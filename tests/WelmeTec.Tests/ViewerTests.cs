/*
 * Checks the 3D viewer inside the main window. One test opens the view with the renderer's licence
 * refused. Every other test goes through Load, which fills the viewer with the view's segments as
 * loading does after a valid licence. Those tests select tree rows, call Control's mouse handlers
 * or inject HPS mouse events. They then read back segment highlights, the pick set and the camera.
 * Helpers turn segment bounding boxes into centres and window points so that clicks and drags land
 * on elements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Assemble.Desktop.ViewerControl;
using BrightIdeasSoftware;
using WelmeTec.Models;
using Xunit;

namespace WelmeTec.Tests
{
    /// <summary>
    /// The 3D viewer in the program (tree to viewer, viewer to tree, operators): LoadView meets the renderer's licence refusal;
    /// the rest runs behind that check, on the program's viewer filled as LoadView fills it after a
    /// valid licence.
    /// </summary>
    public class ViewerTests
    {
        /// <summary>
        /// Viewer segment keys of elements 1001 and 1002.
        /// </summary>
        private const string A = "101-1001-1", B = "101-1002-1";

        [Fact]
        public void LoadViewMeetsRefusalAndProgramGoesOn()
        {
            using (var p = new ProgramSetup())
            {
                // Opening the view while the renderer refuses the licence raises no message box.
                Assert.Empty(ProgramSetup.CloseMessageBoxes(() => p.OpenView()));
                var viewer = p.Field<HoopsViewControl>("hoopsViewControl1");
                // The refusal shows as a visible label on the viewer and no view is made, yet the
                // tree still fills with its three level rows and the project setting is saved.
                Assert.Contains("licence", viewer.Controls.OfType<Label>().Single(l => l.Visible).Text);
                Assert.Null(viewer._view);
                Assert.Equal(3, p.Field<TreeListView>("treeListViewData").Objects.Cast<object>().Count());
                Assert.Equal(11, ProjectSettings.GetProjectSettings()[0].ViewID);
            }
        }

        [Fact]
        public void TreeSelectionHighlightsAndZooms()
        {
            using (var p = new ProgramSetup())
            {
                var viewer = Load(p);
                var tree = p.Field<TreeListView>("treeListViewData");
                // Expands everything first so the element rows exist to be selected.
                tree.ExpandAll();
                tree.SelectedObjects = new[] { p.Model.GetTreeData(A), p.Model.GetTreeData(B) };
                Application.DoEvents();
                // Selecting rows highlights their segments as selected; the other three segments
                // carry no highlight.
                Assert.Equal(new[] { A, B }, Styled(viewer, "selected"));
                Assert.Equal(3, Styled(viewer, null).Count());
                // The camera target moves to the centre of the two elements' bounding boxes.
                Near(Centre(viewer, A, B), Camera(viewer).Item2);

                // A is passed as selected and B as used, and the highlights follow; the camera
                // target stays at the same centre.
                viewer.SelectIDs(new HashSet<string> { A }, new HashSet<string> { B }, false);
                Assert.Equal(new[] { A }, Styled(viewer, "selected"));
                Assert.Equal(new[] { B }, Styled(viewer, "used"));
                Near(Centre(viewer, A, B), Camera(viewer).Item2);
            }
        }

        [Fact]
        public void WindowSelectionPicksAndSelectsRevealedRows()
        {
            using (var p = new ProgramSetup())
            {
                var viewer = Load(p);
                // The eight corners of both bounding boxes in window coordinates; the drag
                // rectangle encloses them with a margin of 0.01.
                var box = new[] { A, B }.SelectMany(id => Corners(viewer, id)).ToList();
                var from = new HPS.Point(box.Min(c => c.x) - 0.01f, box.Min(c => c.y) - 0.01f, 0);
                var to = new HPS.Point(box.Max(c => c.x) + 0.01f, box.Max(c => c.y) + 0.01f, 0);
                // Left button with shift held: press at one corner, move to the other, then
                // release.
                Inject(viewer, HPS.MouseEvent.Action.ButtonDown, from, true, true, false);
                Inject(viewer, HPS.MouseEvent.Action.Move, to, true, true, false);
                Inject(viewer, HPS.MouseEvent.Action.ButtonUp, to, false, true, false);
                Assert.Equal(new[] { A, B }, viewer.PickSet.OrderBy(i => i));
                var tree = p.Field<TreeListView>("treeListViewData");
                // The picks carry over to the tree, selecting the rows with those viewer ids.
                Assert.Equal(new[] { A, B }, tree.SelectedObjects.Cast<TreeData>().Select(t => t.AssembleId.HoopViewerId).OrderBy(i => i));
                Assert.Equal(new[] { A, B }, Styled(viewer, "selected"));
            }
        }

        [Fact]
        public void ClickPicksShiftAddsControlTogglesReleaseElsewhereNothing()
        {
            using (var p = new ProgramSetup())
            {
                var viewer = Load(p);
                p.Click("toolStripMenuItemZoomToSelectedItem");
                // A plain click goes through the Control's own handlers in pixel coordinates and
                // picks A alone.
                Mouse(viewer, "OnMouseDown", MouseButtons.Left, At(viewer, A, HPS.Coordinate.Space.WindowPixel));
                Mouse(viewer, "OnMouseUp", MouseButtons.Left, At(viewer, A, HPS.Coordinate.Space.WindowPixel));
                Assert.Equal(new[] { A }, viewer.PickSet);
                // A shift-click through injected events, in window coordinates, adds B.
                Inject(viewer, HPS.MouseEvent.Action.ButtonDown, At(viewer, B, HPS.Coordinate.Space.Window), true, true, false);
                Inject(viewer, HPS.MouseEvent.Action.ButtonUp, At(viewer, B, HPS.Coordinate.Space.Window), false, true, false);
                Assert.Equal(new[] { A, B }, viewer.PickSet.OrderBy(i => i));
                // A control-click on A removes it from the picks.
                Inject(viewer, HPS.MouseEvent.Action.ButtonDown, At(viewer, A, HPS.Coordinate.Space.Window), true, false, true);
                Inject(viewer, HPS.MouseEvent.Action.ButtonUp, At(viewer, A, HPS.Coordinate.Space.Window), false, false, true);
                Assert.Equal(new[] { B }, viewer.PickSet);
                // Pressing on A and releasing elsewhere leaves the picks and highlights as they
                // were.
                Mouse(viewer, "OnMouseDown", MouseButtons.Left, At(viewer, A, HPS.Coordinate.Space.WindowPixel));
                Mouse(viewer, "OnMouseUp", MouseButtons.Left, new HPS.Point(1, 1, 0));
                Assert.Equal(new[] { B }, viewer.PickSet);
                Assert.Equal(new[] { B }, Styled(viewer, "selected"));
            }
        }

        [Fact]
        public void PanMovesPositionAndTargetAlikeOrbitTurnsAboutTarget()
        {
            using (var p = new ProgramSetup())
            {
                var viewer = Load(p);
                var before = Camera(viewer);
                // A right-drag of 30 by 10 pixels pans the view.
                Mouse(viewer, "OnMouseDown", MouseButtons.Right, new HPS.Point(100, 100, 0));
                Mouse(viewer, "OnMouseMove", MouseButtons.Right, new HPS.Point(130, 110, 0));
                Mouse(viewer, "OnMouseUp", MouseButtons.Right, new HPS.Point(130, 110, 0));
                var panned = Camera(viewer);
                HPS.Vector moved = panned.Item1 - before.Item1;
                Assert.True(Length(moved) > 0.1f);
                // Panning shifts the position and the target by the same vector.
                Near(before.Item2 + moved, panned.Item2);

                // Pressed where no element is, so the orbit turns about the target.
                Mouse(viewer, "OnMouseDown", MouseButtons.Left, new HPS.Point(2, 2, 0));
                Mouse(viewer, "OnMouseMove", MouseButtons.Left, new HPS.Point(22, 12, 0));
                Mouse(viewer, "OnMouseUp", MouseButtons.Left, new HPS.Point(22, 12, 0));
                var orbited = Camera(viewer);
                Near(panned.Item2, orbited.Item2);
                // The orbit keeps the target and the camera's distance from it (to three decimal
                // places) while the position moves.
                Assert.Equal(Length(panned.Item1 - panned.Item2), Length(orbited.Item1 - orbited.Item2), 3);
                Assert.True(Length(orbited.Item1 - panned.Item1) > 0.1f);
                Assert.Empty(viewer.PickSet);
            }
        }

        [Fact]
        public void ExplodeZeroRestoresKeptMatrices()
        {
            using (var p = new ProgramSetup())
            {
                var viewer = Load(p);
                var probe = new HPS.Point(1, 2, 3);
                // An object counts as restored when its current modelling matrix maps the probe
                // point to the same point as its kept Matrix.
                Func<ExplosionObject, bool> kept = o =>
                {
                    o.Key.ShowModellingMatrix(out HPS.MatrixKit m);
                    return m.Transform(probe).Equals(o.Matrix.Transform(probe));
                };
                // A magnitude of 50 moves at least one object; 0 puts every kept matrix back.
                viewer.SetExplodeMagnitude(50);
                Assert.Contains(viewer._explosionObjects, o => !kept(o));
                viewer.SetExplodeMagnitude(0);
                Assert.All(viewer._explosionObjects, o => Assert.True(kept(o)));
            }
        }

        /// <summary>
        /// Opens the grouped view (the licence is refused), then fills the viewer with the view's ids
        /// as LoadView does after a valid licence.
        /// </summary>
        private static HoopsViewControl Load(ProgramSetup p)
        {
            ProgramSetup.CloseMessageBoxes(() => p.OpenView());
            var viewer = p.Field<HoopsViewControl>("hoopsViewControl1");
            // The model's private map from viewer ids to tree rows gives every id the view has.
            var ids = (Dictionary<string, TreeData>)typeof(WelmeTecModel).GetField("_HoopsIDToTreeDataDict", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(p.Model);
            viewer.LoadModels(Program._TheLoginModel.Client, p.Model.View, new HashSet<string>(ids.Keys));
            return viewer;
        }

        private static IEnumerable<string> Styled(HoopsViewControl viewer, string style)
        {
            // A null style selects segments with no highlight; keys come back sorted.
            return viewer._segments.Where(s => { s.Value.ShowHighlight(out string h); return h == style; }).Select(s => s.Key).OrderBy(i => i);
        }

        private static HPS.SimpleCuboid Box(HoopsViewControl viewer, string id)
        {
            viewer._segments[id].ShowBounding(out HPS.BoundingKit bounding);
            bounding.ShowVolume(out HPS.SimpleSphere sphere, out HPS.SimpleCuboid cuboid);
            return cuboid;
        }

        private static IEnumerable<HPS.Point> Corners(HoopsViewControl viewer, string id)
        {
            var c = Box(viewer, id);
            // All eight combinations of min and max on each axis, converted to window space.
            return new[] { c.min.x, c.max.x }.SelectMany(x => new[] { c.min.y, c.max.y }.SelectMany(y => new[] { c.min.z, c.max.z }
                .Select(z => Convert(viewer, new HPS.Point(x, y, z), HPS.Coordinate.Space.Window))));
        }

        private static HPS.Point Centre(HoopsViewControl viewer, params string[] ids)
        {
            var boxes = ids.Select(id => Box(viewer, id)).ToList();
            // The mean of the box centres; for boxes centred at (0,0,0) and (2,4,0) this gives
            // (1,2,0).
            return new HPS.Point(boxes.Average(c => (c.min.x + c.max.x) / 2), boxes.Average(c => (c.min.y + c.max.y) / 2), boxes.Average(c => (c.min.z + c.max.z) / 2));
        }

        private static HPS.Point At(HoopsViewControl viewer, string id, HPS.Coordinate.Space space)
        {
            return Convert(viewer, Centre(viewer, id), space);
        }

        private static HPS.Point Convert(HoopsViewControl viewer, HPS.Point world, HPS.Coordinate.Space space)
        {
            // Converts from world coordinates through the viewer's window.
            new HPS.KeyPath(viewer._window).ConvertCoordinate(HPS.Coordinate.Space.World, world, space, out HPS.Point p);
            return p;
        }

        /// <summary>Position and target of the view's camera.</summary>
        private static Tuple<HPS.Point, HPS.Point> Camera(HoopsViewControl viewer)
        {
            viewer._view.GetSegmentKey().ShowCamera(out HPS.CameraKit camera);
            camera.ShowPosition(out HPS.Point position);
            camera.ShowTarget(out HPS.Point target);
            return Tuple.Create(position, target);
        }

        /// <summary>Mouse input as the control gets it (no keys held).</summary>
        private static void Mouse(HoopsViewControl viewer, string on, MouseButtons buttons, HPS.Point pixel)
        {
            // Calls Control's protected OnMouseDown, OnMouseMove or OnMouseUp with one click and
            // the pixel rounded to whole numbers; MouseEventArgs carries no modifier keys.
            typeof(Control).GetMethod(on, BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(viewer, new object[] { new MouseEventArgs(buttons, 1, (int)Math.Round(pixel.x), (int)Math.Round(pixel.y), 0) });
            Application.DoEvents();
        }

        /// <summary>Mouse input with shift or control held, handed to the view's operators.</summary>
        private static void Inject(HoopsViewControl viewer, HPS.MouseEvent.Action action, HPS.Point window, bool left, bool shift, bool control)
        {
            // Goes through the HPS event dispatcher so that modifier keys reach the view's
            // operators; only the left button can be set.
            HPS.Database.GetEventDispatcher().InjectEvent(new HPS.MouseEvent(viewer._window, action, new HPS.WindowPoint(window.x, window.y, 0),
                new HPS.MouseButtons(left, false), new HPS.ModifierKeys(shift, control)));
            Application.DoEvents();
        }

        private static float Length(HPS.Vector v)
        {
            // Euclidean length, e.g. (3,4,0) gives 5.
            return (float)Math.Sqrt(v.x * v.x + v.y * v.y + v.z * v.z);
        }

        private static void Near(HPS.Point expected, HPS.Point actual)
        {
            // Points within 0.001 of each other count as equal; the failure message shows both
            // points.
            Assert.True(Length(actual - expected) < 1e-3f, $"expected ({expected.x}, {expected.y}, {expected.z}), got ({actual.x}, {actual.y}, {actual.z})");
        }
    }
}
