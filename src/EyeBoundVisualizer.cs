using UnityEngine;
using ViveSR.anipal.Eye;

namespace FaceGym
{
    /// <summary>
    /// The hand-held item that shows each pupil in its socket while that eye is tracked.
    /// </summary>
    public class EyeBoundVisualizer : MonoBehaviour
    {
        private PropertyManager pm => PropertyManager.instance;

        /// <summary>
        /// A pupil this far from the centre, as a fraction of the bound, or further, is off centre.
        /// </summary>
        public float distFromCtr = 0.25f;

        [SerializeField] private EyeBoundProperty leftEyeBound;
        [SerializeField] private EyeBoundProperty rightEyeBound;

        private void Update()
        {
            SRanipal_Eye_v2.GetVerboseData(out VerboseData eyeData);
            UpdateBound(leftEyeBound, MyEyeIndex.Left, eyeData.left);
            UpdateBound(rightEyeBound, MyEyeIndex.Right, eyeData.right);
        }

        private void UpdateBound(EyeBoundProperty bound, MyEyeIndex eyeIdx, SingleEyeData eyeData)
        {
            if (eyeData.GetValidity(SingleEyeDataValidity.SINGLE_EYE_DATA_PUPIL_POSITION_IN_SENSOR_AREA_VALIDITY))
                bound.SetValid(pm.eyeInteraction.GetPupilPosition(eyeIdx));
            else
                bound.SetInvalid();
        }
    }
}
