/*
 * Tags a menu entry with a MenuType and a fixed flag, and carries an offset and a saved position
 * for other code to set and read. Unity adds UITouch and ActionKit alongside it, and
 * ExecuteInEditMode makes Awake run in the editor too. Awake calls Init at most once per instance,
 * guarded by mInited, and Init only zeroes the offset.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace GalneTor
{    
    /// <summary>
    /// 菜单项，必须依赖Button组件。
    /// 修改说明：为了配合引导功能，增加了一列坐标的储存和恢复
    /// 更改日志：1、增加坐标储存
    ///          2、增加坐标恢复
    /// </summary>
    [RequireComponent(typeof(UITouch))]
    [RequireComponent(typeof(ActionKit))]
    [ExecuteInEditMode, Serializable]
    public class MenuItem : MonoBehaviour
    {
        public MenuType menuType;

        /// <summary>
        /// 标记当前结点所做的action是否不许因为规则事件而改变
        /// 例如：游戏开始之后，游戏又出现了大厅菜单，而此时，如果按钮被设置，则会按照开始之前的处理方式进行消失策略，这些可能并不是我们想要的
        /// 当然，这个概念可能需要推倒到ModelItem中的，其实也就是在显示动画结束的时候，不需要走自身退出或消失流程的动画
        /// </summary>
        [SerializeField]
        bool _isFixed;
        // 自动关闭菜单项
        public bool autoClose = true;

        /// <summary>
        /// 是否不许因为规则事件而改变属性
        /// </summary>
        public bool isFixed
        {
            // There is no setter, so the value comes only from the serialized _isFixed field set
            // in the inspector.
            get { return _isFixed; }
        }

        Vector2 _offsetFixed = Vector2.zero;

        /// <summary>
        /// 固定时候的偏移，享元模式中的外部状态
        /// </summary>
        public Vector2 offsetFixed
        {
            get { return _offsetFixed; }
            set { _offsetFixed = value; }
        }

        /// <summary>
        /// Private and not marked SerializeField, so Unity does not save it with the object; it
        /// holds only what was assigned at runtime.
        /// </summary>
        Vector2 _originalPosition;
        /// <summary>
        /// 坐标保存
        /// </summary>
        public Vector2 originalPosition
        {
            get { return _originalPosition; }
            set { _originalPosition = value; }
        }

        public void Init()
        {
            // Init is public, so callers can zero the offset again after Awake has run.
            offsetFixed = Vector2.zero;
        }

        bool mInited = false;

        void Awake()
        {
            if (!mInited)
            {
                mInited = true;
                
                Init();
            }
        }

        void Start()
        {

        }

    }
}
