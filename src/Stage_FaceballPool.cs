/*
 * Runs a timed preview stage that lines up six faceballs with an avatar under each and loops an
 * animation of the face each ball asks for. StageStart enables interaction, builds the pool and
 * starts the animation coroutine. StageUpdate counts the timer down, pauses it and the countdown
 * sound while the game is paused, and moves to the game stage when time runs out. StageEnd
 * destroys the balls and avatars and clears both lists, which CreatePool needs empty because it
 * indexes them from zero. The coroutine ends by itself once the current stage index leaves
 * FaceballPool.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace FaceGym
{
    [System.Serializable]
    public class Stage_FaceballPool : Stage
    {
        /// <summary>
        /// Seconds of unpaused time since StageStart, compared against stageDuration in
        /// StageUpdate.
        /// </summary>
        private float timePast;
        [SerializeField] private float stageDuration = 12f;
        [SerializeField] protected Text TimerText = null;
        [SerializeField] protected Text difficultyText = null;
        private anipalAudioClip countDownSound;

        public GameObject FaceBallPrefab;
        /// <summary>
        /// The count asked of GenerateFaceballPool, and the value that the row layout is centred
        /// on.
        /// </summary>
        private const int faceballCount = 6;
        /// <summary>
        /// offsetX is the horizontal spacing between slots, and offsetY places each avatar 0.25
        /// below its ball. _AnimateHeads also uses offsetX as a blend threshold and weight.
        /// </summary>
        private const float offsetX = 0.3f, offsetY = -0.25f;
        /// <summary>
        /// Yaw step per slot, fanning the row around a base of 180 degrees.
        /// </summary>
        private const float angleY = 10f;

        /// <summary>
        /// Lip and eye thresholds per ball; index i matches FacialBalls[i] and Avatars[i].
        /// </summary>
        private List<Faceball> FaceballPool;

        [SerializeField] private GameObject Base;
        private List<GameObject> FacialBalls = new List<GameObject>();
        private List<Avatar> Avatars = new List<Avatar>();

        /// <summary>
        /// Stops PlayAvatarAnimation from starting a second coroutine while one is marked running.
        /// </summary>
        private bool isAnimationPlaying;
        private List<PushButton> PushButtons = new List<PushButton>();
        [SerializeField] private GameObject Props = null;

        public override void InitStage()
        {
            // Restart returns to the demo stage, and Skip jumps to the game stage without waiting
            // for the timer.
            PushButtons.Add(pm.pushButtonGenerator.CreateButton(PushButtonTextureID.Restart,
                () => pm.stageManager.ChangeStage(StageIndex.Demo),
                Color.red, 1.0f));
            PushButtons.Add(pm.pushButtonGenerator.CreateButton(PushButtonTextureID.Skip,
                () => pm.stageManager.ChangeStage(StageIndex.Game),
                Color.red, 1.0f));

            PushButtons.Arrange();
        }

        public override void StageStart()
        {
            EnableInteraction(true);
            difficultyText.text = pm.faceballProperty.difficulty.ToString();
        }

        private void EnableInteraction(bool on)
        {
            pm.eyeInteraction.enabled = on;
            pm.lipInteraction.enabled = on;
            Props.SetActive(on);
            if (on)
            {
                pm.controllerTextManager.SetControllerText(ControllerTextType.Menu, "[Menu]\nPause Timer");
                pm.controllerTextManager.SetControllerText(ControllerTextType.Grip, "[Grip]\nReset Pool Position");
                var tmpAction = pm.controllerInputManager.InputInfos[InputType.MenuClick].Actions;
                tmpAction[KeyType.PressDown] += HandleMenuClick;

                this.PushButtons.Show();

                // The custom "##" format rounds to a whole number, so 11.6 shows as "12", and a
                // value that rounds to zero prints as an empty string.
                this.TimerText.text = stageDuration.ToString("##");
                pm.handHeldItemManager.EnableHandHeldItems(HandHeldItemIdx.HandHeldMirror);
                timePast = 0f;
                // Keeps Restart and Skip hidden until a Menu press toggles them.
                pm.pushButtonGenerator.SetVisibility(false);
                // The delay is 2.5 current frame times, about 0.04 s at 60 fps. Until it fires,
                // countDownSound stays null, which StageUpdate and the off branch check.
                this.Delay(() => this.countDownSound = pm.soundManager.Play("CountDown", 0.25f), 2.5f * Time.deltaTime);

                // The pool must exist before the coroutine starts, because each frame it reads
                // FaceballPool and Avatars by index.
                CreatePool();
                PlayAvatarAnimation();
            }
            else
            {
                pm.gameManager.isGamePaused = false;
                pm.controllerTextManager.HideControllerText(ControllerTextType.All);
                PushButtons.Hide();
                pm.handHeldItemManager.DisableAllHandHeldItems();
                var tmpAction = pm.controllerInputManager.InputInfos[InputType.MenuClick].Actions;
                tmpAction[KeyType.PressDown] -= HandleMenuClick;

                // Only clears the flag; the running coroutine exits through its own loop condition
                // once the stage index changes.
                StopAvatarAnimation();
                foreach (var faceball in FacialBalls)
                {
                    GameObject.Destroy(faceball);
                }
                // Clearing after Destroy leaves the list empty so that the next CreatePool indexes
                // from 0.
                FacialBalls.Clear();
                foreach (var avatar in Avatars)
                {
                    GameObject.Destroy(avatar.gameObject);
                }
                Avatars.Clear();

                // Null until the delayed play has run.
                if (countDownSound != null) countDownSound.Stop();
                TimerText.text = string.Empty;
            }
        }

        private void HandleMenuClick(Vector2 axis)
        {
            pm.pushButtonGenerator.ToggleVisibility();
            pm.gameManager.PauseGame();
        }

        public override void StageUpdate()
        {
            // Returning before time is added freezes the timer while paused, and the countdown
            // clip is paused with it.
            if (pm.gameManager.isGamePaused)
            {
                if (countDownSound != null) countDownSound.Pause();
                return;
            }
            if (countDownSound != null)
            {
                // Resumes the clip after a pause once the game runs again.
                if (!countDownSound.isPlaying())
                {
                    countDownSound.UnPause();
                }
            }

            timePast += Time.deltaTime;

            // Count the time
            TimerText.text = (stageDuration - timePast).ToString("##");

            // The comparison is strictly greater, so with the 12 s default the switch happens on
            // the first frame after 12 s have passed.
            if (timePast > stageDuration)
            {
                pm.stageManager.ChangeStage(StageIndex.Game);
            }
        }

        public override void StageEnd()
        {
            EnableInteraction(false);
        }

        private bool CreatePool()
        {
            FaceballPool = pm.faceballProperty.GenerateFaceballPool(faceballCount);
            for (int i = 0; i < FaceballPool.Count; i++)
            {
                FacialBalls.Add(GameObject.Instantiate(FaceBallPrefab));
                FacialBalls[i].transform.parent = Base.transform;
                // Slots are offset from the row centre 2.5. For example, i = 0 gives x = -0.75 and
                // yaw 155°, and i = 5 gives x = 0.75 and yaw 205°.
                FacialBalls[i].transform.localPosition = new Vector3((i - (float)(faceballCount - 1) / 2) * offsetX, 0.05f, 0f);
                FacialBalls[i].transform.localEulerAngles = Vector3.up * (180f + (i - (float)(faceballCount - 1) / 2) * angleY);
                // Colours cycle by i modulo the colour count, so with four colours, ball 4 reuses
                // colour 0.
                pm.faceballProperty.Change(FaceballPool[i], FacialBalls[i].GetComponent<Renderer>(), pm.faceballProperty.faceballColors[i % pm.faceballProperty.faceballColors.Count], true);

                // Every avatar uses the prefab at the current avatar index.
                Avatars.Add(GameObject.Instantiate(pm.avatarManager.AvatarPrefabs[(int)pm.avatarManager.currentAvatarIndex]));
                Avatars.Last().gameObject.name = "Avatar" + i;
                Avatars[i].transform.parent = Base.transform;
                Avatars[i].transform.localPosition = new Vector3((i - (float)(faceballCount - 1) / 2) * offsetX, offsetY, 0f);
                Avatars[i].transform.localEulerAngles = Vector3.up * (180f + (i - (float)(faceballCount - 1) / 2) * angleY);
            }
            return true;
        }

        private void PlayAvatarAnimation()
        {
            if (isAnimationPlaying) return;
            StartCoroutine(_AnimateHeads(true));
            isAnimationPlaying = true;
        }

        private void StopAvatarAnimation()
        {
            isAnimationPlaying = false;
        }

        /// <summary>
        /// Loops once per frame while the stage index is FaceballPool. accelerator grows by each
        /// frame's deltaTime and wraps to 0 past 1, so each pose grows from neutral to full over
        /// about one second of unpaused time and then restarts. Paused frames neither advance it
        /// nor touch the avatars.
        /// </summary>
        private IEnumerator _AnimateHeads(bool isOn)
        {
            float accelerator = 0f;
            while (pm.stageManager.currentStageIndex == StageIndex.FaceballPool)
            {
                if (pm.gameManager.isGamePaused)
                {
                    yield return new WaitForEndOfFrame();
                    continue;
                }
                for (int i = 0; i < FaceballPool.Count; i++)
                {
                    // Half-ranges of the six side mouth shapes stay 0 unless this ball has a
                    // threshold for them; the blink branch compares against these values.
                    float upperRightHalfRange = 0f, smileRightHalfRange = 0f, lowerRightHalfRange = 0f, upperLeftHalfRange = 0f, smileLeftHalfRange = 0f, lowerLeftHalfRange = 0f;
                    for (int j = 0; j < FaceballPool[i].LipShapes.Count; j++)
                    {
                        LipShapeThreshold lst = FaceballPool[i].LipShapes[j];
                        // Each lip shape is set on its Reverse() counterpart at the range midpoint
                        // times accelerator. For example, a 0.2–0.6 range gives midpoint 0.4,
                        // weight 0.2 at accelerator 0.5, and a half-range of 0.2.
                        Avatars[i].UpdateBlendShapeWeight(lst.MyLipShape.ToMyShape().Reverse(), (lst.Range_Min + lst.Range_Max) * 0.5f * accelerator);
                        float halfRange = (lst.Range_Max - lst.Range_Min) * 0.5f;
                        if (lst.MyLipShape == MyLipShape.Mouth_Upper_Right)
                        {
                            upperRightHalfRange = halfRange;
                        }
                        else if (lst.MyLipShape == MyLipShape.Mouth_Smile_Right)
                        {
                            smileRightHalfRange = halfRange;
                        }
                        else if (lst.MyLipShape == MyLipShape.Mouth_Lower_Right)
                        {
                            lowerRightHalfRange = halfRange;
                        }
                        else if (lst.MyLipShape == MyLipShape.Mouth_Upper_Left)
                        {
                            upperLeftHalfRange = halfRange;
                        }
                        else if (lst.MyLipShape == MyLipShape.Mouth_Smile_Left)
                        {
                            smileLeftHalfRange = halfRange;
                        }
                        else if (lst.MyLipShape == MyLipShape.Mouth_Lower_Left)
                        {
                            lowerLeftHalfRange = halfRange;
                        }
                    }
                    for (int j = 0; j < FaceballPool[i].EyeDirections.Count; j++)
                    {
                        EyeDirectionThreshold edt = FaceballPool[i].EyeDirections[j];
                        // Right maps to Left; Left and Both both map to Right. Both is handled
                        // through its own checks below.
                        MyEyeIndex mirroredIndex = edt.MyEyeIndex == MyEyeIndex.Right ? MyEyeIndex.Left : MyEyeIndex.Right;
                        if (edt.MyEyeDirection == MyEyeDirection.Forward)
                        {
                            continue;
                        }
                        else if (edt.MyEyeDirection == MyEyeDirection.Blink)
                        {
                            // Blink weight is the ramp value itself, reaching 1 at the end of each
                            // cycle.
                            float weight = accelerator;
                            if (edt.MyEyeIndex == MyEyeIndex.Both)
                            {
                                Avatars[i].UpdateBlendShapeWeight(MyEyeShape.Eye_Left_Blink.ToMyShape(), weight);
                                Avatars[i].UpdateBlendShapeWeight(MyEyeShape.Eye_Right_Blink.ToMyShape(), weight);
                                continue;
                            }
                            else
                            {
                                // A one-eye blink closes the mirrored eye and also pulls the mouth
                                // on that side. Each mouth weight is written only when the ball's
                                // half-range for it is below 0.3 (upper) or 0.5 (smile, lower),
                                // and it overwrites the midpoint weight set above. Absent shapes
                                // have a half-range of 0, so they always get it. For example, at
                                // accelerator 0.8 the upper lip gets 0.24, and smile and lower get
                                // 0.4.
                                MyEyeShape blinkShape = (mirroredIndex == MyEyeIndex.Right) ? MyEyeShape.Eye_Right_Blink : MyEyeShape.Eye_Left_Blink;
                                Avatars[i].UpdateBlendShapeWeight(blinkShape.ToMyShape(), accelerator);
                                if (mirroredIndex == MyEyeIndex.Left)
                                {
                                    if(upperLeftHalfRange < offsetX) Avatars[i].UpdateBlendShapeWeight(MyShape.Mouth_Upper_Left, weight * offsetX);
                                    if(smileLeftHalfRange < 0.5f) Avatars[i].UpdateBlendShapeWeight(MyShape.Mouth_Smile_Left, weight * 0.5f);
                                    if(lowerLeftHalfRange < 0.5f) Avatars[i].UpdateBlendShapeWeight(MyShape.Mouth_Lower_Left, weight * 0.5f);
                                }
                                else
                                {
                                    if(upperRightHalfRange < offsetX) Avatars[i].UpdateBlendShapeWeight(MyShape.Mouth_Upper_Right, weight * offsetX);
                                    if(smileRightHalfRange < 0.5f) Avatars[i].UpdateBlendShapeWeight(MyShape.Mouth_Smile_Right, weight * 0.5f);
                                    if(lowerRightHalfRange < 0.5f) Avatars[i].UpdateBlendShapeWeight(MyShape.Mouth_Lower_Right, weight * 0.5f);
                                }
                                continue;
                            }
                        }
                        // Both turns the two eyes; a single-eye threshold turns only the mirrored
                        // eye.
                        List<MyEyeIndex> eyeIndices = new List<MyEyeIndex>();
                        if (edt.MyEyeIndex == MyEyeIndex.Both || mirroredIndex == MyEyeIndex.Right)
                        {
                            eyeIndices.Add(MyEyeIndex.Right);
                        }
                        if (edt.MyEyeIndex == MyEyeIndex.Both || mirroredIndex == MyEyeIndex.Left)
                        {
                            eyeIndices.Add(MyEyeIndex.Left);
                        }
                        foreach (var index in eyeIndices)
                        {
                            // Each pass turns its own eye with that side's lid map.
                            var eyeLidMapInfos = index == MyEyeIndex.Left ? pm.avatarManager.EyeLidMapInfos_L : pm.avatarManager.EyeLidMapInfos_R;
                            // The target sits one unit ahead of the avatar, shifted along its up
                            // and right axes by this direction's lid-map Axis times accelerator.
                            // For example, Axis (0.5, 0) at accelerator 0.5 moves the target 0.25
                            // to the avatar's right.
                            var targetPosition =
                                Avatars[i].transform.position +
                                Avatars[i].transform.forward +
                                (Avatars[i].transform.up * eyeLidMapInfos[(int)edt.MyEyeDirection].Axis.y + Avatars[i].transform.right * eyeLidMapInfos[(int)edt.MyEyeDirection].Axis.x) * accelerator;
                            // The lid map is indexed by the direction's enum value, and the same
                            // scaled Axis is passed as a one-element array.
                            Avatars[i].LookAt(index, targetPosition, new Vector2[] { new Vector2(eyeLidMapInfos[(int)edt.MyEyeDirection].Axis.x * accelerator, eyeLidMapInfos[(int)edt.MyEyeDirection].Axis.y * accelerator) });
                        }
                    }
                }
                accelerator += Time.deltaTime;
                // Wraps to 0 instead of clamping, so at 60 fps the animation restarts about every
                // 60 frames.
                if (accelerator > 1f) accelerator = 0f;
                yield return new WaitForEndOfFrame();
            }
            yield break;
        }
    }
}
