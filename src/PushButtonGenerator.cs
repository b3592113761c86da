/*
 * Builds push buttons from a prefab as children of this object and shows or hides them as a group.
 * Each button gets its own material copy with a texture picked by PushButtonTextureID, a colour, a
 * callback and a scale. Buttons come back inactive, so callers activate them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace FaceGym
{
    public enum PushButtonTextureID
    {
        /// <summary>
        /// Each value's position indexes the Textures list, so the two must stay in the same order.
        /// </summary>
        Exit, Start, Pause, Resume, Home, Settings, Reset, Play, Quit, Quit_Yes, Quit_No, Restart, Skip
    };

    public class PushButtonGenerator : MonoBehaviour
    {
        [SerializeField] List<Texture> Textures;

        [SerializeField] PushButton Prefab;
        [SerializeField] Material Mat;

        protected PropertyManager pm { get { return PropertyManager.instance; } }

        public bool isVisible { get; private set; }

        public PushButton CreateButton(PushButtonTextureID index, System.Action function, Color color, float scale = 1)
        {
            var lb = Instantiate(Prefab, transform);

            // set Texture, Color
            var mat = new Material(Mat);
            mat.mainTexture = Textures[(int)index];

            for (int i = 0; i < lb.transform.childCount; i++)
            {
                var rnd = lb.transform.GetChild(i).GetComponent<Renderer>();
                rnd.material = mat;
                mat.SetColor("_ButtonColor", color);
            }

            // set Action
            lb.action = function;

            // set Size
            lb.gameObject.transform.localScale *= scale;
            lb.gameObject.SetActive(false);

            return lb;
        }

        public void SetVisibility(bool show)
        {
            // The flag starts false whatever the object's active state, so the first toggle always
            // shows it.
            isVisible = show;
            gameObject.SetActive(show);
        }
        public void ToggleVisibility()
        {
            SetVisibility(!isVisible);
        }
    }
}
