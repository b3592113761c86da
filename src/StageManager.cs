using System.Collections.Generic;
using UnityEngine;
using ViveSR;

namespace FaceGym
{
    /// <summary>
    /// Waits for the eye and lip frameworks' results, then initialises every stage and starts the
    /// Demo stage; runs the current stage each frame.
    /// </summary>
    public class StageManager : MonoBehaviour
    {
        public enum AnipalResult { Failed, Success }

        /// <summary>
        /// One stage per StageIndex, in enum order.
        /// </summary>
        [SerializeField] private List<Stage> stages;

        public AnipalResult eyeResult;
        public AnipalResult lipResult;
        public StageIndex currentStageIndex { get; private set; }

        private Stage currentStage;
        private bool eyeInitDone, lipInitDone;

        private void Awake()
        {
            MySRanipal_Eye_Framework.instance.OnEyeInit += result =>
            {
                eyeResult = result == Error.WORK ? AnipalResult.Success : AnipalResult.Failed;
                eyeInitDone = true;
                InitStages();
            };
            MySRanipal_Lip_Framework.instance.OnLipInit += result =>
            {
                lipResult = result == Error.WORK ? AnipalResult.Success : AnipalResult.Failed;
                lipInitDone = true;
                InitStages();
            };
        }

        /// <summary>
        /// Runs once both frameworks have reported, since stages read both results.
        /// </summary>
        private void InitStages()
        {
            if (!eyeInitDone || !lipInitDone)
                return;
            foreach (var stage in stages)
                stage.InitStage();
            ChangeStage(StageIndex.Demo);
        }

        public void ChangeStage(StageIndex index)
        {
            if (currentStage != null)
                currentStage.StageEnd();
            currentStageIndex = index;
            currentStage = stages[(int)index];
            currentStage.StageStart();
        }

        private void Update()
        {
            if (currentStage != null)
                currentStage.StageUpdate();
        }
    }
}
