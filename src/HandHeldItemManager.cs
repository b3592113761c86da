/*
 * Keeps the subset of hand-held items offered at a time. EnableHandHeldItems picks them in
 * argument order, labels them and shows the first, and SwitchHandHeldItem cycles which one is
 * visible. DisableAllHandHeldItems hides them and deactivates the manager.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace FaceGym
{
    public class HandHeldItemManager : MonoBehaviour
    {
        private PropertyManager pm => PropertyManager.instance;

        [SerializeField] private List<HandHeldItem> HandHeldItems;
        private List<HandHeldItem> HandHeldItems_Avaliable;

        public Text TextObj;
        public Canvas canvas;

        /// <summary>
        /// -1 means no item is shown, so nothing is hidden on the next switch.
        /// </summary>
        private int handHeldItemIdx = -1;

        public void DisableAllHandHeldItems()
        {
            handHeldItemIdx = -1;

            // Nothing has been enabled yet, so the manager object stays active.
            if (HandHeldItems_Avaliable == null)
                return;

            foreach (var item in HandHeldItems_Avaliable)
            {
                item.SetItemVisibility(false);
                item.inUse = false;
                item.UpdateGUI();
                HandHeldItems_Avaliable = null;
            }

            gameObject.SetActive(false);
        }

        public void EnableHandHeldItems(params HandHeldItemIdx[] HandHeldItemIdxes)
        {
            gameObject.SetActive(true);
            HandHeldItems_Avaliable = new List<HandHeldItem>();
            int idx = 0;
            foreach (var idxe in HandHeldItemIdxes)
            {
                HandHeldItems_Avaliable.Add(HandHeldItems[(int)idxe]);
                HandHeldItems[(int)idxe].inUse = true;
                HandHeldItems[(int)idxe].UpdateGUI(idx);
                idx++;
            }

            SwitchHandHeldItem(0);
        }

        /// <summary>
        /// Hides the previous item before showing the new one, keeping at most one visible.
        /// </summary>
        public void SwitchHandHeldItem(int index)
        {
            if (handHeldItemIdx != -1)
                HandHeldItems_Avaliable[handHeldItemIdx].SetItemVisibility(false);
            handHeldItemIdx = index;
            HandHeldItems_Avaliable[handHeldItemIdx].SetItemVisibility(true);
        }

        public void SwitchHandHeldItem()
        {
            // Ignored while the manager is disabled.
            if (!isActiveAndEnabled)
                return;
            // Wraps around, so with three items index 2 moves to 0.
            int idx = (handHeldItemIdx + 1) % HandHeldItems_Avaliable.Count;
            SwitchHandHeldItem(idx);
        }
    }
}
