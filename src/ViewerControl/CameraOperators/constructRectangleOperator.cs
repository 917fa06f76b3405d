/*
 * Draws a rubber-band rectangle while the mouse or a single touch drags, and on release stores the
 * two corners as a Rectangle in inner-window coordinates and sets the valid flag. OnViewAttached
 * has to run before any drag, because it creates the scratch segment that the preview is drawn
 * into. That segment also gets a portfolio defining the "dashed_line" and "solid_line" patterns.
 * Each move deletes the previous preview and inserts a new outline or filled polygon, and the drag
 * direction picks the line pattern and InsideSelectionOnly. Each release flushes the scratch
 * segment, then callers read the result through IsRectangleValid, GetRectangle and GetPoints.
 */
using HPS;

namespace Assemble.Desktop.ViewerControl.CameraOperators
{
	//A SelectionOperator that creates a selection rectangle.
	internal class constructRectangleOperator : Operator
	{
        /// <summary>
        /// Holds the preview geometry under the view's segment. It is flushed on each release and
        /// rebuilt by SetupConstructionSegment if the flush throws InvalidObjectException.
        /// </summary>
        private SegmentKey scratchSeg;
        private PortfolioKey portfolio;
		private Point startPoint;
		/// <summary>
		/// Set only on release, built from the release point followed by startPoint.
		/// </summary>
		private Rectangle rectangle;

		private bool drawFaces = false;
		private bool useCenterMarker = false;
		private bool insideSelectionOnly = false;

		private bool isRectValid = false;
		/// <summary>
		/// True from a press or tracked touch-down until its release; mouse moves are ignored while
		/// it is false.
		/// </summary>
		private bool operator_active = false;

		/// <summary>
		/// Closed five-point loop whose last point repeats the first. Every insert overwrites it,
		/// and GetPoints returns this same array rather than a copy.
		/// </summary>
		private Point[] pts = new Point[5];

		//keys for various usable geometry
		private LineKey temp_line_key = null;
		private MarkerKey temp_marker_key = null;
		private PolygonKey temp_polygon_key = null;

		/// <summary>
		/// -1 means no touch is being tracked.
		/// </summary>
		private long tracked_touch_ID = -1;

		public constructRectangleOperator(MouseButtons in_mouse_trigger, ModifierKeys in_modifier_trigger, bool drawFaces = false)
		: base (in_mouse_trigger, in_modifier_trigger)
		{
			this.drawFaces = drawFaces;
		}

		public bool InsideSelectionOnly
		{
			get { return insideSelectionOnly; }
		}

		public bool IsRectangleValid()
		{
			return isRectValid;
		}

		public Point[] GetPoints()
		{
			return pts;
		}

		public Rectangle GetRectangle()
		{
			return rectangle;
		}

		public void ClearRectangle()
		{
			// Deletes whichever preview keys exist and redraws the view; the key fields themselves
			// keep their values.
			if (temp_line_key != null)
				temp_line_key.Delete();

			if(temp_marker_key != null)
				temp_marker_key.Delete();

			if(temp_polygon_key != null)
				temp_polygon_key.Delete();

			GetAttachedView().Update();
		}

		public LineKey InsertRectangle(SegmentKey seg, float x0, float y0, float x1, float y1)
		{
			// x0 is the drag start and x1 the current x. For a start at 0.2 and current -0.3, x0 >
			// x1, so the outline is dashed and InsideSelectionOnly is false. A left-to-right drag,
			// or equal x values, gives a solid line and true.
			if(x0 > x1)
			{
				insideSelectionOnly = false;
				seg.GetLineAttributeControl().SetPattern("dashed_line");
			}
			else
			{
				insideSelectionOnly = true;
				seg.GetLineAttributeControl().SetPattern("solid_line");
			}

			// Corners run start, (start x, current y), current, (current x, start y), then back to
			// start to close the loop.
			pts[0] = new Point(x0, y0, 0);
			pts[1] = new Point(x0, y1, 0);
			pts[2] = new Point(x1, y1, 0);
			pts[3] = new Point(x1, y0, 0);
			pts[4] = new Point(x0, y0, 0);

			return seg.InsertLine(pts);
		}

		public PolygonKey InsertPolygon(SegmentKey seg, float x0, float y0, float x1, float y1)
		{
			// Uses the same direction rule and corner order as InsertRectangle, but inserts a
			// filled polygon; the line pattern is still set on the segment.
			if (x0 > x1)
			{
				insideSelectionOnly = false;
				seg.GetLineAttributeControl().SetPattern("dashed_line");
			}
			else
			{
				insideSelectionOnly = true;
				seg.GetLineAttributeControl().SetPattern("solid_line");
			}

			pts[0] = new Point(x0, y0, 0);
			pts[1] = new Point(x0, y1, 0);
			pts[2] = new Point(x1, y1, 0);
			pts[3] = new Point(x1, y0, 0);
			pts[4] = new Point(x0, y0, 0);

			return seg.InsertPolygon(pts);
		}

        private void SetupConstructionSegment()
        {
            // The subsegment name depends on drawFaces, so outline and filled previews live in
            // separate segments.
            string name = "construction lines";
            if (drawFaces) { name = "construction polygons"; }

            scratchSeg = GetAttachedView().GetSegmentKey().Subsegment("construction segments").Subsegment(name);
            scratchSeg.GetDrawingAttributeControl().SetOverlay(Drawing.Overlay.Default);

            // The pattern names used by InsertRectangle and InsertPolygon resolve only inside
            // segments that carry this portfolio.
            portfolio = Database.CreatePortfolio();
            LinePatternKit patternKit = LinePatternKit.GetDefault(LinePattern.Default.Dashed);
            portfolio.DefineLinePattern("dashed_line", patternKit);

            patternKit = LinePatternKit.GetDefault(LinePattern.Default.Solid);
            portfolio.DefineLinePattern("solid_line", patternKit);

            scratchSeg.GetPortfolioControl().Push(portfolio);
        }

		public override void OnViewAttached()
		{
			PortfolioKey pfKey = GetAttachedView().GetPortfolioKey();
			GlyphDefinition glyph;

			// Defines the "plus" glyph only when the view's portfolio lacks it, so a repeated
			// attach does not redefine it.
			if (!pfKey.ShowGlyphDefinition("plus", out glyph))
			{
				glyph = pfKey.DefineGlyph("plus", GlyphKit.GetDefault(Glyph.Default.Plus));
			}

            SetupConstructionSegment();
		}

		public override bool OnMouseDown(MouseState in_state)
		{
			if (IsMouseTriggered(in_state))
			{
				KeyPath path = new KeyPath(in_state.GetEventPath());
				Point p;
				// Converts the press location from window to inner-window space, the same space
				// every later point uses.
				path.ConvertCoordinate(Coordinate.Space.Window, in_state.GetLocation(), Coordinate.Space.InnerWindow, out p);
				startPoint = new Point(p);
				operator_active = true;
				// Clears any touch tracking, so a mouse drag does not inherit a stale touch ID.
				tracked_touch_ID = -1;
				
				return true;
			}

			return false;
		}

		public override bool OnMouseUp(MouseState in_state)
		{
            // A release counts once the trigger is no longer satisfied. The flush removes the last
            // preview before the final rectangle is stored.
            if (operator_active && !IsMouseTriggered(in_state))
			{
                try
                {
                    scratchSeg.Flush(Search.Type.Everything);
                }
                catch (InvalidObjectException)
                {
                    SetupConstructionSegment();
                }

                KeyPath path = new KeyPath(in_state.GetEventPath());
				Point p;
				path.ConvertCoordinate(Coordinate.Space.Window, in_state.GetLocation(), Coordinate.Space.InnerWindow, out p);
				Point p1 = new Point(p);
				rectangle = new Rectangle(2, new Point[] { p1, startPoint });
				isRectValid = true;
				operator_active = false;

                return true;
			}

			return false;
		}

		public override bool OnMouseMove(MouseState in_state)
		{
			if (operator_active && IsMouseTriggered(in_state))
			{
				KeyPath path = new KeyPath(in_state.GetEventPath());
				Point p;
				path.ConvertCoordinate(Coordinate.Space.Window, in_state.GetLocation(), Coordinate.Space.InnerWindow, out p);
				// Each move with the trigger still held redraws the preview from startPoint to the
				// current location.
				return ConstructRectCommon(p);
			}

			return false;
		}

		public override bool OnTouchDown(TouchState in_state)
		{
			Touch[] touches = in_state.GetActiveEvent().Touches;

			//only track 1 touch for now, and don't interfere with tapping
			if (tracked_touch_ID == -1 && touches.Length != 0 && touches[0].TapCount.ToUInt32() == 1) //automatically detect double-taps
			{
				tracked_touch_ID = touches[0].ID;

				KeyPath path = new KeyPath(in_state.GetEventPath());
				Point p;
				path.ConvertCoordinate(Coordinate.Space.Window, touches[0].Location, Coordinate.Space.InnerWindow, out p);
				startPoint = p;
				operator_active = true;
			}

			return false;
		}

		public override bool OnTouchUp(TouchState in_state)
		{
			Touch[] touches = in_state.GetActiveEvent().Touches;
			// A release that no tracked touch-down started, such as a double-tap, builds nothing.
			if (touches.Length == 0 || tracked_touch_ID == -1)
				return false;

			// Looks for the tracked touch in the event; if it is not found, ev_loc stays
			// touches[0].
			Touch ev_loc = touches[0];
			for (int i=0, len=touches.Length; i<len; ++i)
			{
				if (tracked_touch_ID == ev_loc.ID)
					break;

				if (touches[i].ID == tracked_touch_ID)
					ev_loc = touches[i];
			}

			// Tracking is cleared before the flush, so a following touch-down can start a new
			// rectangle.
			tracked_touch_ID = -1;
            try
            {
                scratchSeg.Flush(Search.Type.Everything);
            }
            catch (InvalidObjectException)
            {
                SetupConstructionSegment();
            }
            KeyPath path = new KeyPath(in_state.GetEventPath());
			Point p;
			path.ConvertCoordinate(Coordinate.Space.Window, ev_loc.Location, Coordinate.Space.InnerWindow, out p);
			Point p1 = new Point(p);
			rectangle = new Rectangle(2, new Point[] { p1, startPoint });
			isRectValid = true;
			operator_active = false;

			return true;
		}

		public override bool OnTouchMove(TouchState in_state)
		{
			// Reads all current touches, not only the active event's, so an empty list means every
			// finger has lifted and the preview is removed.
			Touch[] touches = in_state.GetTouches();
			if (touches.Length == 0) //no touches means we have dropped all touch points
			{
				if (temp_line_key != null)
					temp_line_key.Delete();

				if (temp_marker_key != null)
					temp_marker_key.Delete();

				if (temp_polygon_key != null)
					temp_polygon_key.Delete();

				GetAttachedView().Update();
				return true;
			}

			Touch ev_loc = touches[0];
			for (int i=0, len=touches.Length; i<len; ++i)
			{
				// Stops once ev_loc holds the tracked touch; otherwise the first touch's location
				// is used.
				if (ev_loc.ID == tracked_touch_ID)
					break;

				if (touches[i].ID == tracked_touch_ID)
					ev_loc = touches[i];
			}

			KeyPath path = new KeyPath(in_state.GetEventPath());
			Point p;
			path.ConvertCoordinate(Coordinate.Space.Window, ev_loc.Location, Coordinate.Space.InnerWindow, out p);
			return ConstructRectCommon(p);
		}

		private bool ConstructRectCommon(Point in_loc)
		{
			//clear out the old rectangle, if any
			if (temp_line_key != null)
				temp_line_key.Delete();

			if (temp_marker_key != null)
				temp_marker_key.Delete();

			if (temp_polygon_key != null)
				temp_polygon_key.Delete();

			if (drawFaces)
				temp_polygon_key = InsertPolygon(scratchSeg, startPoint.x, startPoint.y, in_loc.x, in_loc.y);
			else
				temp_line_key = InsertRectangle(scratchSeg, startPoint.x, startPoint.y, in_loc.x, in_loc.y);

			//add a center marker
			if (useCenterMarker)
			{
				// Midpoint of the drag: a start of (0,0) and a location of (0.4,-0.2) give
				// (0.2,-0.1).
				Point avg = startPoint + (in_loc - startPoint) * 0.5f;
				temp_marker_key = scratchSeg.InsertMarker(avg);
			}

			GetAttachedView().Update();
			return true;
		}
	};
}
