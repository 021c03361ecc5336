/*
 * Turns Unity animation events into EventData records for subscribers of onDragonBoneEvent,
 * unpacking name, string parameter and sound from the '$'-separated string parameter and copying
 * the int and float parameters as they are.
 */
using System;
using UnityEngine;

namespace Bone2D
{
    [Serializable]
    public class EventData
    {
        public string eventName;
        public string stringParam;
        public int intParam;
        public float floatParam;
        public string sound;
    }

    /// <summary>
    /// 动画事件处理
    /// </summary>
    [DisallowMultipleComponent]
    public class AnimEvent : MonoBehaviour
    {
        public event Action<EventData> onDragonBoneEvent;

        public void OnAnimEvent(AnimationEvent evt)
        {
            // With no subscribers, nothing is parsed or allocated.
            if (onDragonBoneEvent != null)
            {
                EventData _data = new EventData();

                if (!string.IsNullOrEmpty(evt.stringParameter) && evt.stringParameter.Length > 0)
                {
					// For example, "attack$hit$swing" gives eventName "attack", stringParam "hit"
					// and sound "swing". Missing or empty segments leave those fields null, and
					// any segments past the third are ignored.
					string[] _arr = evt.stringParameter.Split('$');
					_data.eventName = _arr[0];
					if(_arr.Length > 1 && !string.IsNullOrEmpty(_arr[1]))
					{
						_data.stringParam = _arr[1];
					}
					if(_arr.Length > 2 && !string.IsNullOrEmpty(_arr[2]))
					{
						_data.sound = _arr[2];
					}
                }
                _data.intParam = evt.intParameter;
                _data.floatParam = evt.floatParameter;

                onDragonBoneEvent(_data);
            }
        }
    }
}
