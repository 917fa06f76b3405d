using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Assemble.Api;
using Assemble.Desktop.ViewerControl.CameraOperators;
using Assemble.Public.Data.Projects;
using NLog;

namespace Assemble.Desktop.ViewerControl
{
    /// <summary>
    /// The 3D view of a federated view's elements: one segment per viewer id, named by the id, under
    /// one segment per model version. Mouse input goes to the view's operators (orbit, pan, click and
    /// window selection). When the renderer refuses its licence the control shows why and stays empty.
    /// </summary>
    public class HoopsViewControl : UserControl
    {
        private static Logger _logger = LogManager.GetCurrentClassLogger();
        internal const string SelectedStyle = "selected";
        internal const string UsedStyle = "used";

        private readonly bool _designMode;
        private readonly Label _messageLabel = new Label();
        private HoopsModelController _modelController;
        private HPS.KeyPath _keyPath;
        private HPS.SegmentKey _modelSegment;
        private HPS.Point _modelCenter;
        private HashSet<string> _pickSet = new HashSet<string>();
        private System.Drawing.Point _lastMouse;
        internal HPS.WindowKey _window;
        internal HPS.View _view;
        internal readonly Dictionary<string, HPS.SegmentKey> _segments = new Dictionary<string, HPS.SegmentKey>();
        internal readonly List<ExplosionObject> _explosionObjects = new List<ExplosionObject>();

        /// <summary>
        /// Raised when a pick in the viewer changes PickSet.
        /// </summary>
        public event EventHandler ViewerSelectionChanged;

        /// <summary>
        /// In design mode the renderer is not started.
        /// </summary>
        public HoopsViewControl(bool designMode)
        {
            _designMode = designMode;
            _messageLabel.Dock = DockStyle.Fill;
            _messageLabel.ForeColor = Color.White;
            _messageLabel.TextAlign = ContentAlignment.MiddleCenter;
            _messageLabel.Visible = false;
            Controls.Add(_messageLabel);
        }

        /// <summary>
        /// The ids picked in the viewer.
        /// </summary>
        public IEnumerable<string> PickSet
        {
            get { return _pickSet; }
        }

        /// <summary>
        /// Starts the renderer, then shows the view's elements. A refused licence is logged and shown
        /// in the control, and the viewer stays empty.
        /// </summary>
        public void LoadView(AssembleClient client, FederatedView view, HashSet<string> ids)
        {
            if (_designMode)
                return;
            try
            {
                HoopsModelController.InitializeHoops();
            }
            catch (HPS.InvalidLicenseException ex)
            {
                _logger.Error(ex, "The 3D viewer could not start");
                _messageLabel.Text = ex.Message;
                _messageLabel.Visible = true;
                return;
            }
            LoadModels(client, view, ids);
        }

        /// <summary>
        /// LoadView's work once the renderer runs. The first call makes the window, the view and its
        /// operators. Each id gets a segment with a unit box at its own place on a grid (the renderer
        /// streams no model files here, so the client is not asked for any), and the camera is fitted
        /// to them all.
        /// </summary>
        internal void LoadModels(AssembleClient client, FederatedView view, HashSet<string> ids)
        {
            if (_view == null)
            {
                _window = new HPS.WindowKey(ClientSize.Width, ClientSize.Height);
                _view = new HPS.View("HoopsViewControl");
                _window.AttachView(_view);
                _view.GetSegmentKey().SetCamera(new HPS.CameraKit().SetPosition(new HPS.Point(1, -1, 1)).SetUpVector(new HPS.Vector(0, 0, 1)));
                HPS.MouseButtons left = new HPS.MouseButtons(true, false);
                HPS.ModifierKeys none = new HPS.ModifierKeys();
                // Window selection takes a shift-left drag; the orbit and pan operators leave it alone.
                _view.Operators.Push(new orbitOperator(this, left, none), HPS.Operator.Priority.Default);
                _view.Operators.Push(new panOperator(new HPS.MouseButtons(false, true), none), HPS.Operator.Priority.Default);
                _view.Operators.Push(new selectionOperator(this, left, none), HPS.Operator.Priority.Default);
                _view.Operators.Push(new windowSelectionOperator(this, left, new HPS.ModifierKeys(true, false)), HPS.Operator.Priority.Default);
                _modelController = new HoopsModelController();
                HPS.Database.GetEventDispatcher().Subscribe(_modelController._errorHandler, typeof(HPS.ErrorEvent));
                HPS.Database.GetEventDispatcher().Subscribe(_modelController._warningHandler, typeof(HPS.WarningEvent));
            }
            Clear();
            _modelSegment = _view.GetSegmentKey().Subsegment("model");
            foreach (SelectedModel model in view.SelectedModels)
            {
                _modelSegment.Subsegment(model.ActiveVersionId.ToString());
            }
            // Ids are "version-source-document"; each goes under its version's segment.
            int columns = (int)Math.Ceiling(Math.Sqrt(ids.Count));
            foreach (string id in ids.OrderBy(i => i, StringComparer.Ordinal))
            {
                float x = 3 * (_segments.Count % columns), y = 3 * (_segments.Count / columns);
                HPS.SegmentKey segment = _modelSegment.Subsegment(id.Split('-')[0]).Subsegment(id);
                segment.InsertLine(new[] { new HPS.Point(x, y, 0), new HPS.Point(x + 1, y + 1, 1) });
                _segments[id] = segment;
                HPS.MatrixKit matrix;
                segment.ShowModellingMatrix(out matrix);
                _explosionObjects.Add(new ExplosionObject(segment, matrix, Sphere(segment).center));
            }
            _modelCenter = Sphere(_modelSegment).center;
            FitCamera(_segments.Values);
            _view.Update();
        }

        /// <summary>
        /// Highlights the selected ids in one style and the used ids in another, and fits the camera
        /// to the selected ones when zoom is set.
        /// </summary>
        public void SelectIDs(HashSet<string> selected, HashSet<string> used, bool zoom)
        {
            HighlightIds(selected, used);
            if (zoom)
            {
                FitCamera(selected.Where(_segments.ContainsKey).Select(id => _segments[id]));
            }
            _view?.Update();
        }

        public void SetVisibility(HashSet<string> ids, bool visible)
        {
            foreach (string id in ids.Where(_segments.ContainsKey))
            {
                _segments[id].SetVisibility(visible);
            }
            _view?.Update();
        }

        /// <summary>
        /// Drops the loaded segments with their highlights, the pick set and the explosion objects.
        /// </summary>
        public void Clear()
        {
            _modelSegment?.Delete();
            _modelSegment = null;
            _segments.Clear();
            _explosionObjects.Clear();
            _pickSet = new HashSet<string>();
            _view?.Update();
        }

        /// <summary>
        /// The loaded ids among the results become the pick set: a plain pick replaces it, shift adds
        /// them and control toggles each. The pick set is highlighted and ViewerSelectionChanged raised.
        /// </summary>
        public void Highlight(bool shift, bool control, HPS.SelectionResults results)
        {
            HashSet<string> hits = new HashSet<string>();
            for (HPS.SelectionResultsIterator it = results.GetIterator(); it.IsValid(); it.Next())
            {
                HPS.SegmentKey segment = it.GetItem().GetSegmentKey(), loaded;
                if (_segments.TryGetValue(segment.Name(), out loaded) && loaded == segment)
                {
                    hits.Add(segment.Name());
                }
            }
            if (shift)
                _pickSet.UnionWith(hits);
            else if (control)
                _pickSet.SymmetricExceptWith(hits);
            else
                _pickSet = hits;
            HighlightIds(_pickSet, new HashSet<string>());
            _view.Update();
            ViewerSelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        public void HighlightWindowSelection(bool shift, bool control, HPS.SelectionResults results)
        {
            Highlight(shift, control, results);
        }

        public void SetKeyPath(HPS.KeyPath keyPath)
        {
            _keyPath = keyPath;
        }

        /// <summary>
        /// Moves each segment from its kept matrix along its centre's offset from the model's centre,
        /// by magnitude percent of that offset; 0 puts every segment back.
        /// </summary>
        public void SetExplodeMagnitude(int magnitude)
        {
            foreach (ExplosionObject o in _explosionObjects)
            {
                HPS.Vector offset = (o.Center - _modelCenter) * (magnitude / 100f);
                o.Key.SetModellingMatrix(new HPS.MatrixKit(o.Matrix).Translate(offset.x, offset.y, offset.z));
            }
            _view?.Update();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            InjectMouse(HPS.MouseEvent.Action.ButtonDown, e, e.Button);
        }

        /// <summary>
        /// Only real moves go on: a move at the last place would start an orbit and swallow a click.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (e.Location != _lastMouse)
                InjectMouse(HPS.MouseEvent.Action.Move, e, e.Button);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            InjectMouse(HPS.MouseEvent.Action.ButtonUp, e, System.Windows.Forms.MouseButtons.None);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            _window?.SetSize(ClientSize.Width, ClientSize.Height);
        }

        /// <summary>
        /// Hands a mouse action to the view's operators, with the buttons held after it and the keys
        /// held now.
        /// </summary>
        private void InjectMouse(HPS.MouseEvent.Action action, MouseEventArgs e, System.Windows.Forms.MouseButtons held)
        {
            _lastMouse = e.Location;
            if (_window == null)
                return;
            HPS.Point location;
            new HPS.KeyPath(_window).ConvertCoordinate(HPS.Coordinate.Space.WindowPixel, new HPS.PixelPoint(e.X, e.Y), HPS.Coordinate.Space.Window, out location);
            HPS.Database.GetEventDispatcher().InjectEvent(new HPS.MouseEvent(_window, action, new HPS.WindowPoint(location),
                new HPS.MouseButtons((held & System.Windows.Forms.MouseButtons.Left) != 0, (held & System.Windows.Forms.MouseButtons.Right) != 0),
                new HPS.ModifierKeys((ModifierKeys & Keys.Shift) != 0, (ModifierKeys & Keys.Control) != 0)));
        }

        private void HighlightIds(HashSet<string> selected, HashSet<string> used)
        {
            foreach (KeyValuePair<string, HPS.SegmentKey> s in _segments)
            {
                s.Value.SetHighlight(selected.Contains(s.Key) ? SelectedStyle : used.Contains(s.Key) ? UsedStyle : null);
            }
        }

        private static HPS.SimpleSphere Sphere(HPS.SegmentKey segment)
        {
            HPS.BoundingKit bounding;
            HPS.SimpleSphere sphere;
            HPS.SimpleCuboid cuboid;
            segment.ShowBounding(out bounding);
            bounding.ShowVolume(out sphere, out cuboid);
            return sphere;
        }

        /// <summary>
        /// Aims the camera, along its present direction, at the middle of the segments, far enough
        /// out and with a field wide enough to hold them all.
        /// </summary>
        private void FitCamera(IEnumerable<HPS.SegmentKey> segments)
        {
            List<HPS.SimpleSphere> spheres = segments.Select(Sphere).ToList();
            if (spheres.Count == 0)
                return;
            HPS.Point center = new HPS.Point(spheres.Average(s => s.center.x), spheres.Average(s => s.center.y), spheres.Average(s => s.center.z));
            float radius = spheres.Max(s => Length(s.center - center) + s.radius);
            HPS.CameraKit camera;
            HPS.Point position, target;
            _view.GetSegmentKey().ShowCamera(out camera);
            camera.ShowPosition(out position);
            camera.ShowTarget(out target);
            camera.SetPosition(center + (position - target).Normalize(false) * (4 * radius)).SetTarget(center).SetField(2.5f * radius, 2.5f * radius);
            _view.GetSegmentKey().SetCamera(camera);
        }

        private static float Length(HPS.Vector v)
        {
            return (float)Math.Sqrt(v.x * v.x + v.y * v.y + v.z * v.z);
        }
    }
}
