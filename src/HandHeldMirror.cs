/*
 * Keeps a stereo renderer attached to this object by copying its position and rotation every
 * frame. The renderer's active state follows this component's enable and disable.
 */
using UnityEngine;

namespace FaceGym
{
    public class HandHeldMirror : MonoBehaviour
    {
        public HTC.UnityPlugin.StereoRendering.StereoRenderer StereoRenderer;

        private void Update()
        {
            UpdateStereoRendererPos();
        }

        public void UpdateStereoRendererPos()
        {
            if (StereoRenderer == null)
                return;
            StereoRenderer.gameObject.transform.position = transform.position;
            StereoRenderer.gameObject.transform.rotation = transform.rotation;
            StereoRenderer.canvasOriginPos = transform.position;
            // The canvas rotation adds a 90 degree tilt around X relative to the mirror.
            StereoRenderer.canvasOriginRot = transform.rotation * Quaternion.Euler(new Vector3(90, 0, 0));
        }

        private void OnEnable()
        {
            StereoRenderer.gameObject.SetActive(true);
        }

        private void OnDisable()
        {
            // Skips deactivation when no renderer is assigned.
            if (StereoRenderer == null)
                return;
            StereoRenderer.gameObject.SetActive(false);
        }
    }
}
