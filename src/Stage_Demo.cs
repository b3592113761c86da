/*
 * Runs the free-play mirror stage. StageStart turns on the mirror, face interaction, ambient
 * sound, controller hints and hand-held items, and StageEnd turns each of these back off.
 * InitStage builds two push-button groups once: a main group and a quit-confirm group that swap
 * places on screen. A Menu press shows the buttons and pauses the game. When eye tracking did not
 * succeed, it also toggles a hand-attached laser pointer, and while the pointer is on the trigger
 * no longer switches hand-held items.
 */
using System.Collections.Generic;
using UnityEngine;

namespace FaceGym
{
    public class Stage_Demo : Stage
    {
        /// <summary>
        /// Ambient clip started by EnableInteraction(true) and kept so that the off path stops the
        /// same clip.
        /// </summary>
        private anipalAudioClip sound;
        /// <summary>
        /// Holds a prefab reference until InitStage replaces it with the instantiated copy, and
        /// every later SetActive acts on that copy.
        /// </summary>
        [SerializeField] private GameObject laserPointer;
        private static System.Action cm;

        private List<PushButton> PushButtons = new List<PushButton>();
        private List<PushButton> PushButtons_Confirm = new List<PushButton>();
        /// <summary>
        /// Rebuilt on each StageStart; ToggleLaserPointer reuses it to restore the same items after
        /// the pointer turns off.
        /// </summary>
        private List<HandHeldItemIdx> handHeldItemIdxList;

        public override void StageStart()
        {
            EnableInteraction(true);
        }

        public override void InitStage()
        {
            SetPushButtons();
            if (pm.stageManager.eyeResult != StageManager.AnipalResult.Success)
            {
                laserPointer = GameObject.Instantiate(laserPointer);
                // With worldPositionStays false, the prefab's local offset is kept relative to the
                // hand attach point.
                laserPointer.transform.SetParent(pm.AttachPoint_Hand.transform, false);
                laserPointer.SetActive(false);
            }
        }

        /// <summary>
        /// The controller mode follows the pointer. Pointer on means no hand-held items, no trigger
        /// handler and no trigger hint, and pointer off restores all three, so the handler stays
        /// subscribed once.
        /// </summary>
        private void ToggleLaserPointer()
        {
            laserPointer.SetActive(!laserPointer.activeSelf);
            if (laserPointer.activeSelf)
            {
                pm.handHeldItemManager.DisableAllHandHeldItems();
                var tmpActions = pm.controllerInputManager.InputInfos[InputType.TriggerClick].Actions;
                tmpActions[KeyType.PressDown] -= HandleTriggerClick;
                pm.controllerTextManager.enabled = false;
                pm.controllerTextManager.HideControllerText(ControllerTextType.Trigger);
            }
            else
            {
                // Reads the list built by EnableInteraction(true), so StageStart must have run
                // first.
                pm.handHeldItemManager.EnableHandHeldItems(handHeldItemIdxList.ToArray());
                var tmpActions = pm.controllerInputManager.InputInfos[InputType.TriggerClick].Actions;
                tmpActions[KeyType.PressDown] += HandleTriggerClick;
                pm.controllerTextManager.enabled = true;
                pm.controllerTextManager.ShowControllerText(ControllerTextType.Trigger);
            }
        }
        private void HandleTriggerClick(Vector2 axis)
        {
            pm.handHeldItemManager.SwitchHandHeldItem();
        }

        /// <summary>
        /// Yes quits the application. No and Quit swap which group is showing. Play is added only
        /// when game stages are enabled and moves to the faceball pool stage.
        /// </summary>
        private void SetPushButtons()
        {// Confirm
            PushButtons_Confirm.Add(pm.pushButtonGenerator.CreateButton(PushButtonTextureID.Quit_Yes,
                                                                        () => Application.Quit(),
                                                                        Color.grey, 0.5f));
            PushButtons_Confirm.Add(pm.pushButtonGenerator.CreateButton(PushButtonTextureID.Quit_No,
                                                                        () =>
                                                                        {
                                                                            PushButtons.Show();
                                                                            PushButtons_Confirm.Hide();
                                                                        },
                                                                        Color.red, 1.0f));
            PushButtons_Confirm.Arrange();

            // Main
            if (pm.gameManager.enableGameStages)
            {
                PushButtons.Add(pm.pushButtonGenerator.CreateButton(PushButtonTextureID.Play,
                                                                () => pm.stageManager.ChangeStage(StageIndex.FaceballPool),
                                                                Color.red, 1.0f));
            }
            PushButtons.Add(pm.pushButtonGenerator.CreateButton(PushButtonTextureID.Quit,
                                                                () =>
                                                                {
                                                                    PushButtons_Confirm.Show();
                                                                    PushButtons.Hide();
                                                                },
                                                                Color.grey, 0.5f));
            PushButtons.Arrange();
        }

        private void EnableInteraction(bool on)
        {
            pm.mirror.ShowLightBulbs();
            pm.mirror.gameObject.SetActive(on);
            pm.mirror.lightBulbRing.SetActive(on);
            pm.lipInteraction.enabled = on;
            pm.eyeInteraction.enabled = on;
            if (on)
            {
                // The buttons start hidden, and the first Menu press toggles them visible.
                pm.pushButtonGenerator.SetVisibility(false);
                sound = pm.soundManager.Play("Ambient", 0.5f);
                if (pm.stageManager.eyeResult == StageManager.AnipalResult.Success)
                {
                    pm.controllerTextManager.SetControllerText(ControllerTextType.Menu, "[Menu]\nShow Push Buttons");
                }
                else
                {
                    // The pointer starts hidden with the buttons; a Play by pointer leaves it on
                    // for the game stages' buttons.
                    laserPointer.SetActive(false);
                    // Re-enables the text manager, which ToggleLaserPointer disables while the
                    // pointer is on during an earlier visit.
                    pm.controllerTextManager.enabled = true;
                }
                pm.controllerTextManager.SetControllerText(ControllerTextType.Grip, "[Grip]\nReset Mirror Position");
                pm.controllerTextManager.SetControllerText(ControllerTextType.Trigger, "[Trigger]\nSwitch Hand Held Items");
                // The list is rebuilt in a fixed order with optional entries. With the visualizer
                // and game stages off and lip tracking failed, only HandHeldMirror and
                // SwitchAvatar remain.
                handHeldItemIdxList = new List<HandHeldItemIdx>();
                if (pm.gameManager.enableEyeBoundVisualizer) handHeldItemIdxList.Add(HandHeldItemIdx.EyeBoundVisualizer);
                handHeldItemIdxList.Add(HandHeldItemIdx.HandHeldMirror);
                if (pm.stageManager.lipResult == StageManager.AnipalResult.Success) handHeldItemIdxList.Add(HandHeldItemIdx.LipRenderTexture);
                handHeldItemIdxList.Add(HandHeldItemIdx.SwitchAvatar);
                if (pm.gameManager.enableGameStages) handHeldItemIdxList.Add(HandHeldItemIdx.DifficultySetting);
                pm.handHeldItemManager.EnableHandHeldItems(handHeldItemIdxList.ToArray());
                // Each += here has a matching -= in the off branch, and an extra subscription
                // would run a handler twice per press.
                var tmpActions = pm.controllerInputManager.InputInfos[InputType.MenuClick].Actions;
                tmpActions[KeyType.PressDown] += HandleMenuClick;
                tmpActions = pm.controllerInputManager.InputInfos[InputType.TriggerClick].Actions;
                tmpActions[KeyType.PressDown] += HandleTriggerClick;
            }
            else
            {
                sound.Stop();
                // Clears the pause flag so that a pause from a Menu press does not carry into the
                // next stage.
                pm.gameManager.isGamePaused = false;
                pm.controllerTextManager.HideControllerText(ControllerTextType.All);
                PushButtons.Hide();
                pm.handHeldItemManager.DisableAllHandHeldItems();
                var tmpActions = pm.controllerInputManager.InputInfos[InputType.MenuClick].Actions;
                tmpActions[KeyType.PressDown] -= HandleMenuClick;
                tmpActions = pm.controllerInputManager.InputInfos[InputType.TriggerClick].Actions;
                // If the pointer was on, ToggleLaserPointer already removed this handler, and the
                // -= leaves the delegate unchanged.
                tmpActions[KeyType.PressDown] -= HandleTriggerClick;
            }
        }

        public override void StageEnd() => EnableInteraction(false);

        /// <summary>
        /// Resets to the main group first, so reopening after a Quit press shows the main buttons
        /// and not the confirm pair. Without eye tracking, the pointer is toggled on every press
        /// alongside the buttons.
        /// </summary>
        private void HandleMenuClick(Vector2 axis)
        {
            PushButtons.Show();
            PushButtons_Confirm.Hide();
            pm.pushButtonGenerator.ToggleVisibility();
            pm.gameManager.PauseGame();
            if (pm.stageManager.eyeResult != StageManager.AnipalResult.Success)
            {
                ToggleLaserPointer();
            }
        }
    }
}
