/*
 * Marks a UI tool as done by attaching a child marker cloned from a template, then reports
 * completion through a callback. SetDone creates the marker and stores the callback. When the
 * marker is animated, it stays at zero scale until PlayAnimItemDone flies a second clone onto it,
 * and only then does the callback run. The doneAdding flag links those two calls so that the
 * fly-in runs once per SetDone. CheckPreDoneTool lets one tool require another to be done first,
 * and pulses the other tool when it is not.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GalneTor
{
	[DisallowMultipleComponent]
    public class BenchTool : MonoBehaviour
    {
        [Space]
        [SerializeField]
        GameObject doneItemTemplate;
        /// <summary>
        /// Local position of the marker under this object; the default places it 30 units right and
        /// 30 down.
        /// </summary>
        [SerializeField]
        Vector2 doneItemOffset = new Vector2(30, -30);
        [SerializeField]
        bool doneItemAnim = true;
        /// <summary>
        /// When this is false and animation is on, SetDone leaves the marker at zero scale and the
        /// callback pending until PlayAnimItemDone is called.
        /// </summary>
        [SerializeField]
        bool doneAnimImmediately;
        /// <summary>
        /// World position where the flying clone starts; when unset, the SidebarData target node is
        /// used, and failing that the world origin.
        /// </summary>
        [SerializeField]
        Transform doneAnimStartTarget;
        [SerializeField]
        string tagDoneAnimParent = "Canvas";
        [SerializeField]
        bool autoDisable;

        Transform itemDone;

        /// <summary>
        /// True only while a marker exists and is itself active; deactivating the marker makes the
        /// tool not done, so the next SetDone builds a new marker.
        /// </summary>
        public bool IsDone
        {
            get
            {
                var result = false;

                if (null != itemDone && itemDone.gameObject.activeSelf)
                {
                    result = true;
                }

                return result;
            }
        }

        const string doneName = "[done]";


        Sequence mActionSeq;
        Action<BenchTool> mCallback;

        /// <summary>
        /// Set by an animated SetDone and cleared as soon as the fly-in starts, so PlayAnimItemDone
        /// animates at most once per SetDone.
        /// </summary>
        [HideInInspector]
        public bool doneAdding = false;

        public void SetDone(Action<BenchTool> callback = null)
        {
            // An already done tool returns here without storing or invoking the new callback.
            if (IsDone)
            {
                return;
            }

            AddItemDone();

            mCallback = callback;

            if (doneItemAnim)
            {
                doneAdding = true;
                itemDone.localScale = Vector3.zero;

                if (doneAnimImmediately)
                {
                    PlayAnimItemDone();
                }
            }
            else
            {
                GamePageManager.PlayParticle(EGameParticle.TOGETHER, itemDone.position);

                if (null != mCallback)
                {
                    mCallback(this);
                }
            }

            if (autoDisable)
            {
                UGUIDrag drag = GetComponent<UGUIDrag>();
                if(null != drag)
                {
                    drag.enabled = false;
                }

                UITouch touch = GetComponent<UITouch>();
                if (null != touch)
                {
                    touch.enabled = false;
                }

                UITouchScale ts = GetComponent<UITouchScale>();
                if (null != ts)
                {
                    ts.enabled = false;
                }

                BaseTool baseTool = GetComponent<BaseTool>();

                if (null != baseTool)
                {
                    baseTool.enabled = false;
                }
            }
        }

        public bool CheckPreDoneTool(BenchTool preCheckTool)
        {
            if (null == preCheckTool)
            {
                return true;
            }

            // The pulse goes to scale 1.2 and back twice, 0.2 s per step and 0.8 s in all, and
            // ends at (1,1,1). Killing the old sequence and the target's tweens first makes
            // repeated checks restart it rather than stack.
            if (!preCheckTool.IsDone)
            {
                Transform iconTrans = preCheckTool.transform;
                Vector3 originScale = Vector3.one;
                var dt = 0.2f;
                float duration = 0.4f;

                if (null != mActionSeq)
                {
                    mActionSeq.Kill(false);
                }
                mActionSeq = DOTween.Sequence();
                iconTrans.DOKill(false);

                mActionSeq.Append(iconTrans.DOScale(originScale * (1 + dt), duration / 2f));
                mActionSeq.Append(iconTrans.DOScale(new Vector3(originScale.x, originScale.y, 1f), duration / 2f));
                mActionSeq.Append(iconTrans.DOScale(originScale * (1 + dt), duration / 2f));
                mActionSeq.Append(iconTrans.DOScale(new Vector3(originScale.x, originScale.y, 1f), duration / 2f));
                mActionSeq.OnComplete(() =>
                {
                });

                mActionSeq.Play();
            }

            return preCheckTool.IsDone;
        }

        private void AddItemDone()
        {
            if (IsDone)
            {
                return;
            }

            // The marker is parented first and its local position, scale and rotation are
            // overwritten afterwards, so with the defaults it sits at (30, -30, 0) at scale one.
            itemDone = CreateItemDone();
            itemDone.name = doneName;
            itemDone.gameObject.SetActive(true);
            itemDone.SetParent(transform);
            itemDone.localPosition = Vector3.zero + new Vector3(doneItemOffset.x, doneItemOffset.y);
            itemDone.localScale = Vector3.one;
            itemDone.localEulerAngles = Vector3.zero;
        }

        Transform CreateItemDone()
        {
            GameObject item = GameObject.Instantiate<GameObject>(doneItemTemplate);
            item.SetActive(true);
            return item.transform;
        }

        void OnAnimItemDone()
        {
            // This proceeds only when a marker exists, animation is enabled and an animated
            // SetDone is still pending.
            if (!IsDone || !doneItemAnim || !doneAdding)
            {
                return;
            }

            doneAdding = false;

            Transform clone = CreateItemDone();

            GameObject canvas = GameObject.FindGameObjectWithTag(tagDoneAnimParent);

            if (null == canvas)
            {
                canvas = transform.gameObject;
            }

            clone.SetParent(canvas.transform);

            Toggle tog = clone.GetComponent<Toggle>();

            float duration = 0.5f;

            clone.position = Vector3.zero;

            if (doneAnimStartTarget)
            {
                clone.position = doneAnimStartTarget.position;
            }
            else
            {
                SidebarData sd = GetComponent<SidebarData>();

                if (null != sd && null != sd.targetNode)
                {
                    clone.position = sd.targetNode.transform.position;
                }
            }
                
            clone.localScale = Vector3.zero;

            Sequence seq = DOTween.Sequence();
            // Runs before the tweens: it switches on a Toggle if the clone has one and hides the
            // clone's Image, shows the block layer that completion removes, and plays a particle
            // at the start point.
            seq.AppendCallback(() =>
            {
                if (null != tog)
                {
                    tog.isOn = true;
                    clone.GetComponent<Image>().enabled = false;
                }

                BlockLayer.Show("BlockLayer2");
                GamePageManager.PlayParticle(EGameParticle.QUANPING, clone.position,"UI/star_shine");
            });

			// The animation has two 0.5 s phases. The first is a full z turn while growing from 0
			// to 4 times; the second is another turn while shrinking to 1 and moving to the marker
			// position read here.
			seq.Append(clone.DORotate(new Vector3(0, 0, 360), duration, RotateMode.WorldAxisAdd));
            seq.Join(clone.DOScale(Vector3.one * 4, duration));
			seq.Append(clone.DORotate(new Vector3(0, 0, 360), duration, RotateMode.WorldAxisAdd));
            seq.Join(clone.DOMove(itemDone.position, duration));
            seq.Join(clone.DOScale(Vector3.one, duration));

            // The clone is destroyed and the marker revealed at scale one before the block layer
            // is removed and the callback invoked.
            seq.OnComplete(() =>
            {
                GamePageManager.PlayParticle(EGameParticle.TOGETHER, itemDone.position);

                GameObject.DestroyImmediate(clone.gameObject, false);

                itemDone.localScale = Vector3.one;

                BlockLayer.Remove(0);

                if (null != mCallback)
                {
                    mCallback(this);
                }
            });

            seq.Play();
        }

        /// <summary>
        /// Does nothing unless an animated SetDone is still pending.
        /// </summary>
        public void PlayAnimItemDone()
        {
            OnAnimItemDone();
        }
    }
}
