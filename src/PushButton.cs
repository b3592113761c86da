/*
 * A light bulb shown as a button that squashes as it charges, then runs its action and hides
 * itself on reaching full brightness.
 */
using UnityEngine;

namespace FaceGym
{
    public class PushButton : LightBulb
    {
        [SerializeField] GameObject button;
        public System.Action action;


        protected override void UpdateToDo()
        {
            // Example: brightness 0.4 gives a y-scale of 0.6; within 0.01 of full the scale is
            // left alone.
            if (1 - brightness > 0.01)
            {
                button.transform.localScale = new Vector3(1, 1 - brightness, 1);
            }
        }

        protected override void OnDisableToDo()
        {
            button.transform.localScale = new Vector3(1, 1, 1);

        }
        protected override void FullyCharged()
        {
            button.transform.localScale = new Vector3(1, 1, 1);
            action();

            // Deactivation triggers the base OnDisable, resetting brightness so the button starts
            // fresh when shown again.
            gameObject.SetActive(false);
        }
    }
}
