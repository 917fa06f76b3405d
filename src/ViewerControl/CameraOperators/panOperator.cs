using HPS;

namespace Assemble.Desktop.ViewerControl.CameraOperators
{
	//A CameraOperator that pans the camera.
	internal class panOperator : Operator
	{
		private Point start;
		private bool operator_active = false;
		private long tracked_touch_ID = -1;

		public panOperator(MouseButtons in_mouse_trigger, ModifierKeys in_modifier_trigger)
		: base (in_mouse_trigger, in_modifier_trigger)
		{

		}
		

		public override bool OnMouseDown(MouseState in_state)
		{
			// Left clicks without Shift are ignored, so plain left drags stay with the orbit
			// operator.
			if (in_state.GetButtons().Left() && !in_state.GetModifierKeys().Shift()) //shift-left-mouse is what ZoomWindowOperator wants to catch
				return false;

			KeyPath path = new KeyPath(in_state.GetEventPath());
			// World coordinates, so the grab point stays under the cursor while panning.
			path.ConvertCoordinate(Coordinate.Space.Window, in_state.GetLocation(), Coordinate.Space.World, out start); //it always bypasses the rotate orbit operator cause it's higher in the stack??? because createSelectionOperator is super important
			tracked_touch_ID = -1;


			// Returns false so other operators also handle the press.
			return false; //not owned
		}

		public override bool OnMouseUp(MouseState in_state)
		{
			if (operator_active && !IsMouseTriggered(in_state))
				operator_active = false;

			return false; //not owned, or it output weird crash behvior
		}

		public override bool OnMouseMove(MouseState in_state)
		{
			if (IsMouseTriggered(in_state))
			{
				operator_active = true;

				KeyPath path = new KeyPath(in_state.GetEventPath());
				return PanCommon(in_state.GetLocation(), path);
			}

			return false;
		}

		public override bool OnTouchDown(TouchState in_state)
		{
			Touch[] touches = in_state.GetActiveEvent().Touches;
			if (touches.Length == 0)
				return false;

			//only track one mouse event for now
			if (tracked_touch_ID == -1)
			{
				tracked_touch_ID = touches[0].ID;
				// A double tap still claims the touch ID but records no start point.
				if (touches[0].TapCount.ToUInt32() != 1) //automatically detect double-taps
					return false;

				KeyPath path = new KeyPath(in_state.GetEventPath());
				path.ConvertCoordinate(Coordinate.Space.Window, touches[0].Location, Coordinate.Space.World, out start);

				return true;
			}

			return false;
		}

		public override bool OnTouchUp(TouchState in_state)
		{
			Touch[] touches = in_state.GetActiveEvent().Touches;
			// Releases tracking only when the tracked touch ends; other touches are ignored.
			for (int i=0, l=touches.Length; i<l && tracked_touch_ID > -1; ++i)
			{
				if (touches[i].ID == tracked_touch_ID)
				{
					tracked_touch_ID = -1;
					return true;
				}
			}

			return false;
		}

		public override bool OnTouchMove(TouchState in_state)
		{
			//interact with the same event we started with
			Touch[] touches = in_state.GetActiveEvent().Touches;
			if (tracked_touch_ID == -1 || touches.Length == 0)
				return false;

			bool found = false;
			Touch curTouch = touches[0];
			for (int i=0, l=touches.Length; i<l; ++i)
			{
				if (touches[i].ID == tracked_touch_ID)
				{
					curTouch = touches[i];
					found = true;
					break;
				}
			}
			if (!found)
				return false;

			//pan
			KeyPath path = new KeyPath(in_state.GetEventPath());
			return PanCommon(curTouch.Location, path);
		}

		private bool PanCommon(WindowPoint in_loc, KeyPath in_key_path)
		{
			Point np;
			in_key_path.ConvertCoordinate(Coordinate.Space.Window, in_loc, Coordinate.Space.World, out np); //not WindowPixel, or the model will change size

			//add the difference to the camera
			Vector delta = np - start; //This isn't the cameras delta. It is the model's delta, reversed
			Point p;

			CameraKit cameraKit;
			GetAttachedView().GetSegmentKey().ShowCamera(out cameraKit);
			cameraKit.ShowPosition(out p);
			cameraKit.SetPosition(p - delta);
			cameraKit.ShowTarget(out p);
			cameraKit.SetTarget(p - delta);

			GetAttachedView().GetSegmentKey().SetCamera(cameraKit);

			// Preselection highlighting in world space appears only after this camera event.
			Database.GetEventDispatcher().InjectEvent(new CameraChangedEvent(GetAttachedView())); //this is required for worldspace preselection glint to show up
			GetAttachedView().Update();

			return true;
		}
	};
}
