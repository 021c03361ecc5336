/*
 * Keeps a child overlay named by NAMEDEBUG under this UI element in step with the serialized
 * _debugLayer flag. Start caches the RectTransform and adds the overlay if the flag is set. While
 * GameKit.isEdior holds, LateUpdate reapplies the flag on any frame the overlay's active state
 * differs. The overlay is created once and afterwards only shown or hidden.
 */
using UnityEngine;

namespace GalneTor
{
    public class LayerKit : MonoBehaviour
    {

        private RectTransform _rtTran;
        const string NAMEDEBUG = "[debug]";
        [SerializeField]
        private bool _debugLayer = true;
        /// <summary>
        /// 操作遮罩
        /// </summary>
        private bool debugLayer
        {
            // Reports the overlay's actual state, so a missing child reads as false.
            get
            {
                Transform di = GetDebugLayer();
                return null != di && di.gameObject.activeSelf;
            }
            // Turning off only deactivates the child without destroying it, so turning on later
            // reactivates the same object.
            set
            {
                _debugLayer = value;
                if (_debugLayer)
                {
                    addDebugLayer();
                }
                else
                {
                    Transform di = GetDebugLayer();
                    if (null != di)
                    {
                        di.gameObject.SetActive(false);
                    }
                }
            }
        }

        void Start()
        {
            _rtTran = gameObject.GetComponent<RectTransform>();
            if (_debugLayer)
            {
                addDebugLayer();
            }
        }

        void LateUpdate()
        {
            //Debug
            if (GameKit.isEdior && debugLayer != _debugLayer)
            {
                debugLayer = _debugLayer;
            }
        }

        void addDebugLayer()
        {
            // Before Start has cached _rtTran, nothing is added.
            if (null == _rtTran)
            {
                return;
            }
            Transform di = GetDebugLayer();
            if (null != di)
            {
                di.gameObject.SetActive(true);
                return;
            }
            if (GameKit.isEdior)
            {
                // The overlay copies this element's current size once and does not follow later
                // resizes.
                Vector2 Size = _rtTran.rect.size;
                GameObject goDebug = new GameObject(NAMEDEBUG);
                UnityEngine.UI.RawImage image = goDebug.AddComponent<UnityEngine.UI.RawImage>();
                image.raycastTarget = false;
                image.rectTransform.SetParent(transform);
                image.rectTransform.sizeDelta = new Vector2(Size.x, Size.y);
                image.transform.localPosition = new Vector3(0, 0, 0);
                image.transform.localScale = Vector3.one;
            }
        }

        Transform GetDebugLayer()
        {
            // Find without a path searches direct children by name only.
            return transform.Find(NAMEDEBUG);
        }
    }
}
