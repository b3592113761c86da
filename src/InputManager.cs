/*
 * Routes SteamVR controller input for the one detected hand to per-button handlers. InputManager
 * waits until a hand has a valid pose, then registers each InputInfo's change and update listeners
 * for that hand. An InputInfo turns presses and releases into PressDown and PressUp calls and
 * repeats Press while the button is held, passing the current touchpad axis. GetTouchpadDirection
 * sorts an axis into a direction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Valve.VR;
using Valve.VR.InteractionSystem;

namespace FaceGym
{
    [Serializable]
    public class InputInfo
    {
        private PropertyManager pm => PropertyManager.instance;

        public delegate void InputDelegate(Vector2 Axis);

        /// <summary>
        /// Handlers are looked up by key type, and entries must be assigned after construction to
        /// have any effect.
        /// </summary>
        public Dictionary<KeyType, InputDelegate> Actions;
        public InputType Type;

        public SteamVR_Action_Boolean Click;
        public SteamVR_Action_Vector2 Axis;

        /// <summary>
        /// These are null, so every key in a new Actions dictionary starts with no handler.
        /// </summary>
        static InputDelegate PressDown = null;
        static InputDelegate PressUp = null;
        static InputDelegate Press = null;

        private bool isDown = false;

        public InputInfo()
        {
            Actions = new Dictionary<KeyType, InputDelegate>();
            Actions.Add(KeyType.PressDown, PressDown);
            Actions.Add(KeyType.PressUp, PressUp);
            Actions.Add(KeyType.Press, Press);
        }

        public void Listener(SteamVR_Action_In actionIn)
        {
            KeyType key = KeyType.None;
            // A state change is either a press or a release, and isDown remembers which one for
            // the per-update Press calls.
            if (Click.GetStateDown(pm.controllerInputManager.hand.handType))
            {
                isDown = true;
                key = KeyType.PressDown;
            }
            else if (Click.GetStateUp(pm.controllerInputManager.hand.handType))
            {
                isDown = false;
                key = KeyType.PressUp;
            }

            Vector2 axis = Vector2.zero;
            if (Axis != null)
                axis = Axis.GetAxis(pm.controllerInputManager.hand.handType);

            // With no axis action, the handler receives (0, 0).
            if (key != KeyType.None && Actions[key] != null)
                Actions[key](axis);
        }

        public void Update(SteamVR_Action_In actionIn)
        {
            Vector2 axis = Vector2.zero;
            if (Axis != null)
                axis = Axis.GetAxis(pm.controllerInputManager.hand.handType);

            // Fires on every update while the button is held down.
            if (Actions[KeyType.Press] != null && isDown)
                Actions[KeyType.Press](axis);
        }
    }

    public class InputManager : MonoBehaviour
    {
        public Hand hand { get; private set; }

        [SerializeField] private List<InputInfo> _InputInfos;
        public Dictionary<InputType, InputInfo> InputInfos = new Dictionary<InputType, InputInfo>();

        private void Awake()
        {
            // List position gives the InputType, so inspector order must follow the enum.
            for (int i = 0; i < _InputInfos.Count; i++)
                InputInfos[(InputType)i] = _InputInfos[i];

            // Listeners are registered only once a hand is found, since they are bound to its hand
            // type.
            DetectHand(() =>
            {
                for (int i = 0; i < _InputInfos.Count; i++)
                {
                    InputInfos[(InputType)i].Click.AddOnChangeListener(InputInfos[(InputType)i].Listener, hand.handType);
                    InputInfos[(InputType)i].Click.AddOnUpdateListener(InputInfos[(InputType)i].Update, hand.handType);
                }
            });
        }

        public void DetectHand(Action done)
        {
            StartCoroutine(_DetectHand(done));
        }

        public IEnumerator _DetectHand(Action done)
        {
            while (hand == null)
            {
                // Both hands are checked each frame, and when both have valid poses the later one
                // wins.
                for (int i = 0; i < 2; i++)
                {
                    if (Player.instance.GetHand(i).isPoseValid)
                        hand = Player.instance.GetHand(i);
                }
                yield return new WaitForEndOfFrame();
            }

            done();
        }

        // -45 <= theta <= 45 : <==>
        //  45 <= theta < 135 : Up
        // 135 <= theta < 225 : <==>
        // 225 <= theta < 315 : Down

        public static TouchpadDirection GetTouchpadDirection(Vector2 axis, bool includeMid)
        {
            float theta;
            TouchpadDirection dir = TouchpadDirection.None;

            // Within 0.5 of the center the result is Mid when includeMid is set, so (0.3, 0.2)
            // gives Mid, or Right without the flag, since atan(0.2/0.3) is about 34 degrees.
            if (includeMid & Vector2.Distance(axis, Vector2.zero) < 0.5f)
                return TouchpadDirection.Mid;
            else if (axis.x == 0)
                theta = axis.y >= 0 ? 90 : -90;
            else
                theta = Mathf.Atan(axis.y / axis.x) * Mathf.Rad2Deg;

            // Atan only yields -90 to 90 degrees, so the sign of x tells opposite sides apart.
            if (axis.x >= 0)
            {
                if (theta >= 45)
                    dir = TouchpadDirection.Up;
                else if ((theta < 45) && (theta > -45))
                    dir = TouchpadDirection.Right;
                else if (theta <= -45)
                    dir = TouchpadDirection.Down;
            }
            else
            {
                // For negative x the angle signs flip, so (-0.3, -0.9) gives about 72 degrees,
                // which is Down.
                if (theta >= 45)
                    dir = TouchpadDirection.Down;
                else if ((theta < 45) && (theta > -45))
                    dir = TouchpadDirection.Left;
                else if (theta <= -45)
                    dir = TouchpadDirection.Up;

            }

            return dir;
        }
    }
}
