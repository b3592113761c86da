// Stand-in for the stereo mirror renderer plug-in, written for this project: it renders nothing and
// only keeps where the mirror's canvas is.
using UnityEngine;

namespace HTC.UnityPlugin.StereoRendering
{
    public class StereoRenderer : MonoBehaviour
    {
        public Vector3 canvasOriginPos;
        public Quaternion canvasOriginRot;
    }
}
