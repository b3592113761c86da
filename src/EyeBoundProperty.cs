/*
 * Drives one eye's socket, pupil and warning images from a normalized pupil position. SetValid
 * lights the socket, places the pupil and colors the warning by alignment, while SetInvalid hides
 * the pupil and warning and blackens the socket.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace FaceGym
{
    [Serializable]
    public class EyeBoundProperty
    {
        public RectTransform boundTransform;
        public Image pupilImage;
        public Image socketImage;
        public Image warningImage;

        public bool valid;
        public bool aligned;

        protected PropertyManager pm => PropertyManager.instance;
        public void SetValid(Vector2 pupilPos)
        {
            valid = true;
            socketImage.color = pm.Colors[ColorIndex.Available];

            // Pupil
            pupilImage.enabled = true;
            // The pupil offset is scaled by the bound's size, so (0.5, -0.2) in a 100 by 50 bound
            // lands at (50, -10).
            pupilImage.rectTransform.anchoredPosition = new Vector2(
                pupilPos.x * boundTransform.sizeDelta.x,
                pupilPos.y * boundTransform.sizeDelta.y
            );

            // Warning
            float distFromCtr = Vector2.Distance(Vector2.zero, pupilPos);
            // Aligned means closer to the origin than the visualizer's distance, and the warning
            // then takes the Disabled color instead of Warning.
            aligned = distFromCtr < pm.eyeBoundVisualizer.distFromCtr;
            warningImage.enabled = true;
            warningImage.color = aligned ? pm.Colors[ColorIndex.Disabled] : pm.Colors[ColorIndex.Warning];
        }
        public void SetInvalid()
        {
            valid = false;
            warningImage.enabled = false;
            pupilImage.enabled = false;
            socketImage.color = Color.black;
        }
    }
}
