/*
 * Shows hint text with a typewriter effect inside a mask panel that slides open and closed. Type
 * looks up a tagged page list or takes one directly, reveals each page letter by letter, then
 * blinks a cursor. ScrollDown and ScrollUp move the mask's lower anchor between 1 (closed) and 0
 * (open). Each done callback fires when its animation finishes, so callers can chain scrolling and
 * typing, and Stop cuts off every running coroutine at once.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;

namespace FaceGym
{
    public class HintManager : MonoBehaviour
    {
        private PropertyManager pm => PropertyManager.instance;

        [SerializeField] private UnityEngine.UI.Text txt;
        [SerializeField] private RectTransform maskTransform;
        private IEnumerator currentCoroutine;

        [SerializeField] private float typingInterval = 0.2f;
        [SerializeField] private float pageStayTime = 2f;
        [SerializeField] private float scrollSpeed = 0.5f;

        /// <summary>
        /// One set of pages under a tag, where Type uses the first hint whose tag matches.
        /// </summary>
        [System.Serializable] public class Hint
        {
            public string tag;
            [TextArea] public List<string> texts;

            public Hint(string tag, List<string> texts)
            {
                this.tag = tag;
                this.texts = texts;
            }
        }
        public List<Hint> Hints = new List<Hint>();

        private void OnDisable() => txt.text = String.Empty;

        private void Awake()
        {
            maskTransform.anchorMin = new Vector2(0, 1);
            txt.text = String.Empty;
        }

        public void Stop()
        {
            txt.text = String.Empty;
            StopAllCoroutines();
            maskTransform.gameObject.SetActive(false);
            maskTransform.anchorMin = new Vector2(0, 1);
        }
        public void Type(string tag, Action done = null)
        {
            var texts = Hints.FirstOrDefault(x => x.tag == tag)?.texts;
            // An unknown tag still calls done, so a chained sequence keeps going.
            if (texts == null)
            {
                Debug.Log("Texts not found");
                done?.Invoke();
                return;
            }

            StartCoroutine(_Type(texts, done));
        }

        public void Type(List<string> texts, Action done = null)
            => StartCoroutine(_Type(texts, done));

        private IEnumerator _Type(List<string> texts, Action done)
        {
            // A half-second pause comes before the first letter.
            yield return new WaitForSeconds(0.5f);
            for (int i = 0; i < texts.Count; i++)
            {
                for (int j = 0; j < texts[i].Length; j++)
                {
                    pm.soundManager.PlayOneShot("Type", 1.0f);
                    // The trailing underscore acts as a cursor, and each letter plays the Type
                    // sound.
                    txt.text = texts[i].Substring(0, j + 1) + "_";
                    yield return new WaitForSeconds(typingInterval);
                }

                bool on = true;
                float pageShownTime = Time.timeSinceLevelLoad;
                // With pageStayTime 2 and half-second waits, the cursor toggles about four times,
                // starting hidden, before the next page.
                while (Time.timeSinceLevelLoad - pageShownTime < pageStayTime)
                {
                    on = !on;
                    txt.text = texts[i] + (on ? "_" : String.Empty);
                    yield return new WaitForSeconds(0.5f);
                }
            }

            if (done != null)
                done.Invoke();
        }

        public void ScrollDown(Action done)
        {
            // Already fully open, so done runs at once.
            if (maskTransform.anchorMin.y == 0)
            {
                done.Invoke();
                return;
            }
            StartCoroutine(Scroll(true, done));
        }

        public void ScrollUp(Action done = null)
        {
            if (maskTransform.anchorMin.y == 1)
            {
                done?.Invoke();
                return;
            }
            pm.soundManager.PlayOneShot("Hint", 1.0f);
            StartCoroutine(Scroll(false, done));
        }

        private IEnumerator Scroll(bool down, Action done)
        {
            maskTransform.gameObject.SetActive(true);
            float accelerator = 1f;

            // accelerator falls from 1 by scrollSpeed per second, so the default 0.5 takes about
            // two seconds, and the sine of accelerator times 90 degrees eases from 1 toward 0.
            while (accelerator > 0.01f)
            {
                float num = Mathf.Sin(accelerator * 90 * Mathf.Deg2Rad);
                // Down moves the anchor from 1 to 0, and up moves it from 0 to 1.
                maskTransform.anchorMin = new Vector2(0, down ? num : 1f - num);
                accelerator -= scrollSpeed * Time.deltaTime;

                yield return new WaitForEndOfFrame();
            }

            // Snaps to the exact end value, since the loop stops just above 0.01.
            maskTransform.anchorMin = new Vector2(0, down ? 0 : 1);

            if (!down)
            {
                txt.text = String.Empty;
                maskTransform.gameObject.SetActive(false);
            }

            if (done != null)
                done.Invoke();
        }
    }
}
