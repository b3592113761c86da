using UnityEngine;

namespace FaceGym
{
    /// <summary>
    /// One stage of the program; StageManager initialises every stage once, then starts and ends
    /// them as it changes stage.
    /// </summary>
    public abstract class Stage : MonoBehaviour
    {
        protected PropertyManager pm { get { return PropertyManager.instance; } }

        public abstract void InitStage();
        public abstract void StageStart();
        public abstract void StageEnd();

        /// <summary>
        /// Called every frame while this is the current stage.
        /// </summary>
        public virtual void StageUpdate() { }
    }
}
