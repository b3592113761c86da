using UnityEngine;

namespace FaceGym
{
    /// <summary>
    /// A hand-held item that handles touchpad presses while it is shown, the way
    /// ResetMirrorPosition listens to the grip.
    /// </summary>
    public abstract class TouchpadItem : MonoBehaviour
    {
        protected PropertyManager pm { get { return PropertyManager.instance; } }

        protected virtual void OnEnable()
        {
            pm.controllerInputManager.DetectHand(() =>
            {
                pm.controllerInputManager.InputInfos[InputType.TouchpadClick].Actions[KeyType.PressDown] += HandleTouchpad;
            });
        }

        private void OnDisable()
        {
            if (pm != null)
            {
                pm.controllerInputManager.InputInfos[InputType.TouchpadClick].Actions[KeyType.PressDown] -= HandleTouchpad;
            }
        }

        protected abstract void HandleTouchpad(Vector2 axis);
    }
}
