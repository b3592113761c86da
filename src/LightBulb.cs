/*
 * Drives a per-bulb "_Brightness" shader value up while being charged and back down once charging
 * stops. Charge enables the component, lazily clones the renderer's material, and sets a target
 * one accelerator step above the current brightness. Update then raises brightness by speed_charge
 * per frame toward that target, calling FullyCharged on reaching 1. Once delay has passed since
 * the last Charge it falls by speed_fade per frame to 0 and disables itself. Subclasses hook in
 * through UpdateToDo, FullyCharged and OnDisableToDo.
 */
using UnityEngine;

namespace FaceGym
{
    public class LightBulb : MonoBehaviour
    {
        [SerializeField] Renderer rnd;
        [SerializeField] float accelerator = 0.5f;
        [SerializeField] float speed_charge = 0.01f;
        [SerializeField] float speed_fade = 0.02f;
        [SerializeField] float delay = 0.1f;

        protected PropertyManager pm { get { return PropertyManager.instance; } }

        public Material mat;
        public bool isCharing { get;private set; }
        protected float brightness;
        float targetBrightness;
        float lastChargedTime;
        bool forceOn;

        public void Start()
        {
            // Stays idle until the first Charge, so Update costs nothing before then.
            enabled = false;
        }

        public void Charge()
        {
            enabled = true;

            // The clone keeps brightness changes on this bulb from reaching others sharing the
            // renderer's material.
            if (mat == null)
            {
                mat = new Material(rnd.material);
                rnd.material = mat;
            }

            brightness = mat.GetFloat("_Brightness");
            // A bulb already full and fired stays so until it fades.
            isCharing |= brightness < 1;
            // Example: brightness 0.2 with accelerator 0.5 gives a target of 0.7, reached after
            // about 50 frames at 0.01 per frame.
            targetBrightness = brightness + accelerator;

            lastChargedTime = Time.timeSinceLevelLoad;
        }

        private void OnDisable()
        {
            if (mat != null)
            {
                // Deactivating the object, or the self-disable after fading out, resets the bulb
                // to dark and ends any charge.
                mat.SetFloat("_Brightness", 0);
                isCharing = false;
            }
            enabled = false;
            OnDisableToDo();
        }

        protected virtual void OnDisableToDo() { }

        private void Update()
        {
            if (mat == null) return;
            brightness = mat.GetFloat("_Brightness");

            if (isCharing)
            {
                brightness = mat.GetFloat("_Brightness");
                // Reaching full brightness ends the charge and fires FullyCharged before the value
                // is written back this frame.
                if (brightness >= 1)
                {
                    isCharing = false;
                    FullyCharged();
                    return;
                }

                if (brightness >= targetBrightness)
                {
                    isCharing = false;
                    return;
                }

                brightness += speed_charge;
                brightness = Mathf.Min(brightness, 1);

            }
            else if (Time.timeSinceLevelLoad - lastChargedTime > delay)
            {
                // Fully faded bulbs switch themselves off until the next Charge.
                if (brightness <= 0)
                {
                    enabled = false;
                    return;
                }

                brightness -= speed_fade;
                brightness = Mathf.Max(brightness, 0);
            }

            mat.SetFloat("_Brightness", brightness);

            UpdateToDo();
        }
        protected virtual void UpdateToDo() { }
        protected virtual void FullyCharged() { }
    }
}
