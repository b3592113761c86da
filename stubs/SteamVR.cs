// Stand-in for SteamVR's input actions and its interaction system's player and hands, written for
// this project: not SteamVR. The buttons, the touchpad and the hands' tracking are set through
// Controller by the example and the tests; input is applied at the start of each frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Valve.VR
{
    public enum SteamVR_Input_Sources { Any, LeftHand, RightHand }

    public class SteamVR_Action_In
    {
        public readonly string name;
        protected SteamVR_Action_In(string name) => this.name = name;
    }

    public class SteamVR_Action_Boolean : SteamVR_Action_In
    {
        internal bool state, pending, stateDown, stateUp;
        internal readonly List<Action<SteamVR_Action_In>> changeListeners = new List<Action<SteamVR_Action_In>>();
        internal readonly List<Action<SteamVR_Action_In>> updateListeners = new List<Action<SteamVR_Action_In>>();

        internal SteamVR_Action_Boolean(string name) : base(name) { }

        /// <summary>
        /// The source is ignored, so both hands read one shared state. In SteamVR, each input
        /// source reports its own state.
        /// </summary>
        public bool GetStateDown(SteamVR_Input_Sources source) => stateDown;
        public bool GetStateUp(SteamVR_Input_Sources source) => stateUp;

        /// <summary>
        /// The source is ignored here as well, so a listener added for one hand also fires for a
        /// press from the other.
        /// </summary>
        public void AddOnChangeListener(Action<SteamVR_Action_In> listener, SteamVR_Input_Sources source)
            => changeListeners.Add(listener);
        public void AddOnUpdateListener(Action<SteamVR_Action_In> listener, SteamVR_Input_Sources source)
            => updateListeners.Add(listener);
    }

    public class SteamVR_Action_Vector2 : SteamVR_Action_In
    {
        internal Vector2 axis;

        internal SteamVR_Action_Vector2(string name) : base(name) { }

        /// <summary>
        /// The axis likewise ignores the source and returns the one value set through
        /// Controller.SetAxis.
        /// </summary>
        public Vector2 GetAxis(SteamVR_Input_Sources source) => axis;
    }

    /// <summary>The stand-in controller: named buttons and axes, and which hands are tracked.</summary>
    public static class Controller
    {
        static readonly Dictionary<string, SteamVR_Action_Boolean> buttons = new Dictionary<string, SteamVR_Action_Boolean>();
        static readonly Dictionary<string, SteamVR_Action_Vector2> axes = new Dictionary<string, SteamVR_Action_Vector2>();

        static Controller() => EngineLoop.BeforeUpdate += ApplyInput;

        public static SteamVR_Action_Boolean Button(string name)
        {
            if (!buttons.TryGetValue(name, out var button))
                buttons[name] = button = new SteamVR_Action_Boolean(name);
            return button;
        }

        public static SteamVR_Action_Vector2 Axis(string name)
        {
            if (!axes.TryGetValue(name, out var axis))
                axes[name] = axis = new SteamVR_Action_Vector2(name);
            return axis;
        }

        /// <summary>Held from the next frame on, until Release.</summary>
        public static void Press(string button) => Button(button).pending = true;
        public static void Release(string button) => Button(button).pending = false;
        public static void SetAxis(string axis, Vector2 value) => Axis(axis).axis = value;

        public static void SetPoseValid(SteamVR_Input_Sources hand, bool valid)
            => InteractionSystem.Player.instance.GetHand(hand == SteamVR_Input_Sources.LeftHand ? 0 : 1).isPoseValid = valid;

        /// <summary>Forgets the buttons, their listeners and the hands' tracking.</summary>
        public static void Reset()
        {
            buttons.Clear();
            axes.Clear();
            InteractionSystem.Player.instance = new InteractionSystem.Player();
        }

        static void ApplyInput()
        {
            foreach (var button in new List<SteamVR_Action_Boolean>(buttons.Values))
            {
                button.stateDown = button.pending && !button.state;
                button.stateUp = !button.pending && button.state;
                button.state = button.pending;
                if (button.stateDown || button.stateUp)
                    foreach (var listener in button.changeListeners.ToArray()) listener(button);
                foreach (var listener in button.updateListeners.ToArray()) listener(button);
            }
        }
    }
}

namespace Valve.VR.InteractionSystem
{
    public class Hand
    {
        public bool isPoseValid;
        public SteamVR_Input_Sources handType;
    }

    public class Player
    {
        public static Player instance = new Player();
        readonly Hand[] hands =
        {
            new Hand { handType = SteamVR_Input_Sources.LeftHand },
            new Hand { handType = SteamVR_Input_Sources.RightHand }
        };

        public Hand GetHand(int index) => hands[index];
    }
}
