// Stand-in for the headset's eye and lip tracker SDK (SRanipal), written for this project: not the SDK.
// It answers only from the state of Headset, which the example and the tests set.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ViveSR
{
    public enum Error
    {
        WORK,
        FAILED,
        NOT_SUPPORT_EYE_TRACKING
    }

    /// <summary>What the stand-in headset reports: set by the example and the tests.</summary>
    public static class Headset
    {
        public static bool EyeSupported, LipSupported;
        public static Dictionary<anipal.Eye.EyeShape_v2, float> EyeWeightings;
        public static Dictionary<anipal.Lip.LipShape_v2, float> LipWeightings;
        /// <summary>The gaze direction in the head's local space.</summary>
        public static Vector3 GazeDirection;
        public static bool LeftTracked, RightTracked;
        public static Vector2 LeftPupil, RightPupil;
        public static byte[] LipImage;

        static Headset() => Reset();

        public static void Reset()
        {
            EyeSupported = LipSupported = LeftTracked = RightTracked = true;
            EyeWeightings = new Dictionary<anipal.Eye.EyeShape_v2, float>();
            foreach (anipal.Eye.EyeShape_v2 shape in Enum.GetValues(typeof(anipal.Eye.EyeShape_v2)))
                EyeWeightings[shape] = 0;
            LipWeightings = new Dictionary<anipal.Lip.LipShape_v2, float>();
            foreach (anipal.Lip.LipShape_v2 shape in Enum.GetValues(typeof(anipal.Lip.LipShape_v2)))
                LipWeightings[shape] = 0;
            GazeDirection = Vector3.forward;
            LeftPupil = RightPupil = Vector2.zero;
            LipImage = new byte[800 * 400];
        }
    }
}

namespace ViveSR.anipal
{
    public static class SRanipal_API
    {
        /// <summary>
        /// The config pointer is ignored here, and the answer comes only from Headset's support
        /// flags; the SDK passes both arguments to the tracker's native runtime.
        /// </summary>
        public static Error Initial(int anipalType, IntPtr config)
        {
            if (anipalType == Lip.SRanipal_Lip_v1.ANIPAL_TYPE_LIP || anipalType == Lip.SRanipal_Lip_v2.ANIPAL_TYPE_LIP_V2)
                return Headset.LipSupported ? Error.WORK : Error.FAILED;
            return Headset.EyeSupported ? Error.WORK : Error.NOT_SUPPORT_EYE_TRACKING;
        }
    }
}

namespace ViveSR.anipal.Eye
{
    public enum EyeShape_v2
    {
        Eye_Left_Blink, Eye_Left_Wide, Eye_Left_Right, Eye_Left_Left, Eye_Left_Up, Eye_Left_Down,
        Eye_Right_Blink, Eye_Right_Wide, Eye_Right_Right, Eye_Right_Left, Eye_Right_Up, Eye_Right_Down,
        Eye_Frown, Eye_Left_Squeeze, Eye_Right_Squeeze
    }

    public enum GazeIndex { LEFT, RIGHT, COMBINE }
    public enum EyeIndex { LEFT, RIGHT }

    public enum SingleEyeDataValidity
    {
        SINGLE_EYE_DATA_GAZE_ORIGIN_VALIDITY,
        SINGLE_EYE_DATA_PUPIL_POSITION_IN_SENSOR_AREA_VALIDITY
    }

    public struct SingleEyeData
    {
        public bool tracked;
        /// <summary>
        /// Every validity flag gives the same answer in this stub, unlike the SDK, which tests that
        /// flag's own bit in the eye's validity mask.
        /// </summary>
        public bool GetValidity(SingleEyeDataValidity validity) => tracked;
    }

    public struct VerboseData
    {
        public SingleEyeData left, right;
    }

    public class SRanipal_Eye_Framework : MonoBehaviour
    {
        public enum FrameworkStatus { STOP, START, WORKING, ERROR, NOT_SUPPORT }
        public enum SupportedEyeVersion { version1, version2 }

        public static FrameworkStatus Status;
        public bool EnableEye = true;
        public SupportedEyeVersion EnableEyeVersion = SupportedEyeVersion.version2;
        public bool EnableEyeDataCallback;

        public void StopFramework() => Status = FrameworkStatus.STOP;
    }

    public static class SRanipal_Eye_v1
    {
        public const int ANIPAL_TYPE_EYE = 0;
    }

    public static class SRanipal_Eye_v2
    {
        public const int ANIPAL_TYPE_EYE_V2 = 2;

        static bool Working => SRanipal_Eye_Framework.Status == SRanipal_Eye_Framework.FrameworkStatus.WORKING;

        public static bool GetEyeWeightings(out Dictionary<EyeShape_v2, float> shapes)
        {
            shapes = new Dictionary<EyeShape_v2, float>(Headset.EyeWeightings);
            return Working;
        }

        public static bool GetVerboseData(out VerboseData data)
        {
            data = new VerboseData();
            data.left.tracked = Working && Headset.LeftTracked;
            data.right.tracked = Working && Headset.RightTracked;
            return Working;
        }

        public static bool GetGazeRay(GazeIndex index, out Vector3 origin, out Vector3 direction)
        {
            // The origin is always zero in this stub, while the SDK reports the measured gaze
            // origin of the chosen eye.
            origin = Vector3.zero;
            direction = Headset.GazeDirection;
            bool valid = index == GazeIndex.LEFT ? Headset.LeftTracked
                : index == GazeIndex.RIGHT ? Headset.RightTracked
                : Headset.LeftTracked && Headset.RightTracked;
            return Working && valid;
        }

        public static bool GetPupilPosition(EyeIndex index, out Vector2 position)
        {
            position = index == EyeIndex.LEFT ? Headset.LeftPupil : Headset.RightPupil;
            return Working && (index == EyeIndex.LEFT ? Headset.LeftTracked : Headset.RightTracked);
        }
    }
}

namespace ViveSR.anipal.Lip
{
    public enum LipShape_v2
    {
        Jaw_Right, Jaw_Left, Jaw_Forward, Jaw_Open, Mouth_Ape_Shape,
        Mouth_Upper_Right, Mouth_Upper_Left, Mouth_Lower_Right, Mouth_Lower_Left,
        Mouth_Upper_Overturn, Mouth_Lower_Overturn, Mouth_Pout,
        Mouth_Smile_Right, Mouth_Smile_Left, Mouth_Sad_Right, Mouth_Sad_Left,
        Cheek_Puff_Right, Cheek_Puff_Left, Cheek_Suck,
        Mouth_Upper_UpRight, Mouth_Upper_UpLeft, Mouth_Lower_DownRight, Mouth_Lower_DownLeft,
        Mouth_Upper_Inside, Mouth_Lower_Inside, Mouth_Lower_Overlay,
        Tongue_LongStep1, Tongue_Left, Tongue_Right, Tongue_Up, Tongue_Down, Tongue_Roll, Tongue_LongStep2,
        Tongue_UpRight_Morph, Tongue_UpLeft_Morph, Tongue_DownRight_Morph, Tongue_DownLeft_Morph
    }

    public class SRanipal_Lip_Framework : MonoBehaviour
    {
        public enum FrameworkStatus { STOP, START, WORKING, ERROR, NOT_SUPPORT }
        public enum SupportedLipVersion { version1, version2 }

        public static FrameworkStatus Status;
        public bool EnableLip = true;
        public SupportedLipVersion EnableLipVersion = SupportedLipVersion.version2;

        public void StopFramework() => Status = FrameworkStatus.STOP;
    }

    public static class SRanipal_Lip_v1
    {
        public const int ANIPAL_TYPE_LIP = 1;
    }

    public static class SRanipal_Lip_v2
    {
        public const int ANIPAL_TYPE_LIP_V2 = 3;

        static bool Working => SRanipal_Lip_Framework.Status == SRanipal_Lip_Framework.FrameworkStatus.WORKING;

        public static bool GetLipWeightings(out Dictionary<LipShape_v2, float> shapes)
        {
            shapes = new Dictionary<LipShape_v2, float>(Headset.LipWeightings);
            return Working;
        }

        /// <summary>Copies the camera's 800x400 single-channel image into the given texture.</summary>
        public static bool GetLipImage(ref Texture2D texture)
        {
            if (!Working) return false;
            texture.LoadRawTextureData(Headset.LipImage);
            texture.Apply();
            return true;
        }
    }
}
