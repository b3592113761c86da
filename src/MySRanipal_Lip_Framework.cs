/*
 * Starts and stops the SRanipal lip tracking engine for this scene. The lazy instance getter finds
 * the component in the scene and caches it. Start initializes lip tracking version 1 or 2
 * according to EnableLipVersion, and OnDestroy stops the framework. The result sets Status to
 * WORKING or ERROR, and OnLipInit then gets the raw error code.
 */
using ViveSR;
using ViveSR.anipal;
using ViveSR.anipal.Lip;
using UnityEngine;
using UnityEngine.Events;

namespace FaceGym
{
    public class MySRanipal_Lip_Framework : SRanipal_Lip_Framework
    {
        private static MySRanipal_Lip_Framework MyMgr = null; // the Singleton
        public UnityAction<Error> OnLipInit;

        #region Singleton
        public static MySRanipal_Lip_Framework instance
        {
            get
            {
                if (MyMgr == null)
                {
                    // The scene search runs only while nothing is cached; a missing component logs
                    // an error and null is returned.
                    MyMgr = Object.FindObjectOfType<MySRanipal_Lip_Framework>();
                }

                if (MyMgr == null)
                {
                    Debug.LogError("MySRanipal_Lip_Framework not found");
                }
                return MyMgr;
            }
        }
        #endregion

        private void Start()
        {
            StartFramework();
        }

        private void OnDestroy()
        {
            StopFramework();
        }

        public void StartFramework()
        {
            if (!EnableLip) return;

            // Only a working framework skips the attempt, so ERROR can be retried.
            if (Status == FrameworkStatus.WORKING)
                return;

            // Status reads START while the initialization call is in progress.
            Status = FrameworkStatus.START;

            Error WorkingStatus;
            // Any setting other than version1 takes the version 2 path.
            if (EnableLipVersion == SupportedLipVersion.version1)
            {

                WorkingStatus = SRanipal_API.Initial(SRanipal_Lip_v1.ANIPAL_TYPE_LIP, System.IntPtr.Zero);
                if (WorkingStatus == Error.WORK)
                {
                    Debug.Log("[SRanipal] Initial Lip : " + WorkingStatus);
                    Status = FrameworkStatus.WORKING;
                }
                else
                {
                    Debug.Log("[SRanipal] Initial Lip : " + WorkingStatus);
                    // Every failure is reported as ERROR; there is no separate unsupported state
                    // here.
                    Status = FrameworkStatus.ERROR;
                }

            }
            else
            {
                WorkingStatus = SRanipal_API.Initial(SRanipal_Lip_v2.ANIPAL_TYPE_LIP_V2, System.IntPtr.Zero);
                if (WorkingStatus == Error.WORK)
                {
                    Debug.Log("[SRanipal] Initial Version 2 Lip : " + WorkingStatus);
                    Status = FrameworkStatus.WORKING;
                }
                else
                {
                    Debug.Log("[SRanipal] Initial Version 2 Lip : " + WorkingStatus);
                    Status = FrameworkStatus.ERROR;
                }
            }

            if (OnLipInit != null) OnLipInit(WorkingStatus);
        }




    }
}
