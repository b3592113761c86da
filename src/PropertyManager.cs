/*
 * Other scripts reach the managers, colours and attach points through instance instead of holding
 * their own references. Nothing here assigns the manager and attach-point fields, so they hold
 * whatever the scene's object was given. A script that reads instance when the scene has no
 * PropertyManager gets null.
 */
using System.Collections.Generic;
using UnityEngine;

namespace FaceGym
{
    /// <summary>
    /// The scene's shared parts and colours, reached by every script through instance.
    /// </summary>
    public class PropertyManager : MonoBehaviour
    {
        /// <summary>
        /// Cached once found. Unity's overloaded == treats a destroyed manager as null, so after it
        /// is destroyed the next read searches the scene again.
        /// </summary>
        private static PropertyManager MyMgr = null; // the Singleton

        /// <summary>
        /// Found lazily in the scene; null if none exists.
        /// </summary>
        public static PropertyManager instance
        {
            get
            {
                if (MyMgr == null)
                {
                    // A null result is stored but still tests as null, so while no manager exists
                    // every read repeats the scene search.
                    MyMgr = Object.FindObjectOfType<PropertyManager>();
                }
                return MyMgr;
            }
        }

        /// <summary>
        /// An instance field built in code, so each manager starts with these four colours and any
        /// script may change them at run time.
        /// </summary>
        public Dictionary<ColorIndex, Color> Colors = new Dictionary<ColorIndex, Color>()
        {
            { ColorIndex.Available, Color.green },
            { ColorIndex.Disabled, Color.grey },
            { ColorIndex.Warning, Color.red },
            { ColorIndex.LightBulb, Color.yellow },
        };

        public GameManager gameManager;
        public StageManager stageManager;
        public AvatarManager avatarManager;
        public FaceballProperty faceballProperty;
        public PushButtonGenerator pushButtonGenerator;
        public HintManager hintManager;
        public SoundManager soundManager;
        public EyeInteraction eyeInteraction;
        public LipInteraction lipInteraction;
        public EyeBoundVisualizer eyeBoundVisualizer;
        public ControllerTextManager controllerTextManager;
        /// <summary>
        /// TouchpadItem subscribes to and unsubscribes from the touchpad through this field.
        /// </summary>
        public InputManager controllerInputManager;
        public HandHeldItemManager handHeldItemManager;
        public Mirror mirror;

        public GameObject AttachPoint_Head;
        public GameObject AttachPoint_HeadForward;
        public GameObject AttachPoint_Hand;
    }
}
