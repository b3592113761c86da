/*
 * One holdable object with an optional on-screen label, whose color shows whether the object is
 * shown and whose slot comes from its index.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FaceGym
{
    [System.Serializable]
    public class HandHeldItem
    {
        private PropertyManager pm => PropertyManager.instance;


        public string labelName;
        public GameObject obj;
        public Text guiText;
        public bool inUse;

        public void SetItemVisibility(bool on)
        {
            obj.SetActive(on);
            if (guiText != null)
                guiText.color = pm.Colors[on ? ColorIndex.Available : ColorIndex.Disabled];
        }

        public void UpdateGUI(int index = 0)
        {
            if (!inUse)
            {
                if (guiText != null)
                    guiText.gameObject.SetActive(false);
                return;
            }

            if (guiText == null)
            {
                // The label is created once from the manager's template and reused afterwards.
                guiText = GameObject.Instantiate(pm.handHeldItemManager.TextObj, pm.handHeldItemManager.canvas.transform);
            }
            else
            {
                guiText.gameObject.SetActive(true);
            }
            // Labels stack 12 units apart from y = 18, so index 0 sits at 18, 1 at 6 and 2 at -6.
            guiText.rectTransform.localPosition = new Vector3(0, 18 - 12 * index, 0);
            guiText.text = labelName;
        }
    }
}
