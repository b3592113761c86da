/*
 * Starts and stops the SRanipal eye tracking engine for this scene. The lazy instance getter finds
 * the component in the scene and caches it. Start initializes version 1 or version 2 eye tracking
 * according to EnableEyeVersion, and OnDestroy stops the framework. Each attempt's result sets
 * Status, and OnEyeInit then gets the raw error code, but only when an attempt was made.
 */
using ViveSR;
using ViveSR.anipal;
using ViveSR.anipal.Eye;
using UnityEngine;
using UnityEngine.Events;

namespace FaceGym
{
    public class MySRanipal_Eye_Framework : SRanipal_Eye_Framework
    {
        private static MySRanipal_Eye_Framework MyMgr = null; // the Singleton
        /// <summary>
        /// Listeners subscribe before Start to learn how initialization ended.
        /// </summary>
        public UnityAction<Error> OnEyeInit;

        #region Singleton
        public static MySRanipal_Eye_Framework instance
        {
            get
            {
                if (MyMgr == null)
                {
                    // The scene search runs only while nothing is cached; a missing component logs
                    // an error and null is returned.
                    MyMgr = Object.FindObjectOfType<MySRanipal_Eye_Framework>();
                }

                if (MyMgr == null)
                {
                    Debug.LogError("MySRanipal_Eye_Framework not found");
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
            if (!EnableEye) return;

            // Already working or found unsupported means no retry, but a previous ERROR status is
            // retried.
            if (Status == FrameworkStatus.WORKING || Status == FrameworkStatus.NOT_SUPPORT) return;
            Error WorkingStatus;
            // Any setting other than version1 takes the version 2 path.
            if (EnableEyeVersion == SupportedEyeVersion.version1)
            {
                WorkingStatus = SRanipal_API.Initial(SRanipal_Eye_v1.ANIPAL_TYPE_EYE, System.IntPtr.Zero);
                if (WorkingStatus == Error.WORK)
                {
                    Status = FrameworkStatus.WORKING;

                    Debug.Log("[SRanipal] Initial Eye success!");
                }
                else if (WorkingStatus == Error.NOT_SUPPORT_EYE_TRACKING)
                {
                    Status = FrameworkStatus.NOT_SUPPORT;
                    // With no eye tracking hardware, eye data callbacks are switched off too.
                    EnableEyeDataCallback = false;

                    Debug.Log("[SRanipal] Current HMD do not support eye tracking!");
                }
                else
                {
                    // Every error code other than success and unsupported hardware lands here.
                    Status = FrameworkStatus.ERROR;
                    Debug.LogError("[SRanipal] Initial Eye : " + WorkingStatus);
                }
            }
            else
            {
                WorkingStatus = SRanipal_API.Initial(SRanipal_Eye_v2.ANIPAL_TYPE_EYE_V2, System.IntPtr.Zero);
                if (WorkingStatus == Error.WORK)
                {
                    Status = FrameworkStatus.WORKING;

                    Debug.Log("[SRanipal] Initial Eye v2 success!");
                }
                else if (WorkingStatus == Error.NOT_SUPPORT_EYE_TRACKING)
                {
                    Status = FrameworkStatus.NOT_SUPPORT;
                    EnableEyeDataCallback = false;

                    Debug.Log("[SRanipal] Current HMD do not support eye tracking!");
                }
                else
                {
                    Status = FrameworkStatus.ERROR;
                    Debug.LogError("[SRanipal] Initial Eye v2: " + WorkingStatus);
                }

            }

            // Early returns above skip this, so listeners hear only about real attempts.
            if (OnEyeInit != null) OnEyeInit(WorkingStatus);

        }

    }
}
