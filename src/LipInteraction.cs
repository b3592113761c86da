/*
 * Copies lip-tracker blend weights onto the current avatar each frame while the lip framework
 * reports WORKING. The weights are refetched into one dictionary and mapped through MyLipShape
 * conversions, shape indices 1 to 37. GetLipWeighting reads that latest dictionary.
 */
using System.Collections.Generic;
using UnityEngine;
using ViveSR.anipal.Lip;


namespace FaceGym
{
    public class LipInteraction : MonoBehaviour
    {
        private Dictionary<LipShape_v2, float> lipWeightings = new Dictionary<LipShape_v2, float>();

        // Property
        private PropertyManager pm { get { return PropertyManager.instance; } }

        public void Update()
        {
            if (SRanipal_Lip_Framework.Status != SRanipal_Lip_Framework.FrameworkStatus.WORKING) return;

            if (SRanipal_Lip_v2.GetLipWeightings(out lipWeightings))
            {
                for (int i = 1; i < 38; i++)
                {
                    pm.avatarManager.currentAvatar.UpdateBlendShapeWeight(((MyLipShape)i).ToMyShape(), lipWeightings[((MyLipShape)i).ToLipShape()]);
                }
            }
        }

        public float GetLipWeighting(MyLipShape myLipShape)
        {
            // The dictionary starts empty, so asking before a successful fetch throws
            // KeyNotFoundException.
            return lipWeightings[myLipShape.ToLipShape()];
        }

    }
}
