using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ViveSR.anipal.Eye;
using ViveSR.anipal.Lip;

namespace FaceGym
{
    public static class Extensions
    {
        /// <summary>
        /// Runs action after the given seconds, on a coroutine of this behaviour, so it stops with
        /// the behaviour's object.
        /// </summary>
        public static void Delay(this MonoBehaviour behaviour, Action action, float seconds)
            => behaviour.StartCoroutine(_Delay(action, seconds));

        private static IEnumerator _Delay(Action action, float seconds)
        {
            yield return new WaitForSeconds(seconds);
            action();
        }

        public static void Show(this List<PushButton> buttons)
        {
            foreach (var button in buttons)
                button.gameObject.SetActive(true);
        }

        public static void Hide(this List<PushButton> buttons)
        {
            foreach (var button in buttons)
                button.gameObject.SetActive(false);
        }

        /// <summary>
        /// Lays the buttons side by side in a row centred in front of their generator, 0.3 apart.
        /// </summary>
        public static void Arrange(this List<PushButton> buttons)
        {
            for (int i = 0; i < buttons.Count; i++)
                buttons[i].transform.localPosition = new Vector3((i - (buttons.Count - 1) / 2f) * 0.3f, 0, 0);
        }

        // The shape enums share their names, so each conversion goes through the name.
        public static MyShape ToMyShape(this EyeShape_v2 shape) => Enum.Parse<MyShape>(shape.ToString());
        public static MyShape ToMyShape(this MyEyeShape shape) => Enum.Parse<MyShape>(shape.ToString());
        public static MyShape ToMyShape(this MyLipShape shape) => Enum.Parse<MyShape>(shape.ToString());
        public static LipShape_v2 ToLipShape(this MyLipShape shape) => Enum.Parse<LipShape_v2>(shape.ToString());

        /// <summary>
        /// The mirror image of a shape: Left and Right swap, so Eye_Left_Right becomes
        /// Eye_Right_Left; a shape without a side stays as it is.
        /// </summary>
        public static MyShape Reverse(this MyShape shape)
            => Enum.Parse<MyShape>(shape.ToString().Replace("Left", "#").Replace("Right", "Left").Replace("#", "Right"));

        public static EyeIndex ToSRanipalEyeIdx(this MyEyeIndex eyeIdx)
            => eyeIdx == MyEyeIndex.Left ? EyeIndex.LEFT : EyeIndex.RIGHT;
    }
}
