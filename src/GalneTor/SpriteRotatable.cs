/*
 * Lets the pointer rotate a 2D object about Z by dragging around it. Update tracks one press: it
 * begins when the left button goes down off the UI and the first collider under the pointer on
 * layerMask is this object's own, each pointer move while held calls OnTouchMoved, and release
 * ends it. OnTouchBegan must run before any rotation, since it stores the offset that
 * OnTouchRotate subtracts.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GalneTor
{
    public class SpriteRotatable : MonoBehaviour
    {
        public Transform target;

        public LayerMask layerMask = 1;

        private Collider2D m_col;

        bool checkOnUGUI = true;

        /// <summary>
        /// Keeps drag and release handling limited to presses that began on this object.
        /// </summary>
        bool m_isDown;
        float m_touchTimeDelta;
        Vector3 posMoved;

        private Camera rayCastCamera;

        private Vector2 originalPosition;

        private float originalAngle;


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
                // Only the first collider returned counts, so a press where another collider comes
                // first does not start.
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
                OnTouchMoved();

                posMoved = Input.mousePosition;
            }

            if (m_isDown && Input.GetMouseButtonUp(0))
            {
                // A release within 0.5 seconds, still over this collider, counts as a click;
                // OnTouchEnded runs in every case.
                if(Time.realtimeSinceStartup - m_touchTimeDelta < 0.5f)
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
        }


        float VectorAngle(Vector2 from, Vector2 to)
        {
            float angle;

            Vector3 cross = Vector3.Cross(from, to);

            angle = Vector2.Angle(from, to);

            // Vector2.Angle is unsigned; with to as Vector2.right the cross z equals -from.y, so
            // the result is the counter-clockwise angle of from: (0,1) gives 90, (0,-1) gives -90.
            return cross.z > 0 ? -angle : angle;
        }

        public void OnTouchBegan()
        {
            Vector3 targetScreenPos = rayCastCamera.WorldToScreenPoint(target.position);

			Vector3 touchPos = new Vector3(Input.mousePosition.x, Input.mousePosition.y, targetScreenPos.z);

            // Stores touch angle minus current rotation: rotation 30 with a touch straight above
            // (90) stores 60.
            originalAngle = VectorAngle(touchPos - targetScreenPos, Vector2.right) - target.localEulerAngles.z;
        }

        public void OnTouchRotate()
        {
            Vector3 targetScreenPos = rayCastCamera.WorldToScreenPoint(target.position);

            Vector3 touchPos = new Vector3(Input.mousePosition.x, Input.mousePosition.y, targetScreenPos.z);

            Vector2 touchPosV2 = touchPos - targetScreenPos;

            var deltaAngle = VectorAngle(touchPosV2, Vector2.right) - originalAngle;

            var localAngle = target.localEulerAngles;
            // The new z is the start rotation plus how far the touch has turned: dragging from 90
            // to 180 with 60 stored gives 120, a 90-degree turn from 30.
            localAngle.z = deltaAngle;

            target.localEulerAngles = localAngle;
        }

        public void OnTouchMoved()
        {
            OnTouchRotate();
        }

        public void OnTouchEnded()
        {

        }

        public void OnClick()
        {

        }
    }
}
