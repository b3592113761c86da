using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ViveSR.anipal.Eye;
using ViveSR.anipal.Lip;

namespace FaceGym
{
    /// <summary>
    /// Shows the pool's faceballs one at a time on one ball; making a faceball's expression
    /// dissolves it and scores, until the last one is cleared or the time runs out.
    /// </summary>
    public class Stage_Game : Stage
    {
        private float timePast;
        [SerializeField] private float stageDuration = 60f;
        [SerializeField] private float dissolveDuration = 0.5f;
        [SerializeField] protected Text TimerText = null;
        [SerializeField] private Renderer FaceballRnd = null;

        private List<Faceball> FaceballPool;
        private int faceballIdx;
        /// <summary>
        /// Above 0 while the matched faceball dissolves; the next one is shown at 1.
        /// </summary>
        private float dissolveAmount;

        public override void InitStage() { }

        public override void StageStart()
        {
            pm.eyeInteraction.enabled = true;
            pm.lipInteraction.enabled = true;
            FaceballPool = pm.faceballProperty.GetExistedFaceballPool();
            timePast = 0f;
            TimerText.text = stageDuration.ToString("##");
            FaceballRnd.gameObject.SetActive(true);
            ShowFaceball(0);
        }

        public override void StageEnd()
        {
            pm.eyeInteraction.enabled = false;
            pm.lipInteraction.enabled = false;
            FaceballRnd.gameObject.SetActive(false);
            TimerText.text = string.Empty;
        }

        public override void StageUpdate()
        {
            timePast += Time.deltaTime;
            TimerText.text = (stageDuration - timePast).ToString("##");
            if (timePast > stageDuration)
            {
                pm.stageManager.ChangeStage(StageIndex.FinalScore);
                return;
            }

            if (dissolveAmount > 0)
            {
                dissolveAmount = Mathf.Min(dissolveAmount + Time.deltaTime / dissolveDuration, 1);
                FaceballRnd.material.SetFloat("_DessolveAmount", dissolveAmount);
                if (dissolveAmount < 1)
                    return;
                if (faceballIdx + 1 < FaceballPool.Count)
                    ShowFaceball(faceballIdx + 1);
                else
                    pm.stageManager.ChangeStage(StageIndex.FinalScore);
                return;
            }

            if (IsMatched(FaceballPool[faceballIdx]))
            {
                // Each cleared faceball adds 1 / count; counted rather than summed, so all cleared is 1.
                pm.gameManager.score = (float)(faceballIdx + 1) / FaceballPool.Count;
                dissolveAmount = Time.deltaTime / dissolveDuration;
                FaceballRnd.material.SetFloat("_DessolveAmount", dissolveAmount);
            }
        }

        private void ShowFaceball(int idx)
        {
            faceballIdx = idx;
            dissolveAmount = 0f;
            pm.faceballProperty.Change(idx, FaceballRnd, pm.faceballProperty.faceballColors[idx % pm.faceballProperty.faceballColors.Count]);
        }

        /// <summary>
        /// Every eye direction (Forward always holds) and every lip shape must lie in its range; a
        /// shape that is not tracked does not hold.
        /// </summary>
        private bool IsMatched(Faceball fb)
        {
            foreach (var edt in fb.EyeDirections)
            {
                if (edt.MyEyeDirection == MyEyeDirection.Forward)
                    continue;
                if (edt.MyEyeIndex != MyEyeIndex.Right && !EyeHolds(edt, "Left"))
                    return false;
                if (edt.MyEyeIndex != MyEyeIndex.Left && !EyeHolds(edt, "Right"))
                    return false;
            }

            bool lipTracked = SRanipal_Lip_Framework.Status == SRanipal_Lip_Framework.FrameworkStatus.WORKING;
            foreach (var lst in fb.LipShapes)
            {
                if (!lipTracked || !InRange(pm.lipInteraction.GetLipWeighting(lst.MyLipShape), lst.Range_Min, lst.Range_Max))
                    return false;
            }
            return true;
        }

        private bool EyeHolds(EyeDirectionThreshold edt, string side)
        {
            var shape = Enum.Parse<EyeShape_v2>("Eye_" + side + "_" + edt.MyEyeDirection);
            return pm.eyeInteraction.EyeWeightings.TryGetValue(shape, out float weight) && InRange(weight, edt.Range_Min, edt.Range_Max);
        }

        private static bool InRange(float value, float min, float max) => value >= min && value <= max;
    }
}
