using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace FaceGym
{
    /// <summary>
    /// The labels beside the controller's menu, grip and trigger buttons.
    /// </summary>
    public class ControllerTextManager : MonoBehaviour
    {
        /// <summary>
        /// One label per ControllerTextType before All, in enum order.
        /// </summary>
        [SerializeField] private List<Text> ControllerTexts;

        public void SetControllerText(ControllerTextType type, string text)
        {
            ControllerTexts[(int)type].text = text;
            ShowControllerText(type);
        }

        public void ShowControllerText(ControllerTextType type) => SetVisibility(type, true);

        public void HideControllerText(ControllerTextType type) => SetVisibility(type, false);

        private void SetVisibility(ControllerTextType type, bool on)
        {
            for (int i = 0; i < ControllerTexts.Count; i++)
            {
                if (type == ControllerTextType.All || (int)type == i)
                    ControllerTexts[i].gameObject.SetActive(on);
            }
        }
    }
}
