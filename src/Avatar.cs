using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace FaceGym
{
    /// <summary>
    /// A face whose blend shapes and eyes the trackers or the faceball pool drive.
    /// </summary>
    public class Avatar : MonoBehaviour
    {
        /// <summary>
        /// The blend shapes of one mesh: the position of a shape in the list is its blend shape
        /// index on that mesh.
        /// </summary>
        [Serializable]
        public class MyShapeTable
        {
            public SkinnedMeshRenderer skinnedMeshRenderer;
            public List<MyShape> blendShapes = new List<MyShape>();

            /// <summary>
            /// -1 when this mesh lacks the shape.
            /// </summary>
            public int GetBlendShapeIndex(MyShape shape) => blendShapes.IndexOf(shape);
        }

        public List<MyShapeTable> myShapeTables = new List<MyShapeTable>();
        [SerializeField] private Transform leftEye;
        [SerializeField] private Transform rightEye;
        [SerializeField] private float focusDistance = 10f;

        /// <summary>
        /// Weight is 0 to 1; meshes take it as 0 to 100, and a mesh without the shape is skipped.
        /// </summary>
        public void UpdateBlendShapeWeight(MyShape shape, float weight)
        {
            foreach (var table in myShapeTables)
            {
                int index = table.GetBlendShapeIndex(shape);
                if (index != -1)
                    table.skinnedMeshRenderer.SetBlendShapeWeight(index, weight * 100);
            }
        }

        /// <summary>
        /// Turns the given eyes toward target; the first eye-lid axis, if given, moves their lids:
        /// x toward Right (negative: Left), y toward Up (negative: Down).
        /// </summary>
        public void LookAt(MyEyeIndex eyeIdx, Vector3 target, Vector2[] eyeLidAxes = null)
        {
            foreach (var eye in Eyes(eyeIdx))
            {
                (eye == MyEyeIndex.Left ? leftEye : rightEye).LookAt(target);
                if (eyeLidAxes == null || eyeLidAxes.Length == 0)
                    continue;
                string side = eye.ToString();
                UpdateBlendShapeWeight(Enum.Parse<MyShape>("Eye_" + side + "_Up"), Mathf.Max(0, eyeLidAxes[0].y));
                UpdateBlendShapeWeight(Enum.Parse<MyShape>("Eye_" + side + "_Down"), Mathf.Max(0, -eyeLidAxes[0].y));
                UpdateBlendShapeWeight(Enum.Parse<MyShape>("Eye_" + side + "_Right"), Mathf.Max(0, eyeLidAxes[0].x));
                UpdateBlendShapeWeight(Enum.Parse<MyShape>("Eye_" + side + "_Left"), Mathf.Max(0, -eyeLidAxes[0].x));
            }
        }

        /// <summary>
        /// Casts a ray from the given eye (Both: between the eyes) through point; returns the
        /// GameObject of the rigidbody it hits, or null.
        /// </summary>
        public GameObject FocusAt(MyEyeIndex eyeIdx, Vector3 point)
        {
            Vector3 origin = EyePosition(eyeIdx);
            if (Physics.Raycast(new Ray(origin, point - origin), out RaycastHit hit, focusDistance) && hit.rigidbody != null)
                return hit.rigidbody.gameObject;
            return null;
        }

        /// <summary>
        /// done runs when the shot arrives, at the end of this frame.
        /// </summary>
        public void ShootAt(MyEyeIndex eyeIdx, Vector3 target, Action done)
            => StartCoroutine(_Shoot(done));

        private IEnumerator _Shoot(Action done)
        {
            yield return new WaitForEndOfFrame();
            done();
        }

        private Vector3 EyePosition(MyEyeIndex eyeIdx)
        {
            if (eyeIdx == MyEyeIndex.Left) return leftEye.position;
            if (eyeIdx == MyEyeIndex.Right) return rightEye.position;
            return (leftEye.position + rightEye.position) * 0.5f;
        }

        private static IEnumerable<MyEyeIndex> Eyes(MyEyeIndex eyeIdx)
        {
            if (eyeIdx == MyEyeIndex.Left || eyeIdx == MyEyeIndex.Both) yield return MyEyeIndex.Left;
            if (eyeIdx == MyEyeIndex.Right || eyeIdx == MyEyeIndex.Both) yield return MyEyeIndex.Right;
        }
    }
}
