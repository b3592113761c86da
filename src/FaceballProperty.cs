/*
 * Builds the face designs shown on faceballs by crossing eye presets with lip presets, sorting the
 * combinations into difficulty groups and drawing a random pool from them. Lip presets are kept
 * only when the current avatar has every blend shape they test. Awake must run first to map
 * texture lists to image indexes, and GenerateFaceballPool must run before the index-based Change
 * overload. Change writes a chosen design's textures, mirror flags and color into a faceball
 * material.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

namespace FaceGym
{
    /// <summary>
    /// One combined design: image and mirror settings for each eye and the mouth, plus the
    /// eye-direction and lip-shape ranges it demands.
    /// </summary>
    [Serializable]
    public class Faceball
    {
        public string Name;
        public Difficulty difficulty;

        [Header("Material")]
        public EyeImgIdx Eye_R_Img;
        public bool Eye_R_Img_Mirror;
        public EyeImgIdx Eye_L_Img;
        public bool Eye_L_Img_Mirror;
        public MouthImgIdx MouthImg;
        public bool MouthImg_Mirror;

        [Header("Thresholds")]
        public List<EyeDirectionThreshold> EyeDirections = new List<EyeDirectionThreshold>();
        public List<LipShapeThreshold> LipShapes = new List<LipShapeThreshold>();
    }

    /// <summary>
    /// Eye half of a design, where isDifficult adds one level to the combined difficulty.
    /// </summary>
    [Serializable]
    public class Faceball_EyePresets
    {
        public string Name;
        public bool isDifficult;

        [Header("Material")]
        public EyeImgIdx Eye_R_Img;
        public bool Eye_R_Img_Mirror;
        public EyeImgIdx Eye_L_Img;
        public bool Eye_L_Img_Mirror;

        [Header("Thresholds")]
        public List<EyeDirectionThreshold> EyeDirections;

        public Faceball_EyePresets(
            string Name, bool isDifficult,
            EyeImgIdx Eye_R_Img, bool Eye_R_Img_Mirror,
            EyeImgIdx Eye_L_Img, bool Eye_L_Img_Mirror,
            List<EyeDirectionThreshold> EyeDirections)
        {
            this.Name = Name;
            this.isDifficult = isDifficult;

            this.Eye_R_Img = Eye_R_Img;
            this.Eye_R_Img_Mirror = Eye_R_Img_Mirror;
            this.Eye_L_Img = Eye_L_Img;
            this.Eye_L_Img_Mirror = Eye_L_Img_Mirror;

            this.EyeDirections = EyeDirections;
        }
    }

    /// <summary>
    /// Mouth half of a design, where isDifficult likewise adds one level.
    /// </summary>
    [Serializable]
    public class Faceball_LipPresets
    {
        public string Name;
        public bool isDifficult;

        [Header("Material")]
        public MouthImgIdx MouthImg;
        public bool MouthImg_Mirror;

        [Header("Thresholds")]
        public List<LipShapeThreshold> LipShapes = new List<LipShapeThreshold>();

        public Faceball_LipPresets(
            string Name, bool isDifficult,
            MouthImgIdx MouthImg, bool MouthImg_Mirror,
            List<LipShapeThreshold> LipShapes)
        {
            this.Name = Name;
            this.isDifficult = isDifficult;

            this.MouthImg = MouthImg;
            this.MouthImg_Mirror = MouthImg_Mirror;

            this.LipShapes = LipShapes;
        }
    }

    /// <summary>
    /// Accepted range of one eye's movement in one direction, with both bounds held between 0 and 1
    /// in the inspector.
    /// </summary>
    [Serializable]
    public class EyeDirectionThreshold
    {
        public MyEyeIndex MyEyeIndex;
        public MyEyeDirection MyEyeDirection;

        [Range(0, 1)]
        public float Range_Min;

        [Range(0, 1)]
        public float Range_Max;

        public EyeDirectionThreshold(MyEyeIndex MyEyeIndex, MyEyeDirection MyEyeDirection, float Range_Min, float Range_Max)
        {
            this.MyEyeIndex = MyEyeIndex;
            this.MyEyeDirection = MyEyeDirection;

            this.Range_Min = Range_Min;
            this.Range_Max = Range_Max;
        }
    }

    /// <summary>
    /// Accepted weight range for one lip shape, where the upper bound defaults to 1.
    /// </summary>
    [Serializable]
    public class LipShapeThreshold
    {
        public MyLipShape MyLipShape;

        [Range(0, 1)]
        public float Range_Min;

        [Range(0, 1)]
        public float Range_Max = 1f;

        public LipShapeThreshold(MyLipShape MyLipShape, float Range_Min, float Range_Max)
        {
            this.MyLipShape = MyLipShape;

            this.Range_Min = Range_Min;
            this.Range_Max = Range_Max;
        }
    }

    public class FaceballProperty : MonoBehaviour
    {
        protected PropertyManager pm => PropertyManager.instance;

        /// <summary>
        /// Filled in Awake by list position, so the first texture in EyeImgs serves the first
        /// EyeImgIdx value, and so on.
        /// </summary>
        public Dictionary<EyeImgIdx, Texture> EyeImgDict = new Dictionary<EyeImgIdx, Texture>();
        public Dictionary<MouthImgIdx, Texture> MouthImgDict = new Dictionary<MouthImgIdx, Texture>();

        public Difficulty difficulty;
        public List<Color> faceballColors;
        public List<LightBulb> EyeTargets;

        [SerializeField] protected List<Texture> EyeImgs;
        [SerializeField] protected List<Texture> MouthImgs;

        public List<Faceball_EyePresets> EyePresets;
        public List<Faceball_LipPresets> LipPresets;

        /// <summary>
        /// Rebuilt on each MakeFaceballPresets call.
        /// </summary>
        protected List<Faceball_LipPresets> LipPresets_AvaliableToAvatar;
        private List<Faceball_EyePresets> EyePresets_AvaliableToAvatar;
        private List<Faceball> FaceballPool;
        /// <summary>
        /// Each list is replaced on every rebuild, so combinations do not pile up between calls.
        /// </summary>
        Dictionary<Difficulty, List<Faceball>> FaceballPresetGroups = new Dictionary<Difficulty, List<Faceball>>();

        void Awake()
        {
            // Texture order in the inspector lists must match the enum order.
            for (int i = 0; i < EyeImgs.Count; i++)
                EyeImgDict[(EyeImgIdx)i] = EyeImgs[i];
            for (int i = 0; i < MouthImgs.Count; i++)
                MouthImgDict[(MouthImgIdx)i] = MouthImgs[i];
        }

        /// <summary>
        /// Runs from GenerateFaceballPool, so the avatar checked is whichever is current at that
        /// call.
        /// </summary>
        void MakeFaceballPresets()
        {
            EyePresets_AvaliableToAvatar = new List<Faceball_EyePresets>(EyePresets);
            LipPresets_AvaliableToAvatar = new List<Faceball_LipPresets>();
            foreach (var presets in LipPresets)
            {
                bool avaliable = true;
                foreach (var shape in presets.LipShapes)
                {
                    // An index of -1 in the avatar's first shape table means the shape is missing,
                    // and one missing shape drops the whole preset.
                    if (pm.avatarManager.currentAvatar.myShapeTables[0].GetBlendShapeIndex(shape.MyLipShape.ToMyShape()) == -1)
                    {
                        avaliable = false;
                        break;
                    }
                }
                if (avaliable)
                    LipPresets_AvaliableToAvatar.Add(presets);
            }
            FaceballPresetGroups[Difficulty.Beginner] = new List<Faceball>();
            FaceballPresetGroups[Difficulty.Standard] = new List<Faceball>();
            FaceballPresetGroups[Difficulty.Maniac] = new List<Faceball>();
            // Every available eye preset is paired with every available lip preset, so 3 eye and 4
            // lip presets give 12 designs.
            for (int i = 0; i < EyePresets_AvaliableToAvatar.Count; i++)
            {
                for (int j = 0; j < LipPresets_AvaliableToAvatar.Count; j++)
                {
                    Faceball fb = new Faceball();
                    fb.Name = EyePresets[i].Name + "-" + LipPresets_AvaliableToAvatar[j].Name;
                    // Difficulty is the number of difficult halves cast to the enum: neither gives
                    // 0, one gives 1 and both give 2.
                    fb.difficulty = (Difficulty)(Convert.ToInt32(EyePresets[i].isDifficult) + Convert.ToInt32(LipPresets_AvaliableToAvatar[j].isDifficult));
                    fb.Eye_R_Img = EyePresets[i].Eye_R_Img;
                    fb.Eye_R_Img_Mirror = EyePresets[i].Eye_R_Img_Mirror;
                    fb.Eye_L_Img = EyePresets[i].Eye_L_Img;
                    fb.Eye_L_Img_Mirror = EyePresets[i].Eye_L_Img_Mirror;
                    // The threshold lists are references shared with the presets, not copies.
                    fb.EyeDirections = EyePresets[i].EyeDirections;
                    fb.MouthImg = LipPresets_AvaliableToAvatar[j].MouthImg;
                    fb.MouthImg_Mirror = LipPresets_AvaliableToAvatar[j].MouthImg_Mirror;
                    fb.LipShapes = LipPresets_AvaliableToAvatar[j].LipShapes;
                    FaceballPresetGroups[fb.difficulty].Add(fb);
                }
            }
        }

        /// <summary>
        /// Draws from a copy of the group for the set difficulty, so removals never touch the
        /// stored groups.
        /// </summary>
        public List<Faceball> GenerateFaceballPool(int count)
        {
            MakeFaceballPresets();
            List<Faceball> FaceballPresets = new List<Faceball>(FaceballPresetGroups[difficulty]);
            FaceballPool = new List<Faceball>();
            int drawnDifficulty = (int)difficulty;

            // The loop stops once six designs are drawn.
            while (FaceballPool.Count < 6)
            {
                // Steps on past empty groups; three steps reach every group.
                for (int step = 0; FaceballPresets.Count == 0 && step < 3; step++)
                {
                    // From Beginner the search steps upward (0, 1, 2, 0); from other levels it
                    // steps downward and wraps (2, 1, 0, 2).
                    if (difficulty == Difficulty.Beginner)
                        drawnDifficulty = (drawnDifficulty + 1) % 3;
                    else
                        drawnDifficulty = (drawnDifficulty + 2) % 3;
                    FaceballPresets = new List<Faceball>(FaceballPresetGroups[(Difficulty)drawnDifficulty]);
                }

                // With the int overload the upper bound is exclusive, so a list of 4 yields
                // indices 0 to 3.
                int idx = UnityEngine.Random.Range(0, FaceballPresets.Count);
                // Removing the drawn design prevents duplicates until a group runs out and the
                // search moves on.
                FaceballPool.Add(FaceballPresets[idx]);
                FaceballPresets.RemoveAt(idx);
            }

            return FaceballPool;
        }

        /// <summary>
        /// Returns the list from the last GenerateFaceballPool call, which is null before the
        /// first.
        /// </summary>
        public List<Faceball> GetExistedFaceballPool()
            => FaceballPool;

        public void Change(int idx, Renderer FaceBallRnd, Color col)
            => Change(FaceballPool[idx], FaceBallRnd, col);

        /// <summary>
        /// With reverse set, the left and right eye textures and mirror flags trade places and the
        /// mouth mirror flag is inverted, giving the design's mirror image.
        /// </summary>
        public void Change(Faceball fb, Renderer FaceballRnd, Color col, bool reverse = false)
        {
            // Dissolve is reset to 0 each time a design is applied.
            FaceballRnd.material.SetFloat("_DessolveAmount", 0f);
            FaceballRnd.material.SetColor("_FaceColor", col);
            FaceballRnd.material.SetTexture("_EyeTex_R", reverse ? EyeImgDict[fb.Eye_L_Img] : EyeImgDict[fb.Eye_R_Img]);
            FaceballRnd.material.SetInt("_Eye_R_Mirror", Convert.ToInt32(reverse ? fb.Eye_L_Img_Mirror : fb.Eye_R_Img_Mirror));
            FaceballRnd.material.SetTexture("_EyeTex_L", reverse ? EyeImgDict[fb.Eye_R_Img] : EyeImgDict[fb.Eye_L_Img]);
            FaceballRnd.material.SetInt("_Eye_L_Mirror", Convert.ToInt32(reverse ? fb.Eye_R_Img_Mirror : fb.Eye_L_Img_Mirror));
            FaceballRnd.material.SetTexture("_MouthTex", MouthImgDict[fb.MouthImg]);
            FaceballRnd.material.SetInt("_MouthMirror", Convert.ToInt32(reverse ? !fb.MouthImg_Mirror : fb.MouthImg_Mirror));
        }
    }
}
