/*
 * Animates a GameObject in and out of view with DOTween: it slides between its starting position
 * and that position plus an offset, scales between two values, pulses, or scales and moves to a
 * target. Awake captures the starting position and scale once, and every move is measured from
 * those captured values. Each public action first passes through SwitchToState, which ignores a
 * repeat of the state already running and otherwise kills running tweens. RunAction then starts an
 * empty sequence whose completion, after the optional delay, runs the real tween, the sound effect
 * and the caller's callback.
 */
using DG.Tweening;
using UnityEngine;

namespace GalneTor
{
    [DisallowMultipleComponent]
    public class ActionKit : MonoBehaviour
    {
        /// <summary>
        /// When true, Awake places the object at its start position plus offsetMove right away, so
        /// it begins displaced and ready for MoveIn.
        /// </summary>
        public bool autoInitOffset = true;
        /// <summary>
        /// Displacement from the original position that MoveOut ends at and MoveIn returns from. It
        /// is in anchored units with a RectTransform and in local units otherwise.
        /// </summary>
        public Vector2 offsetMove = Vector2.zero;
        public float duration = 0.25f;
        /// <summary>
        /// easeIn shapes entering tweens and the first step of ScaleLoop; easeOut shapes leaving
        /// tweens and the looping pulse.
        /// </summary>
        [Space]
        public Ease easeIn = Ease.OutBack;
        public Ease easeOut = Ease.InBack;
        /// <summary>
        /// Sound effect names passed to AudioManager on in and out actions; a null or empty name
        /// plays nothing.
        /// </summary>
        [Space]
        public string effectIn = "UI/RopeSwing";
        public string effectOut = "UI/RopeSwing";

        [Space]
        public float scaleMin = 0f;
        public float scaleMax = 1f;
        /// <summary>
        /// When true, MoveOut leaves toward the opposite side: with offsetMove (100, 0), MoveIn is
        /// meant to come from +100, but MoveOut ends at -100.
        /// </summary>
        public bool reverseOut = false;
        public bool autoSetMin = false;

        /// <summary>
        /// Deactivates the GameObject when an animated MoveOut finishes; ScaleOut never hides the
        /// object.
        /// </summary>
        [Space]
        [HideInInspector]
        public bool autoHideAfterActionOut = true;

        RectTransform rtTrans;
        /// <summary>
        /// The last action started. A request for the same state is ignored until another action or
        /// ResetState changes it.
        /// </summary>
        ActionState state;
        /// <summary>
        /// Captured once in Awake, so later moves return to where the object sat when it woke, not
        /// to where it is now.
        /// </summary>
        Vector2 originalAnchoredPosition;
        Vector3 originalLocalPosition;
        Vector3 originalScale;

        /// <summary>
        /// Sequence held by this component; RunAction and RunSpawn replace it, and KillAction stops
        /// it.
        /// </summary>
        Sequence mActionSeq;


        enum ActionState
        {
            NONE,
            MOVEIN,
            MOVEOUT,
            MOVETO,
            SCALEIN,
            SCALEOUT,
            SCALELOOP,
            SPAWN,
        }

        /// <summary>
        /// The position is captured before SetOffset runs, because SetOffset adds the offset to the
        /// captured value; capturing afterwards would apply the offset twice.
        /// </summary>
        void Awake()
        {
            originalScale = transform.localScale;
            originalLocalPosition = transform.localPosition;
            rtTrans = GetComponent<RectTransform>();
            if (null != rtTrans)
            {
                originalAnchoredPosition = rtTrans.anchoredPosition;
            }
            if (autoInitOffset) SetOffset(offsetMove);
            if (autoSetMin) transform.localScale = Vector3.one * scaleMin;
        }
        // Use this for initialization
        void Start()
        {

        }

        /// <summary>
        /// Moves at once without a tween and stores the offset, so later MoveOut and
        /// ReInitOriginalAnchoredPosition calls use it.
        /// </summary>
        public void SetOffset(Vector2 offset)
        {
            if (rtTrans)
            {
                rtTrans.anchoredPosition = originalAnchoredPosition + offset;
            }
            else
            {
                transform.localPosition = originalLocalPosition + (Vector3)offset;
            }
            offsetMove = offset;
        }

        /// <summary>
        /// Lets the next call for the current action run again, since SwitchToState would otherwise
        /// ignore it; running tweens keep going.
        /// </summary>
        public void ResetState()
        {
            state = ActionState.NONE;
        }

        /// <summary>
        /// Snaps to the captured original position without changing the state or any running tween.
        /// </summary>
        public void ResetPosition()
        {
            if (rtTrans)
            {
                rtTrans.anchoredPosition = originalAnchoredPosition;
            }
            else
            {
                transform.localPosition = originalLocalPosition;
            }
        }

        /// <summary>
        /// Treats the current anchored position as original plus offsetMove and works back to the
        /// original: at (300, 0) with offset (100, 0), the original becomes (200, 0). Only the
        /// RectTransform is used.
        /// </summary>
        public void ReInitOriginalAnchoredPosition()
        {
            originalAnchoredPosition = rtTrans.anchoredPosition - offsetMove;
        }

        public void SetActive(bool active)
        {
            // activeSelf ignores parents, so the object can count as active here while an inactive
            // parent still hides it.
            if (gameObject.activeSelf != active) gameObject.SetActive(active);
        }

        /// <summary>
        /// When the delay ends, activates the object and tweens it from wherever it sits back to
        /// the original position. The callback runs on completion and does not run if the action is
        /// killed first.
        /// </summary>
        public void MoveIn(float delay = 0f, System.Action callback = null)
        {
            if (!SwitchToState(ActionState.MOVEIN)) return;
            RunAction(() =>
            {
                PlayEffect(true);
                SetActive(true);
                if (rtTrans)
                {
                    rtTrans.DOAnchorPos(originalAnchoredPosition, duration).SetEase(easeIn).OnComplete(() =>
                    {
                        if (null != callback)
                        {
                            callback();
                        }
                    });
                }
                else
                {
                    transform.DOLocalMove(originalLocalPosition, duration).SetEase(easeIn).OnComplete(() =>
                    {
                        if (null != callback)
                        {
                            callback();
                        }
                    });
                }
            }, delay);
        }

        public void MoveOut(float delay = 0f, System.Action callback = null)
        {
            if (!SwitchToState(ActionState.MOVEOUT)) return;
            RunAction(() =>
            {
                PlayEffect(false);
                // Worked out when the delay ends, so a change to offsetMove during the delay is
                // used.
                Vector2 moveOffset = reverseOut? offsetMove * -1f : offsetMove;
                if (rtTrans)
                {
                    // An already inactive object jumps straight to the out position and the
                    // callback runs at once, with no tween and no hide.
                    if (gameObject.activeSelf)
                    {
                        rtTrans.DOAnchorPos(originalAnchoredPosition + moveOffset, duration).SetEase(easeOut).OnComplete(() =>
                        {
                            if (autoHideAfterActionOut) SetActive(false);
                            if (null != callback)
                            {
                                callback();
                            }
                        });
                    }
                    else
                    {
                        rtTrans.anchoredPosition = originalAnchoredPosition + moveOffset;
                        if (null != callback)
                        {
                            callback();
                        }
                    }
                }
                else if (gameObject.activeSelf)
                {
                    transform.DOLocalMove(originalLocalPosition + (Vector3)moveOffset, duration).SetEase(easeOut).OnComplete(() =>
                    {
                        if (autoHideAfterActionOut) SetActive(false);
                        if (null != callback)
                        {
                            callback();
                        }
                    });
                }
                else
                {
                    transform.localPosition = originalLocalPosition + (Vector3)moveOffset;
                    if (null != callback)
                    {
                        callback();
                    }
                }
            }, delay);
        }

        public void ScaleIn(float delay = 0f, System.Action callback = null)
        {
            if (!SwitchToState(ActionState.SCALEIN)) return;
            // Set before the delay, so the object sits at scaleMin during the wait; it is only
            // activated after the delay.
            transform.localScale = Vector3.one * scaleMin;
            RunAction(() =>
            {
                PlayEffect(true);
                SetActive(true);
                transform.DOScale(scaleMax, duration).SetEase(easeIn).OnComplete(() =>
                {
                    if (null != callback)
                    {
                        callback();
                    }
                });
            }, delay);
        }

        public void ScaleOut(float delay = 0f, System.Action callback = null)
        {
            if (!SwitchToState(ActionState.SCALEOUT)) return;
            // Set before the delay, so the object jumps to scaleMax at once even when it shrinks
            // later.
            transform.localScale = Vector3.one * scaleMax;
            RunAction(() =>
            {
                PlayEffect(false);
                // An inactive object just snaps to scaleMin and the callback runs at once.
                if (gameObject.activeSelf)
                {
                    transform.DOScale(scaleMin, duration).SetEase(easeOut).OnComplete(() =>
                    {
                        if (null != callback)
                        {
                            callback();
                        }
                    });
                }
                else
                {
                    transform.localScale = Vector3.one * scaleMin;
                    if (null != callback)
                    {
                        callback();
                    }
                }
            }, delay);
        }

        /// <summary>
        /// Tweens to (origin, origin) and keeps z, then pulses forever toward factor times that
        /// vector, z included. With origin 1 and factor 1.1, x and y yoyo between 1 and 1.1, each
        /// half taking durationOut. There is no callback, and the pulse runs until another action
        /// or KillAction stops it.
        /// </summary>
        public void ScaleLoop(float origin = 1f, float factor = 1.1f, float durationIn = 0.5f, float durationOut = 0.5f)
        {
            if (!SwitchToState(ActionState.SCALELOOP)) return;
            RunAction(() =>
            {
                SetActive(true);
                Vector3 scale = new Vector3(origin, origin, transform.localScale.z);
                transform.DOScale(scale, durationIn).SetEase(easeIn).OnComplete(() =>
                {
                    // This loop is not stored in mActionSeq; KillAction still stops it because it
                    // kills every tween that targets the transform.
                    transform.DOScale(scale * factor, durationOut).SetEase(easeOut).SetLoops(-1, LoopType.Yoyo);
                });
            }, 0f);
        }

        /// <summary>
        /// 放大+移动
        /// </summary>
        /// <param name="toScale"></param>
        /// <param name="toPosition"></param>
        /// <param name="d"></param>
        /// <param name="isLocalMovel"></param>
        /// <param name="callback"></param>
        public void RunSpawn(float toScale, Vector2 toPosition, float d = 0.5f, bool isLocalMovel = true, System.Action callback = null)
        {
            if (!SwitchToState(ActionState.SPAWN)) return;
            // The state is cleared straight after switching, so repeated RunSpawn calls each
            // restart the spawn, and any following action is never treated as a repeat.
            state = ActionState.NONE;
            RunAction(() =>
            {
                SetActive(true);
                // Runs inside the completion of the timer sequence from RunAction and replaces
                // mActionSeq with one that scales and moves together over d seconds.
                mActionSeq.Kill();
                mActionSeq = DOTween.Sequence();
                if (rtTrans)
                {
                    mActionSeq.Append(rtTrans.DOScale(toScale, d));
                    // isLocalMovel chooses whether toPosition is taken relative to the parent or
                    // in world space.
                    if (isLocalMovel) mActionSeq.Join(rtTrans.DOLocalMove(toPosition, d));
                    else mActionSeq.Join(rtTrans.DOMove(toPosition, d));
                    mActionSeq.OnComplete(() =>
                    {
                        if (null != callback)
                        {
                            callback();
                        }
                    }).Play(); ;
                }
                else
                {
                    mActionSeq.Append(transform.DOScale(toScale, d));
                    // This branch keeps the current z, while the RectTransform branch passes
                    // toPosition with z set to 0.
                    if (isLocalMovel) mActionSeq.Join(transform.DOLocalMove(new Vector3(toPosition.x, toPosition.y, transform.localPosition.z), d));
                    else mActionSeq.Join(transform.DOMove(new Vector3(toPosition.x, toPosition.y, transform.position.z), d));
                    mActionSeq.OnComplete(() =>
                    {
                        if (null != callback)
                        {
                            callback();
                        }
                    }).Play();
                }

            }, 0f);
        }

        /// <summary>
        /// Builds an empty sequence that serves only as a timer. With a delay above 0.01 seconds,
        /// callback runs after that delay; otherwise it runs when the empty sequence completes.
        /// Killing the sequence before then drops the callback.
        /// </summary>
        public void RunAction(TweenCallback callback, float delay = 0)
        {
            KillAction();
            mActionSeq = DOTween.Sequence();
            if (delay > 0.01f)
            {
                mActionSeq.SetDelay(delay);
            }
            mActionSeq.OnComplete(callback);
            mActionSeq.Play();
        }

        /// <summary>
        /// Stops the stored sequence and every tween targeting this GameObject or its transform,
        /// which covers the DOAnchorPos, DOLocalMove and DOScale tweens started here.
        /// </summary>
        public void KillAction()
        {
            if (null != mActionSeq) mActionSeq.Kill();
            DOTween.Kill(this.gameObject);
            DOTween.Kill(this.transform);
        }

        /// <summary>
        /// Returns false for a repeat of the current state, so a second MoveIn call keeps the first
        /// tween; a new state kills running tweens before it starts.
        /// </summary>
        bool SwitchToState(ActionState toState)
        {
            bool needStart = false;
            if (state != toState)
            {
                KillAction();
                needStart = true;
                state = toState;
            }
            return needStart;
        }

        void PlayEffect(bool actionIn)
        {
            string effect = actionIn ? effectIn : effectOut;
            if (!string.IsNullOrEmpty(effect))
            {
                AudioManager.Instance.PlaySoundEffect(effect);
            }
        }
    }
}
