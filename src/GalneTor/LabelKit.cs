/*
 * Wraps the Text on the same GameObject so callers can set, type out, restore or clear its string.
 * Awake copies font and alignment from a shared default Text, and DOTween drives the typing.
 * ShowText remembers the last non-empty string it showed so a later empty call can bring it back.
 * DOKill stops the coroutines and tweens the other methods start.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;
using System.Collections;

namespace GalneTor
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(Text))]
    public class LabelKit : MonoBehaviour
    {

        public bool useDefaultFont = true;
        public bool useDefaultAlign = true;
        /// <summary>
        /// Looked up with GetComponent on every access; RequireComponent keeps a Text on this
        /// object.
        /// </summary>
        Text mLabel
        {
            get
            {
                return GetComponent<Text>();
            }
        }

        public string text
        {
            get
            {
                return mLabel.text;
            }
            // Enables the label first, so text assigned to a hidden label becomes visible.
            set
            {
                mLabel.enabled = true;
                mLabel.text = value;
            }
        }
        string info;
        private float mDuration;
        public float duration
        {
            get
            {
                return mDuration;
            }
            set
            {
                mDuration = value;
            }
        }

        void Awake()
        {
            duration = 0;
            // Only copies styling when a shared default Text exists; each flag lets one object
            // keep its own font or alignment.
            if (null != mLabel && null != GameData.Instance.defaulText) {
                if (useDefaultFont)
                    mLabel.font = GameData.Instance.defaulText.font;
                if (useDefaultAlign)
                    mLabel.alignment = GameData.Instance.defaulText.alignment;
            }
        }

        /// <summary>
        /// Clears the label and kills its old tween before typing; the tween has zero length, so
        /// the text and the callback come at once, and d is only stored in duration.
        /// </summary>
        public void DOText(string text, float d, Action callback = null)
        {
            if (null == mLabel)
                return;
            Clear();
            mLabel.enabled = true;
            duration = d;
            mLabel.DOText(text, 0, true).OnComplete(delegate ()
            {
                if (null != callback)
                    callback();
            });
        }
        /// <summary>
        /// Meant to run as a coroutine: it waits for the typing tween, then waits duration seconds
        /// before calling the callback.
        /// </summary>
        public IEnumerator DOTextYield(string text, float d, Action callback = null)
        {
            if (null == mLabel)
                yield break;
            Clear();
            mLabel.enabled = true;
            duration = d;
            yield return mLabel.DOText(text, 0, true).OnComplete(delegate ()
            {
            }).WaitForCompletion();
            yield return new WaitForSeconds(duration);
            if (null != callback)
                callback();
        }
        /// <summary>
        /// Kills tweens on the Text, on the GameObject and on the transform, and stops coroutines
        /// such as DOTextYield, so no callback fires later.
        /// </summary>
        public void DOKill()
        {
            if (null == mLabel)
                return;
            StopAllCoroutines();
            mLabel.DOKill();
            DOTween.Kill(gameObject);
            DOTween.Kill(transform);
        }

        public void ShowText(string text = null)
        {
            if (null == mLabel)
                return;
            // A null or empty argument shows the last remembered string instead (null before any
            // string has been shown); a non-empty one replaces it.
            if (string.IsNullOrEmpty(text))
            {
                text = info;
            }
            else
            {
                info = text;
            }
            mLabel.DOKill();
            mLabel.text = text;
            duration = 0;
        }
        /// <summary>
        /// Kills any running tween first, so a typing tween cannot write text back after clearing.
        /// </summary>
        public void Clear()
        {
            if (null == mLabel)
                return;
            mLabel.DOKill();
            mLabel.text = string.Empty;
        }
    }

}
