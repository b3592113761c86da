/*
 * Shows the lip camera image on this object's renderer using a material built from the
 * FaceGym/CameraShader shader. While the game is not paused, each frame refills an 800x400
 * single-channel texture and assigns it once the fetch succeeds.
 */
using UnityEngine;
using ViveSR.anipal.Lip;

namespace FaceGym
{
    public class LipRenderTexture : MonoBehaviour
    {
        private Material lipMaterial;
        private Texture2D t;
        private PropertyManager pm { get { return PropertyManager.instance; } }

        private void Awake()
        {
            t = new Texture2D(800, 400, TextureFormat.Alpha8, false);
            lipMaterial = new Material(Shader.Find("FaceGym/CameraShader"));
            GetComponent<Renderer>().material = lipMaterial;
        }

        void Update()
        {
            if (pm.gameManager.isGamePaused) return;

            //Fetches Texture from the lip tracker
            bool isLip = SRanipal_Lip_v2.GetLipImage(ref t);

            if (isLip)
            {
                lipMaterial.mainTexture = t;
            }

        }
    }
}
