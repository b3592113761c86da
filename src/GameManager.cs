/*
 * Sets the scene's startup state in Awake: controller text hidden, a 90 frame-per-second target,
 * the mirror and its light-bulb ring off, and hand-held items disabled. Also holds the pause flag
 * and score.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FaceGym
{
    public class GameManager : MonoBehaviour
    {
        private PropertyManager pm => PropertyManager.instance;

        public bool enableGameStages;
        public bool enableEyeBoundVisualizer;

        public bool isGamePaused;

        public float score;

        private void Awake()
        {
            pm.controllerTextManager.HideControllerText(ControllerTextType.All);
            Application.targetFrameRate = 90;
            pm.mirror.gameObject.SetActive(false);
            pm.mirror.lightBulbRing.SetActive(false);
            pm.handHeldItemManager.DisableAllHandHeldItems();
        }

        public void PauseGame()
        {
            // Paused exactly while the push-button generator is visible.
            isGamePaused = pm.pushButtonGenerator.isVisible;
        }
    }
}
