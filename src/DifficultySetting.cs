/*
 * Lets the player view and change the shared faceball difficulty. On enable it writes the current
 * value into the label before the base class subscribes the touchpad handler, so the label is
 * right before any press. Each press then moves the stored value by one step and rewrites the
 * label from the stored value.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FaceGym
{
    /// <summary>
    /// While this hand-held item is shown, touchpad Up / Down steps the game's difficulty.
    /// </summary>
    public class DifficultySetting : TouchpadItem
    {
        [SerializeField] private Text difficultyText;

        protected override void OnEnable()
        {
            difficultyText.text = pm.faceballProperty.difficulty.ToString();
            base.OnEnable();
        }

        /// <summary>
        /// Stays within Beginner..Maniac.
        /// </summary>
        protected override void HandleTouchpad(Vector2 axis)
        {
            // Works on the enum's integer, where Beginner is 0 and Maniac is 2: from Standard (1),
            // Up gives 2, and a second Up stays at 2 through Mathf.Min.
            int difficulty = (int)pm.faceballProperty.difficulty;
            TouchpadDirection direction = InputManager.GetTouchpadDirection(axis, false);
            if (direction == TouchpadDirection.Up)
                difficulty = Mathf.Min(difficulty + 1, (int)Difficulty.Maniac);
            else if (direction == TouchpadDirection.Down)
                difficulty = Mathf.Max(difficulty - 1, (int)Difficulty.Beginner);
            // Written back on every press, including Left, Right and Mid, which leave the number
            // unchanged.
            pm.faceballProperty.difficulty = (Difficulty)difficulty;
            difficultyText.text = pm.faceballProperty.difficulty.ToString();
        }
    }
}
