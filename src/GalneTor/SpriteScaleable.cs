/*
 * Lets the pointer resize a 2D object uniformly by dragging toward or away from it, with the same
 * press, drag and click tracking as a rotatable sprite. Each drag step measures the pointer's
 * distance from the target's screen position before and after the move and multiplies the X and Y
 * scale by their ratio. After input handling, every Update also sets the keepScaleItems to the
 * inverse of the target's X scale.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace GalneTor
{
    public class SpriteScaleable : MonoBehaviour
    {
        public Transform target;

        public Transform[] keepScaleItems;

        public LayerMask layerMask = 1;

        private Collider2D m_col;

        bool checkOnUGUI = true;

        bool m_isDown;
        float m_touchTimeDelta;
        Vector3 posMoved;

        /// <summary>
        /// Set at press from the pointer to the target in world space, then added to both pointer
        /// positions before distances are measured.
        /// </summary>
        private Vector3 posTouchOffset;

        private Camera rayCastCamera;

        private Vector2 originalPosition;

        void Start()
        {
            if (!target)
            {
                target = transform;
            }

            rayCastCamera = Camera.main;

            m_col = GetComponent<Collider2D>();
        }

        void Update()
        {
            if (m_col == null || !m_col.enabled)
            {
                return;
            }

            if (Input.GetMouseButtonDown(0) && (!checkOnUGUI || !InputUtil.CheckMouseOnUI()))
            {
                Collider2D[] cols = Physics2D.OverlapPointAll(Camera.main.ScreenToWorldPoint(Input.mousePosition), layerMask);
                if (cols != null && cols.Length > 0 && cols[0] == m_col)
                {
                    m_isDown = true;
                    m_touchTimeDelta = Time.realtimeSinceStartup;

                    posMoved = Input.mousePosition;

                    OnTouchBegan();
                }
            }
            else if (m_isDown && Input.GetMouseButton(0) && posMoved != Input.mousePosition)
            {
                // posMoved is updated only after this call, so during scaling it still holds the
                // previous pointer position.
                OnTouchMoved();
                posMoved = Input.mousePosition;
            }

            if (m_isDown && Input.GetMouseButtonUp(0))
            {
                if (Time.realtimeSinceStartup - m_touchTimeDelta < 0.5f)
                {
                    Collider2D[] cols = Physics2D.OverlapPointAll(Camera.main.ScreenToWorldPoint(Input.mousePosition), layerMask);
                    if (cols != null && cols.Length > 0 && cols[0] == m_col)
                    {
                        OnClick();
                    }
                }

                m_isDown = false;

                OnTouchEnded();

            }

            if(null != keepScaleItems && keepScaleItems.Length > 0)
            {
                for(int i = 0; i < keepScaleItems.Length; ++i)
                {
                    var go = keepScaleItems[i];

                    if(target.localScale.x != 0.0f)
                    {
                        var localScale = go.localScale;

                        // X and Y both take the inverse of the target's X scale, so target X 2
                        // gives 0.5 and -2 gives -0.5; Z is untouched, and a target X of exactly 0
                        // skips the item.
                        localScale.x = 1.0f / target.localScale.x;
                        localScale.y = localScale.x;

                        go.localScale = localScale;
                    }
                }
            }
        }


        float VectorAngle(Vector2 from, Vector2 to)
        {
            float angle;

            Vector3 cross = Vector3.Cross(from, to);

            angle = Vector2.Angle(from, to);

            return cross.z > 0 ? -angle : angle;
        }

        public void OnTouchBegan()
        {
            Vector3 targetScreenPos = rayCastCamera.WorldToScreenPoint(target.position);

            Vector3 touchPos = new Vector3(Input.mousePosition.x, Input.mousePosition.y, targetScreenPos.z);

            posTouchOffset = target.position - rayCastCamera.ScreenToWorldPoint(touchPos);
        }

        public void OnTouchScale()
        {
            Vector3 targetScreenPos = rayCastCamera.WorldToScreenPoint(target.position);
            Vector2 posPreOffset = posMoved + posTouchOffset - targetScreenPos;
            Vector2 posCurrentOffset = Input.mousePosition + posTouchOffset - targetScreenPos;

            float oldLength = posPreOffset.magnitude;
            float newLength = posCurrentOffset.magnitude;

            float scale = 1;
            // Ratio of new to old distance, e.g. 100 to 150 pixels gives 1.5; an old distance near
            // zero keeps 1 instead of dividing by it.
            if (Mathf.Abs(oldLength) > 0.000001f)
            {
                scale = newLength / oldLength;
            }

            var angle = VectorAngle(posPreOffset, Vector2.right);

            float selfAngle = target.localEulerAngles.z;

            // localEulerAngles.z lies in 0 to 360; each range decides from the drag direction
            // whether to flip the sign, and the last one shifts the angle below zero to reuse the
            // first test.
            if (selfAngle >= 0 && selfAngle < 180)
            {
                if (angle - selfAngle < 0 && angle - selfAngle > -180)
                {
                    scale = -scale;
                }
            }
            else if (selfAngle < 270)
            {
                if (Mathf.Abs(angle) > 90)
                {
                    scale = -scale;
                }
            }
            else if (selfAngle < 360)
            {
                selfAngle -= 360;
                if (angle - selfAngle < 0 && angle - selfAngle > -180)
                {
                    scale = -scale;
                }
            }

            Vector3 localScale = target.localScale;

            // Above 0.1 the current sign of X always wins, so the flip chosen above only applies
            // while X is within 0.1 of zero, letting the sprite pass into a mirrored scale.
            if(Mathf.Abs(localScale.x) > 0.1f)
            {
                int sign = localScale.x > 0 ? 1 : -1;
                scale = Mathf.Abs(scale) * sign;
            }

            // The size is the absolute X scale times the ratio, written to X and Y alike: X -2
            // with ratio 1.5 gives -3 for both, and Z is kept.
            target.localScale = new Vector3(Mathf.Abs(localScale.x) * scale, Mathf.Abs(localScale.x) * scale, localScale.z);
        }

        public void OnTouchMoved()
        {
            OnTouchScale();
        }

        public void OnTouchEnded()
        {

        }

        public void OnClick()
        {

        }
    }
}
