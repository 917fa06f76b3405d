/*
 * Extends the rectangle-drawing operator so that finishing a rectangle with the mouse or by touch
 * selects what lies in it. The constructor builds the selection options once and reuses them on
 * every selection: analytic, segment-level, no practical cap on related items and no sorting.
 * SelectCommon clears the drawn rectangle, selects by area and, when InsideSelectionOnly is set,
 * removes items crossed by the outline. The remaining results go with the modifier flags to
 * HighlightWindowSelection.
 */
namespace Assemble.Desktop.ViewerControl.CameraOperators
{
    class windowSelectionOperator : constructRectangleOperator
    {
        HoopsViewControl _viewer;
        HPS.SelectionOptionsKit selectionOptions;

        public windowSelectionOperator(HoopsViewControl viewer, HPS.MouseButtons in_mouse_trigger, HPS.ModifierKeys in_modifier_trigger, bool drawFaces = false)
             : base(in_mouse_trigger, in_modifier_trigger, drawFaces)
        {
            _viewer = viewer;

            selectionOptions = new HPS.SelectionOptionsKit();
            // A related limit of int.MaxValue allows every item in the area to be returned, not
            // only the nearest.
            selectionOptions.SetRelatedLimit(int.MaxValue).SetLevel(HPS.Selection.Level.Segment).SetSorting(false);
            selectionOptions.SetAlgorithm(HPS.Selection.Algorithm.Analytic);
        }

        public override string GetName() { return "windowSelectionOperator"; }

        public override void OnViewAttached() { base.OnViewAttached(); }

        public override bool OnMouseUp(HPS.MouseState in_state)
        {
            // The base returns false when no rectangle gesture finished, and then nothing is
            // selected.
            if (!base.OnMouseUp(in_state)) return false;
            HPS.WindowKey window = in_state.GetEventSource();

            return SelectCommon(window, in_state.GetModifierKeys());
        }

        public override bool OnTouchUp(HPS.TouchState in_state)
        {
            if (!base.OnTouchUp(in_state)) return false;
            HPS.WindowKey window = in_state.GetEventSource();

            return SelectCommon(window, in_state.GetModifierKeys());
        }

        bool SelectCommon(HPS.WindowKey in_window, HPS.ModifierKeys in_modifiers)
        {
            // An invalid rectangle returns false, so the release is not treated as handled.
            if (IsRectangleValid())
            {
                // Cleared before selecting, so the overlay is removed even if the selection
                // throws.
                ClearRectangle();

                try
                {
                    bool bControl = in_modifiers.Control();
                    bool bShift = in_modifiers.Shift();

                    HPS.SelectionResults selectionResults = new HPS.SelectionResults();
                    ulong selected_count = in_window.GetSelectionControl().SelectByArea(GetRectangle(), selectionOptions, out selectionResults);
                    if (InsideSelectionOnly)
                    {
                        HPS.SelectionResults lasso_results_collector = new HPS.SelectionResults();
                        // The line through the outline points hits items that cross the
                        // rectangle's edges. Subtracting them leaves only items wholly inside.
                        ulong lasso_count = in_window.GetSelectionControl().SelectByLine(GetPoints(), selectionOptions, out lasso_results_collector);
                        selectionResults.Difference(lasso_results_collector);
                        // The count is read again because the Difference call shrank the result
                        // set.
                        selected_count = selectionResults.GetCount();
                    }
                    _viewer.HighlightWindowSelection(bShift, bControl, selectionResults);
                }
                catch (HPS.InvalidObjectException)
                { }

                // Returns true even when InvalidObjectException was caught, because the rectangle
                // itself was valid.
                return true;
            }
            else
                return false;
        }
    }
}
