using System;
using System.Collections.Generic;
using UnityEngine;

namespace FaceGym
{
    /// <summary>
    /// Keeps the user's avatar: an instance of one of the prefabs, placed on this object.
    /// </summary>
    public class AvatarManager : MonoBehaviour
    {
        [Serializable]
        public class EyeLidMapInfo
        {
            public Vector2 Axis;
        }

        public List<Avatar> AvatarPrefabs;
        public int currentAvatarIndex;
        public Avatar currentAvatar { get; private set; }

        /// <summary>
        /// One entry per MyEyeDirection, in enum order.
        /// </summary>
        public List<EyeLidMapInfo> EyeLidMapInfos_L;
        public List<EyeLidMapInfo> EyeLidMapInfos_R;

        private void Awake()
        {
            ChangeAvatar(currentAvatarIndex);
        }

        /// <summary>
        /// The new avatar takes the old one's place and is driven from the next frame on.
        /// </summary>
        public void ChangeAvatar(int index)
        {
            if (currentAvatar != null)
                Destroy(currentAvatar.gameObject);
            currentAvatarIndex = index;
            currentAvatar = Instantiate(AvatarPrefabs[index], transform);
        }
    }
}
