using HPS;
using System;
using System.Threading;

namespace Assemble.Desktop.ViewerControl.CameraOperators
{
	//A CameraOperator that rotates the camera around the center of the scene.
	internal class orbitOperator : Operator
	{
		private HoopsViewControl _viewer;

		//Camera
		private bool operator_active = false;
		private WindowKey windowKey;
		private KeyPath keyPath;
		private Point initialPosition;
		private Point movePosition;
		/// <summary>
		/// NaN marks "no picked point"; RotateCamera then orbits around the camera target.
		/// </summary>
		private Point orbitPosition = new WorldPoint(float.NaN, float.NaN, float.NaN);
		private float degreesPerPixel = 0.5f;

		//walking
		private float walkSpeed = 1;
		private bool isWalking = false;
		private Timer walkTimer = null;
		private System.DateTime time = DateTime.Now;
		private TimeSpan timeDelta = TimeSpan.Zero;
		private int fps = 30;
		

		public orbitOperator(HoopsViewControl viewer, MouseButtons in_mouse_trigger, ModifierKeys in_modifier_trigger)
		: base(in_mouse_trigger, in_modifier_trigger)
		{
			_viewer = viewer;
			// Created stopped; Change starts and stops it. Callbacks run on a thread-pool thread.
			walkTimer = new System.Threading.Timer(onTick, this, Timeout.Infinite, Timeout.Infinite);
		}

		public override string GetName()
		{
			return "orbitOperator";
		}

		private void setWalkSpeed()
		{
			//https://techdocs.techsoft3d.com/hps/latest/toolkit/kits/guide/camera/camera.html
			//https://techdocs.techsoft3d.com/hps/latest/toolkit/kits/reference/cameraoperators/operator.html

			//Boundings are used to determine the proper camera walk speed
			View viewA = base.GetAttachedView();
			SegmentKey segKeyA = viewA.GetSegmentKey();
			BoundingKit boundA = new BoundingKit();
			SimpleSphere sphereA = new SimpleSphere();
			SimpleCuboid cuboidA = new SimpleCuboid();

			segKeyA.ShowBounding(out boundA);
			boundA.ShowVolume(out sphereA, out cuboidA);

			//arbitrarily making the walk speed a 10th of the larger bounding dimension, scaled oddly
			walkSpeed = (float)(System.Math.Max(System.Math.Max(cuboidA.max.x - cuboidA.min.x, cuboidA.max.y - cuboidA.min.y), cuboidA.max.z - cuboidA.min.z) / 10.0);
		}

		/// <summary>
		/// Stops the timer first so a slow tick cannot overlap the next; it is rearmed at the end
		/// only while the operator is active.
		/// </summary>
		private void onTick(Object myObject)
		{
			walkTimer.Change(Timeout.Infinite, Timeout.Infinite);

			View viewA = base.GetAttachedView();
			SegmentKey segKeyA = viewA.GetSegmentKey();

			//there's a camera to mess with
			CameraKit cm;
			segKeyA.ShowCamera(out cm);

			//convert pixel position to camera walk directions
			float halfwindow = 25.0f;//In pixels
			float walkSpeedScalar = 30.0f;//Arbitrary

			//delta is the normalized vector from initial position to where the mouse is now
			Vector delta = movePosition - initialPosition;
			// Pointer offset scaled so 25 pixels from the press point counts as 1.0; larger
			// offsets go above 1.
			Vector magnitude = new Vector(Math.Abs(delta.x) / halfwindow, Math.Abs(delta.y) / halfwindow, 0);

			//'equivalize' timer tick intervals
			timeDelta = DateTime.Now - time;
			// Seconds since the last tick, so speed does not depend on how often the timer fires.
			float seconds = (float)timeDelta.TotalMilliseconds/1000.0f;
			float tickWalkSpeed = walkSpeed * seconds;
			float tickWalkSpin = walkSpeedScalar * seconds * magnitude.x * 0.25f;//idk why 0.25

			//camera data for later calculations
			Point position = new Point(); cm.ShowPosition(out position);
			Point positionTmp = new Point(); cm.ShowPosition(out positionTmp);
			Point target = new Point(); cm.ShowTarget(out target);
			Vector upVector = new Vector(); cm.ShowUpVector(out upVector);

			//create a WALK vector, zero Z to make it always walk on the XY plane
			Vector walk = (target - positionTmp).Normalize(false);
			// Zeroing z keeps the walk on the XY plane; walk is not renormalised, so a steeper
			// camera walks slower.
			walk.z = 0;
			float boundaryWalk = tickWalkSpeed * magnitude.y;

			//SPIN
			if (delta.x != 0)
			{
				if (delta.x > 0)
				{
					// Spin pivots about the camera's own position, so the camera turns in place
					// rather than circling the model.
					cm = orbitAroundPoint(-tickWalkSpin, positionTmp, cm);
				}
				else if (delta.x < 0)
				{
					cm = orbitAroundPoint(tickWalkSpin, positionTmp, cm);
				}
				cm.ShowTarget(out target);
			}

			//WALK
			if (delta.y != 0)
			{
				//walk backward
				if (delta.y < 0)
				{
					position.x += walk.x * boundaryWalk;
					position.y += walk.y * boundaryWalk;
					position.z += walk.z * boundaryWalk;
					target.x += walk.x * boundaryWalk;
					target.y += walk.y * boundaryWalk;
					target.z += walk.z * boundaryWalk;
				}
				//walk forward
				else if (delta.y > 0)
				{
					position.x += walk.x * -boundaryWalk;
					position.y += walk.y * -boundaryWalk;
					position.z += walk.z * -boundaryWalk;
					target.x += walk.x * -boundaryWalk;
					target.y += walk.y * -boundaryWalk;
					target.z += walk.z * -boundaryWalk;
				}
			}

			cm.SetPosition(position);
			cm.SetTarget(target);
			segKeyA.SetCamera(cm);

			viewA.Update();
			// Taken after the update, so the next tick's delta includes the time spent rendering
			// this one.
			time = DateTime.Now;//measured at the end because the spinning and walking and delta.y...

			//polling rate independent and timer duration independent hopefully
			//https://techdocs.techsoft3d.com/hps/latest/toolkit/kits/guide/source-views.html
			//https://techdocs.techsoft3d.com/hps/latest/toolkit/kits/guide/source-views/interactivity.html#view-embedded-timers
			if (operator_active)
				walkTimer.Change(0, 250 / fps);
		}

		/// <summary>
		/// Moves the pivot to the origin, rotates about world Z by the given degrees, then moves
		/// back.
		/// </summary>
		private HPS.CameraKit orbitAroundPoint(float degrees, HPS.Point point, HPS.CameraKit camera)
		{		
			HPS.Point position = new HPS.Point();
			HPS.Point target = new HPS.Point();
			HPS.Vector upVector = new HPS.Vector();
			camera.ShowPosition(out position);
			camera.ShowTarget(out target);
			camera.ShowUpVector(out upVector);

			//Orbit the camera position and target around the provided point by the given degrees
			position.x -= point.x;
			position.y -= point.y;
			position.z -= point.z;
			target.x -= point.x;
			target.y -= point.y;
			target.z -= point.z;

			//WORLD Origin
			Vector axis = new Vector(0.0f, 0.0f, 1.0f);
			HPS.MatrixKit matrix = HPS.MatrixKit.GetDefault();
			matrix = matrix.RotateOffAxis(axis, degrees);
			position = matrix.Transform(position);
			target = matrix.Transform(target);
			upVector = matrix.Transform(upVector).Normalize(false);

			position.x += point.x;
			position.y += point.y;
			position.z += point.z;
			target.x += point.x;
			target.y += point.y;
			target.z += point.z;
			camera.SetPosition(position);
			camera.SetTarget(target);
			camera.SetUpVector(upVector);
			

			return camera;
		}

		private void stopWalking()
		{
			walkTimer.Change(Timeout.Infinite, Timeout.Infinite);
			isWalking = false;
		}

		public override bool OnMouseDown(MouseState in_state)
		{
			//Using Left-mouse-down for spin,  and Ctrl-left-mouse-down for walk
			if (in_state.GetModifierKeys().Shift()) //shift-left-mouse is what ZoomWindowOperator wants to catch
				return false;

			if (IsMouseTriggered(in_state))
			{
				if (in_state.GetModifierKeys().Control())//walk
				{
					keyPath = new KeyPath(in_state.GetEventPath());
					keyPath.ConvertCoordinate(Coordinate.Space.Window, in_state.GetLocation(), Coordinate.Space.WindowPixel, out initialPosition);
					setWalkSpeed();
				}
				else //spin
				{
					//To find the 3d point to spin about, conduct a selection at the current point
					windowKey = in_state.GetEventSource();
					keyPath = new KeyPath(in_state.GetEventPath());
					_viewer.SetKeyPath(keyPath);
					windowKey.GetSelectionOptionsControl().SetAlgorithm(Selection.Algorithm.Visual);
					windowKey.GetSelectionOptionsControl().SetLevel(Selection.Level.Entity);
					//Keep track of where we are now
					keyPath.ConvertCoordinate(Coordinate.Space.Window, in_state.GetLocation(), Coordinate.Space.WindowPixel, out initialPosition);
					movePosition = new Point(initialPosition);

					SelectionOptionsKit selectionOptions = new SelectionOptionsKit();
					selectionOptions.SetProximity(0.01f);
					WindowPoint outWinPoint = in_state.GetLocation();
					SelectionResults results = new SelectionResults();
					// A hit sets the orbit point under the cursor; a miss resets it to NaN so the
					// target is used.
					ulong selectResult = windowKey.GetSelectionControl().SelectByPoint(outWinPoint, selectionOptions, out results);

					if (selectResult != 0)
					{
						SelectionItem firstSelection = results.GetIterator().GetItem(); //the nearby SelectionItem's
						WorldPoint p = new WorldPoint();

						if (firstSelection.ShowSelectionPosition(out p))
						{
							//Make the center of rotation be under the point we are dragging on
							orbitPosition.x = p.x;
							orbitPosition.y = p.y;
							orbitPosition.z = p.z;
						}
					}
					else
					{
						orbitPosition.x = float.NaN;
						orbitPosition.y = float.NaN;
						orbitPosition.z = float.NaN;
					}
				}
			}

			// Returns false so later operators still see the press.
			return false; //granting the mouse down to the next operator
		}

		public override bool OnMouseUp(MouseState in_state)
		{
			if (operator_active && !IsMouseTriggered(in_state))
			{
				stopWalking();
				operator_active = false;

				return true;
			}

			return false;
		}

		//Rotate the camera
		public override bool OnMouseMove(MouseState in_state)
		{
			if (in_state.GetModifierKeys().Shift())
				return false;

			if (IsMouseTriggered(in_state))
			{
				//Check if it's time to walk - CTRL + Down while moving is implied
				if (in_state.GetModifierKeys().Control())//Walking
				{
					operator_active = true;
					keyPath.ConvertCoordinate(Coordinate.Space.Window, in_state.GetLocation(), Coordinate.Space.WindowPixel, out movePosition);

					if (isWalking == false)
					{
						time = DateTime.Now;//reset walk time
						isWalking = true;
						walkTimer.Change(0, 250 / fps);
					}
				}
				else //spinning
				{
					operator_active = true;
					Point prev = new Point(movePosition);
					keyPath.ConvertCoordinate(Coordinate.Space.Window, in_state.GetLocation(), Coordinate.Space.WindowPixel, out movePosition);
					Point delta = new Point(movePosition.x - prev.x, movePosition.y - prev.y, 0);
					// Half a degree per pixel; horizontal motion is negated so dragging right
					// turns the view the other way.
					Point turnTilt = new Point(-delta.x * degreesPerPixel, delta.y * degreesPerPixel, 0);
					RotateCamera(turnTilt, orbitPosition, initialPosition);
					GetAttachedView().Update();
				}

				return true;
			}

			return false;
		}

		/// <summary>
		/// Rotates about world Z by turnTilt.x, then about the screen's horizontal axis by
		/// turnTilt.y, both around the given pivot.
		/// </summary>
		private void RotateCamera(Point turnTilt, Point pivot, Point initialPosition)
		{
			View viewA = base.GetAttachedView();
			SegmentKey segKeyA = viewA.GetSegmentKey();

			//there's a camera to mess with
			CameraKit cm;
			segKeyA.ShowCamera(out cm);

			//put rotation at origin 
			Point position = new Point(); cm.ShowPosition(out position);
			Point target = new Point(); cm.ShowTarget(out target);

			// Writes the target into the caller's point, so orbitPosition itself takes the target
			// value and stays so until the next press.
			if (float.IsNaN(pivot.x)) //if the orbit point was NaN
			{//it was invalid, so don't orbit around that point, orbit around the target instead. Do this manually, < 12 API has this logic in SetCenterOfTrackball
				pivot.x = target.x;
				pivot.y = target.y;
				pivot.z = target.z;
			}

			position.x -= pivot.x;
			position.y -= pivot.y;
			position.z -= pivot.z;
			target.x -= pivot.x;
			target.y -= pivot.y;
			target.z -= pivot.z;

			Vector upVector = new Vector(); cm.ShowUpVector(out upVector);
			Vector normal = (target - position).Normalize(false);
			Vector x_axis = upVector.Cross(normal).Normalize(false);

			//SPIN left right
			Vector axis = new Vector(0.0f, 0.0f, 1.0f);//z
			HPS.MatrixKit matrixKit = HPS.MatrixKit.GetDefault();
			matrixKit = matrixKit.RotateOffAxis(axis, turnTilt.x);
			position = matrixKit.Transform(position);
			target = matrixKit.Transform(target);
			upVector = matrixKit.Transform(upVector).Normalize(false);

			position.x += pivot.x;
			position.y += pivot.y;
			position.z += pivot.z;
			target.x += pivot.x;
			target.y += pivot.y;
			target.z += pivot.z;
			cm.SetPosition(position);
			cm.SetTarget(target);
			cm.SetUpVector(upVector);
			segKeyA.SetCamera(cm);

			position.x -= pivot.x;
			position.y -= pivot.y;
			position.z -= pivot.z;
			target.x -= pivot.x;
			target.y -= pivot.y;
			target.z -= pivot.z;

			//TILT up down
			PixelPoint origin = new PixelPoint(0f, 0f);
			Point op = new Point();
			keyPath.ConvertCoordinate(Coordinate.Space.WindowPixel, origin, Coordinate.Space.World, out op);

			PixelPoint origin2 = new PixelPoint(10f, 0f);
			Point op2 = new Point();
			keyPath.ConvertCoordinate(Coordinate.Space.WindowPixel, origin2, Coordinate.Space.World, out op2);

			// Two pixels 10 apart on one row give a world vector along the screen's horizontal,
			// used as the tilt axis.
			axis = op - op2;
			matrixKit = HPS.MatrixKit.GetDefault();
			matrixKit = matrixKit.RotateOffAxis(axis, turnTilt.y);
			position = matrixKit.Transform(position);
			target = matrixKit.Transform(target);
			upVector = matrixKit.Transform(upVector).Normalize(false);

			// The tilt is dropped if the up vector would point below the XY plane, which stops the
			// camera flipping over the top; the spin is already applied.
			if (upVector.z >= -1e-05)
			{
				position.x += pivot.x;
				position.y += pivot.y;
				position.z += pivot.z;
				target.x += pivot.x;
				target.y += pivot.y;
				target.z += pivot.z;
				cm.SetPosition(position);
				cm.SetTarget(target);
				cm.SetUpVector(upVector);
				segKeyA.SetCamera(cm);
			}

			Database.GetEventDispatcher().InjectEvent(new CameraChangedEvent(GetAttachedView()));
		}
	};
}
