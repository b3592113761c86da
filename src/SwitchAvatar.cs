using UnityEngine;

namespace FaceGym
{
    /// <summary>
    /// While this hand-held item is shown, touchpad Left / Right changes to the previous / next
    /// avatar, wrapping around.
    /// </summary>
    public class SwitchAvatar : TouchpadItem
    {
        protected override void HandleTouchpad(Vector2 axis)
        {
            int count = pm.avatarManager.AvatarPrefabs.Count;
            TouchpadDirection direction = InputManager.GetTouchpadDirection(axis, false);
            if (direction == TouchpadDirection.Left)
                pm.avatarManager.ChangeAvatar((pm.avatarManager.currentAvatarIndex + count - 1) % count);
            else if (direction == TouchpadDirection.Right)
                pm.avatarManager.ChangeAvatar((pm.avatarManager.currentAvatarIndex + 1) % count);
        }
    }
}
