/*
 * Places the mirror and keeps a StereoRenderer aligned with it. Positioning turns the mirror only
 * about the vertical axis toward a target, then copies its pose to the renderer and its canvas
 * origin. The renderer's object is switched on and off with this component, and the light bulb
 * list is shown or hidden as a group.
 */
using HTC.UnityPlugin.StereoRendering;
using UnityEngine;
using System.Collections.Generic;

namespace FaceGym
{
    public class Mirror : MonoBehaviour
    {
        public StereoRenderer StereoRenderer;
        public Material lightBulbMaterial;
        public List<GameObject> StereoRendererIgnore;
        [SerializeField] public string ignoreLayerName = "StereoRender_Ignore";

        [SerializeField] public GameObject lightBulbRing;

        // Light Bulbs
        [SerializeField] public List<LightBulb> lightBuibs;
        protected PropertyManager pm { get { return PropertyManager.instance; } }

        public void UpdateMirrorPosition(Vector3 pos, Vector3 ObjToLookAt)
        {
            transform.position = pos;
            // The look target is taken at the mirror's own height, so only yaw changes and the
            // mirror stays upright.
            transform.LookAt(new Vector3(ObjToLookAt.x, transform.position.y, ObjToLookAt.z));

            UpdateStereoRendererPos();
        }

        private void OnTriggerStay(Collider other)
        {
            // Resyncs the renderer on every physics step while a collider stays inside this
            // trigger.
            UpdateStereoRendererPos();
        }

        public void UpdateStereoRendererPos()
        {
            if (StereoRenderer == null) return;

            StereoRenderer.gameObject.transform.position = transform.position;
            StereoRenderer.gameObject.transform.rotation = transform.rotation;
            StereoRenderer.canvasOriginPos = transform.position;
            // The canvas origin is the mirror rotation tilted 90 degrees about its local X axis.
            StereoRenderer.canvasOriginRot = transform.rotation * Quaternion.Euler(new Vector3(90, 0, 0));
        }

        private void OnEnable()
        {
            if (StereoRenderer == null) return;
            StereoRenderer.gameObject.SetActive(true);
        }

        private void OnDisable()
        {
            if (StereoRenderer == null) return;
            StereoRenderer.gameObject.SetActive(false);

        }

        /// <summary>
        /// Puts the mirror 0.6 units ahead of the head at head height and aims the head-forward
        /// attach point back at the head.
        /// </summary>
        public void ResetMirrorPosition()
        {
            // Set Position

            Vector3 pos = pm.AttachPoint_Head.transform.position + pm.AttachPoint_Head.transform.forward * 0.6f;
            // Example: head at (0, 1.6, 0) looking along (0, -0.6, 0.8) gives (0, 1.24, 0.48),
            // flattened to (0, 1.6, 0.48).
            pos = new Vector3(pos.x, pm.AttachPoint_Head.transform.position.y, pos.z);

            pm.AttachPoint_HeadForward.transform.position = pos;
            pm.AttachPoint_HeadForward.transform.LookAt(pm.AttachPoint_Head.transform.position);

            UpdateMirrorPosition(pos, pm.AttachPoint_Head.transform.position);


        }
        public void ShowLightBulbs()
        {
            for (int i = 0; i < lightBuibs.Count; i++)
            {
                lightBuibs[i].gameObject.SetActive(true);
            }
        }
        /// <summary>
        /// Deactivating a bulb runs its OnDisable, which resets its brightness to 0.
        /// </summary>
        public void HideLightBuibs()
        {
            for (int i = 0; i < lightBuibs.Count; i++)
            {
                lightBuibs[i].gameObject.SetActive(false);
            }
        }
    }



}
