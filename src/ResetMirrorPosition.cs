/*
 * Lets a grip press move the mirror back in front of the head while this component is enabled. On
 * enable it asks the controller input manager to detect a hand and, in that callback, adds its
 * grip handler. On disable the handler is removed.
 */
using UnityEngine;

namespace FaceGym
{
    public class ResetMirrorPosition : MonoBehaviour
    {
        PropertyManager pm { get { return PropertyManager.instance; } }


        private void OnEnable()
        {
            pm.controllerInputManager.DetectHand(() =>
            {
                pm.controllerInputManager.InputInfos[InputType.GripClick].Actions[KeyType.Press] += HandleGrip;
            });
        }
        private void OnDisable()
        {
            // Skips the unsubscription when the property manager is already gone.
            if (pm != null)
            {
                pm.controllerInputManager.InputInfos[InputType.GripClick].Actions[KeyType.Press] -= HandleGrip;
            }
        }

        private void HandleGrip(Vector2 axis)
        {
            pm.mirror.ResetMirrorPosition();
        }
    }
}
