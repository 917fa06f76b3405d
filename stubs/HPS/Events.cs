// Stand-in for the 3D renderer toolkit (namespace HPS), which can't be had here: only the members the
// viewer's code calls, written from those callers. It draws nothing; World refuses every licence key.
// This file: the world, the database, events and their dispatcher, operators and input states.
using System;
using System.Collections.Generic;
using System.Linq;

namespace HPS
{
    public class InvalidLicenseException : Exception
    {
        public InvalidLicenseException(string message) : base(message) { }
    }

    public class InvalidObjectException : Exception
    {
        public InvalidObjectException(string message) : base(message) { }
    }

    /// <summary>
    /// Starts the toolkit with a licence key. This stand-in has no renderer to license: it refuses
    /// every key, as the toolkit refuses an invalid one.
    /// </summary>
    public class World
    {
        private string resourceDirectory;

        public World(string in_license)
        {
            throw new InvalidLicenseException("The 3D renderer refused the licence key; the 3D view is not available.");
        }

        public World SetPublishResourceDirectory(string in_directory)
        {
            resourceDirectory = in_directory;
            return this;
        }
    }

    public static class Database
    {
        private static readonly EventDispatcher dispatcher = new EventDispatcher();

        public static PortfolioKey CreatePortfolio()
        {
            return new PortfolioKey();
        }

        public static EventDispatcher GetEventDispatcher()
        {
            return dispatcher;
        }
    }

    public class Event { }

    /// <summary>A mouse action in a window: where (window space), and the buttons and keys then held.</summary>
    public class MouseEvent : Event
    {
        public enum Action { ButtonDown, ButtonUp, Move }

        internal readonly WindowKey source;
        internal readonly Action action;
        internal readonly WindowPoint location;
        internal readonly MouseButtons buttons;
        internal readonly ModifierKeys modifiers;

        public MouseEvent(WindowKey in_source, Action in_action, WindowPoint in_location, MouseButtons in_buttons, ModifierKeys in_modifiers)
        {
            source = in_source;
            action = in_action;
            location = in_location;
            buttons = in_buttons;
            modifiers = in_modifiers;
        }
    }

    public class CameraChangedEvent : Event
    {
        private readonly View view;
        public CameraChangedEvent(View in_view) { view = in_view; }
    }

    public class ErrorEvent : Event
    {
        public ErrorEvent(Event in_event) { }
    }

    public class WarningEvent : Event
    {
        public WarningEvent(Event in_event) { }
    }

    public abstract class EventHandler
    {
        public enum HandleResult { Continue }

        public abstract HandleResult Handle(Event in_event);

        /// <summary>Stops the handler from getting events.</summary>
        public void Shutdown()
        {
            Database.GetEventDispatcher().Remove(this);
        }
    }

    /// <summary>
    /// Handles each injected event at once. A mouse event goes to the operators of the view attached
    /// to its window, top first, until one returns true; any other event goes to every handler
    /// subscribed to its type.
    /// </summary>
    public class EventDispatcher
    {
        private readonly List<KeyValuePair<Type, EventHandler>> handlers = new List<KeyValuePair<Type, EventHandler>>();

        public void Subscribe(EventHandler in_handler, Type in_type)
        {
            lock (handlers)
                handlers.Add(new KeyValuePair<Type, EventHandler>(in_type, in_handler));
        }

        internal void Remove(EventHandler in_handler)
        {
            lock (handlers)
                handlers.RemoveAll(h => h.Value == in_handler);
        }

        public void InjectEvent(Event in_event)
        {
            MouseEvent mouse = in_event as MouseEvent;
            if (mouse != null)
            {
                View view = mouse.source.GetAttachedView();
                if (view == null)
                    return;
                MouseState state = new MouseState(mouse);
                foreach (Operator op in view.Operators.ToArray())
                {
                    bool handled = mouse.action == MouseEvent.Action.ButtonDown ? op.OnMouseDown(state)
                        : mouse.action == MouseEvent.Action.ButtonUp ? op.OnMouseUp(state) : op.OnMouseMove(state);
                    if (handled)
                        break;
                }
                return;
            }
            EventHandler[] subscribed;
            lock (handlers)
                subscribed = handlers.Where(h => h.Key.IsInstanceOfType(in_event)).Select(h => h.Value).ToArray();
            foreach (EventHandler h in subscribed)
                h.Handle(in_event);
        }
    }

    public class MouseButtons
    {
        private readonly bool left;
        private readonly bool right;

        public MouseButtons(bool in_left, bool in_right)
        {
            left = in_left;
            right = in_right;
        }

        public bool Left() { return left; }
        public bool Right() { return right; }

        internal bool Holds(MouseButtons in_buttons)
        {
            return (left || !in_buttons.left) && (right || !in_buttons.right);
        }
    }

    public class ModifierKeys
    {
        private readonly bool shift;
        private readonly bool control;

        public ModifierKeys() { }

        public ModifierKeys(bool in_shift, bool in_control)
        {
            shift = in_shift;
            control = in_control;
        }

        public bool Shift() { return shift; }
        public bool Control() { return control; }

        internal bool Holds(ModifierKeys in_keys)
        {
            return (shift || !in_keys.shift) && (control || !in_keys.control);
        }
    }

    public class MouseState
    {
        private readonly MouseEvent mouse;

        internal MouseState(MouseEvent in_event)
        {
            mouse = in_event;
        }

        public WindowPoint GetLocation() { return new WindowPoint(mouse.location); }
        public MouseButtons GetButtons() { return mouse.buttons; }
        public ModifierKeys GetModifierKeys() { return mouse.modifiers; }
        public KeyPath GetEventPath() { return new KeyPath(mouse.source); }
        public WindowKey GetEventSource() { return mouse.source; }
    }

    public class Touch
    {
        public long ID;
        public WindowPoint Location;
        public UIntPtr TapCount;
    }

    public class TouchEvent
    {
        public Touch[] Touches = new Touch[0];
    }

    /// <summary>Touch input to operators. The viewer gives mouse input only, so nothing makes one here.</summary>
    public class TouchState
    {
        private readonly WindowKey source;
        private readonly TouchEvent active;
        private readonly ModifierKeys modifiers;

        internal TouchState(WindowKey in_source, TouchEvent in_active, ModifierKeys in_modifiers)
        {
            source = in_source;
            active = in_active;
            modifiers = in_modifiers;
        }

        public TouchEvent GetActiveEvent() { return active; }
        public Touch[] GetTouches() { return active.Touches; }
        public ModifierKeys GetModifierKeys() { return modifiers; }
        public KeyPath GetEventPath() { return new KeyPath(source); }
        public WindowKey GetEventSource() { return source; }
    }

    /// <summary>
    /// Handles input on the view it is pushed on. Each On* method returns true when it used the
    /// input, so the operators below it do not get it.
    /// </summary>
    public abstract class Operator
    {
        public enum Priority { Low, Default, High }

        private readonly MouseButtons mouseTrigger;
        private readonly ModifierKeys modifierTrigger;
        private View view;

        protected Operator(MouseButtons in_mouse_trigger, ModifierKeys in_modifier_trigger)
        {
            mouseTrigger = in_mouse_trigger;
            modifierTrigger = in_modifier_trigger;
        }

        internal void Attach(View in_view)
        {
            view = in_view;
            OnViewAttached();
        }

        public View GetAttachedView() { return view; }
        public virtual string GetName() { return "Operator"; }
        public virtual void OnViewAttached() { }
        public virtual bool OnMouseDown(MouseState in_state) { return false; }
        public virtual bool OnMouseUp(MouseState in_state) { return false; }
        public virtual bool OnMouseMove(MouseState in_state) { return false; }
        public virtual bool OnTouchDown(TouchState in_state) { return false; }
        public virtual bool OnTouchUp(TouchState in_state) { return false; }
        public virtual bool OnTouchMove(TouchState in_state) { return false; }

        /// <summary>True while the trigger buttons and keys are all held.</summary>
        public bool IsMouseTriggered(MouseState in_state)
        {
            return in_state.GetButtons().Holds(mouseTrigger) && in_state.GetModifierKeys().Holds(modifierTrigger);
        }
    }

    public abstract class SelectOperator : Operator
    {
        protected SelectOperator(MouseButtons in_mouse_trigger, ModifierKeys in_modifier_trigger)
            : base(in_mouse_trigger, in_modifier_trigger) { }
    }
}
