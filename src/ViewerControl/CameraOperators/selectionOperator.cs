/*
 * Turns a left-button click made without dragging into a point selection. OnMouseDown records
 * where the left button went down and arms the operator. OnMouseUp disarms it and acts only if the
 * release lands on that same window point. It then sets the window's options to visual,
 * segment-level selection and picks at that point. The results go with the Shift and Control state
 * to the viewer's Highlight.
 */
using HPS;
using System;

namespace Assemble.Desktop.ViewerControl.CameraOperators
{
    class selectionOperator : SelectOperator
    {
        HoopsViewControl _viewer;
        WindowPoint currentPoint;
        /// <summary>
        /// Set only by a left-button press, so a release counts only after this operator saw the
        /// matching press.
        /// </summary>
        private bool is_active = false;

        public selectionOperator(HoopsViewControl viewer, MouseButtons in_mouse_trigger, ModifierKeys in_modifier_trigger)
            : base(in_mouse_trigger, in_modifier_trigger)
        {
            _viewer = viewer;
        }

        public override string GetName()
        {
            return "selectionOperator";
        }

        public override bool OnMouseDown(MouseState in_state)
        {
            if (in_state.GetButtons().Left())
            {
                currentPoint = new WindowPoint(in_state.GetLocation());
                is_active = true;
            }
            return false;
        }

        public override bool OnMouseUp(MouseState in_state)
        {
            if (is_active)
            {
                // Reset before the location check, so a press that ends in a drag still disarms
                // the operator.
                is_active = false;
                if (currentPoint.Equals(in_state.GetLocation()))
                //returns true if the point equals the location that the mouse was in
                {
                    bool bControl = in_state.GetModifierKeys().Control();
                    bool bShift = in_state.GetModifierKeys().Shift();
                    WindowKey win = in_state.GetEventSource();

                    SelectionOptionsControl optionsControl = win.GetSelectionOptionsControl();
                    // These calls change the window's own selection options, while the kit built
                    // below is passed only to this one pick.
                    optionsControl.SetAlgorithm(Selection.Algorithm.Visual);
                    optionsControl.SetLevel(Selection.Level.Segment);

                    SelectionOptionsKit optionsKit = new SelectionOptionsKit();
                    // A small proximity and limits of 1 keep the pick narrow around the clicked
                    // point.
                    optionsKit.SetProximity(0.01f);
                    optionsKit.SetInternalLimit(1);
                    optionsKit.SetRelatedLimit(1);

                    Point point = (Point)in_state.GetLocation();
                    SelectionResults results = new SelectionResults();

                    ulong selected_count = win.GetSelectionControl().SelectByPoint(point, optionsKit, out results);
                    // The modifier flags are passed through so the viewer decides how the new
                    // results combine with what is already highlighted.
                    _viewer.Highlight(bShift, bControl, results);
                    // True is returned only for a click that ran a selection.
                    return true;
                }
            }
            return false;
        }

        public override bool OnTouchDown(TouchState in_state)
        {
            return false;
        }
    }
}
