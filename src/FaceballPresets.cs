/*
 * Each method builds new lists and presets on every call, so a caller can change what it gets
 * without affecting later calls. Each half has a name, a flag that is set on the two winks and on
 * Pout and Puff, the texture index or indices to draw, and threshold ranges. Stage_Game checks
 * those ranges against the tracked weights.
 */
using System.Collections.Generic;

namespace FaceGym
{
    /// <summary>
    /// The eye and lip halves that FaceballProperty pairs into faceballs: two easy and two difficult
    /// of each, so every difficulty group has faceballs.
    /// </summary>
    public static class FaceballPresets
    {
        /// <summary>
        /// Forward's range of 0 to 1 accepts any weight, and Stage_Game skips Forward entries
        /// anyway. LookUp needs the Up weight of both eyes to be 0.5 or more. Each wink needs only
        /// the named eye's blink weight to be 0.7 or more.
        /// </summary>
        public static List<Faceball_EyePresets> EyePresets() => new List<Faceball_EyePresets>()
        {
            new Faceball_EyePresets("Forward", false, EyeImgIdx.Open, false, EyeImgIdx.Open, false,
                new List<EyeDirectionThreshold>() { new EyeDirectionThreshold(MyEyeIndex.Both, MyEyeDirection.Forward, 0f, 1f) }),
            new Faceball_EyePresets("LookUp", false, EyeImgIdx.Up, false, EyeImgIdx.Up, false,
                new List<EyeDirectionThreshold>() { new EyeDirectionThreshold(MyEyeIndex.Both, MyEyeDirection.Up, 0.5f, 1f) }),
            new Faceball_EyePresets("WinkLeft", true, EyeImgIdx.Open, false, EyeImgIdx.Closed, false,
                new List<EyeDirectionThreshold>() { new EyeDirectionThreshold(MyEyeIndex.Left, MyEyeDirection.Blink, 0.7f, 1f) }),
            new Faceball_EyePresets("WinkRight", true, EyeImgIdx.Closed, false, EyeImgIdx.Open, false,
                new List<EyeDirectionThreshold>() { new EyeDirectionThreshold(MyEyeIndex.Right, MyEyeDirection.Blink, 0.7f, 1f) }),
        };

        /// <summary>
        /// Every lip range runs from 0.4 to 1. Smile and Puff each list both sides, and Stage_Game
        /// needs every listed shape in range, so a smile with the left side at 0.5 and the right at
        /// 0.3 does not match.
        /// </summary>
        public static List<Faceball_LipPresets> LipPresets() => new List<Faceball_LipPresets>()
        {
            new Faceball_LipPresets("Smile", false, MouthImgIdx.Smile, false, new List<LipShapeThreshold>()
            {
                new LipShapeThreshold(MyLipShape.Mouth_Smile_Left, 0.4f, 1f),
                new LipShapeThreshold(MyLipShape.Mouth_Smile_Right, 0.4f, 1f),
            }),
            new Faceball_LipPresets("Open", false, MouthImgIdx.Open, false, new List<LipShapeThreshold>()
            {
                new LipShapeThreshold(MyLipShape.Jaw_Open, 0.4f, 1f),
            }),
            new Faceball_LipPresets("Pout", true, MouthImgIdx.Pout, false, new List<LipShapeThreshold>()
            {
                new LipShapeThreshold(MyLipShape.Mouth_Pout, 0.4f, 1f),
            }),
            new Faceball_LipPresets("Puff", true, MouthImgIdx.Puff, false, new List<LipShapeThreshold>()
            {
                new LipShapeThreshold(MyLipShape.Cheek_Puff_Left, 0.4f, 1f),
                new LipShapeThreshold(MyLipShape.Cheek_Puff_Right, 0.4f, 1f),
            }),
        };
    }
}
