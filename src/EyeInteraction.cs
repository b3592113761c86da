/*
 * Each frame, copies the eye tracker's blend-shape weightings onto the current avatar and turns
 * the best available gaze ray into a look target. At most every 0.3 seconds it also casts that
 * gaze to find a focused object, and when that object carries a LightBulb the avatar shoots at it
 * and charges the bulb on completion. Start first sets the eye shapes to a neutral pose with both
 * blinks fully on.
 */
using System.Collections.Generic;
using UnityEngine;
using ViveSR.anipal.Eye;

namespace FaceGym
{
    public class EyeInteraction : MonoBehaviour
    {
        public LightBulb currentLightBulb;
        public Dictionary<EyeShape_v2, float> EyeWeightings = new Dictionary<EyeShape_v2, float>();

        private float Time_lastShoot;

        private PropertyManager pm => PropertyManager.instance;

        /// <summary>
        /// Falls back to the origin when the tracker reports no pupil position for that eye.
        /// </summary>
        public Vector2 GetPupilPosition(MyEyeIndex eyeIdx)
            => SRanipal_Eye_v2.GetPupilPosition(eyeIdx.ToSRanipalEyeIdx(), out Vector2 pupilPos) ? pupilPos : Vector2.zero;

        private void Start()
        {
            ResetEyeBlendShapeValues();
        }

        public void Update()
        {
            // Reset the shot object
            currentLightBulb = null;

            // Get real-time eye data.
            if (SRanipal_Eye_Framework.Status != SRanipal_Eye_Framework.FrameworkStatus.WORKING)
                return;

            MyEyeIndex CurEye = MyEyeIndex.None; // Reset the currently engaged eye

            // Get current eye weightings.
            SRanipal_Eye_v2.GetEyeWeightings(out EyeWeightings);
            // The first 15 eye shape values are copied, each mapped to the avatar's own shape
            // enum.
            for (int i = 0; i < 15; i++)
            {
                pm.avatarManager.currentAvatar.UpdateBlendShapeWeight(((EyeShape_v2)i).ToMyShape(), EyeWeightings[(EyeShape_v2)i]);
            }

            // Check if any of the eyes is valid. 
            SRanipal_Eye_v2.GetVerboseData(out VerboseData eyeData);
            bool LeftEyeValid = eyeData.left.GetValidity(SingleEyeDataValidity.SINGLE_EYE_DATA_GAZE_ORIGIN_VALIDITY);
            bool RightEyeValid = eyeData.right.GetValidity(SingleEyeDataValidity.SINGLE_EYE_DATA_GAZE_ORIGIN_VALIDITY);
            if (!LeftEyeValid && !RightEyeValid)
                return;

            // Gaze
            Vector3 gazeOrigin, gazeDirection;
            // The combined ray is preferred, then left, then right, and the chosen source also
            // tells the avatar which eye is engaged.
            if (SRanipal_Eye_v2.GetGazeRay(GazeIndex.COMBINE, out gazeOrigin, out gazeDirection))
                CurEye = MyEyeIndex.Both;
            else if (SRanipal_Eye_v2.GetGazeRay(GazeIndex.LEFT, out gazeOrigin, out gazeDirection))
                CurEye = MyEyeIndex.Left;
            else if (SRanipal_Eye_v2.GetGazeRay(GazeIndex.RIGHT, out gazeOrigin, out gazeDirection))
                CurEye = MyEyeIndex.Right;
            else
                return;

            // The direction is carried into world space with the camera's full transform,
            // including its position.
            Vector3 transformedGazeDirection = Camera.main.transform.TransformPoint(gazeDirection);
            pm.avatarManager.currentAvatar.LookAt(CurEye, transformedGazeDirection);


            // The timestamp advances only when a cast happens, whether or not the cast hits
            // anything.
            if (Time.timeSinceLevelLoad - Time_lastShoot < 0.3f)
                return;
            Time_lastShoot = Time.timeSinceLevelLoad;

            // Gaze Ray Cast
            GameObject focusedGameObject = pm.avatarManager.currentAvatar.FocusAt(CurEye, transformedGazeDirection);
            if (focusedGameObject != null)
            {
                // currentLightBulb stays null when the focused object has no LightBulb.
                LightBulb LB = currentLightBulb = focusedGameObject.GetComponent<LightBulb>();
                if (LB != null)
                {
                    pm.avatarManager.currentAvatar.ShootAt(CurEye, focusedGameObject.transform.position, () => LB.Charge());
                }
            }
        }

        public void ResetEyeBlendShapeValues()
        {
            for (int i = 0; i < 15; i++)
            {
                // Blink shapes get 1 and all others get 0.
                if ((EyeShape_v2)i == EyeShape_v2.Eye_Left_Blink || (EyeShape_v2)i == EyeShape_v2.Eye_Right_Blink)
                {
                    pm.avatarManager.currentAvatar.UpdateBlendShapeWeight(((EyeShape_v2)i).ToMyShape(), 1.0f);
                }
                else
                {
                    pm.avatarManager.currentAvatar.UpdateBlendShapeWeight(((EyeShape_v2)i).ToMyShape(), 0.0f);
                }
            }
        }
    }
}
