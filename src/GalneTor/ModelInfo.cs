/*
 * Keeps one shared table of string values keyed by ITEMKEY, reached through the lazily created
 * Instance. Every value is stored as text: the int and bool setters convert with ToString, and the
 * typed getters parse it back or return a default when the key is absent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace GalneTor
{
    /// <summary>
    /// 模型信息
    /// </summary>
    public class ModelInfo : MonoBehaviour
    {
        /// <summary>
        /// NONE takes the value 0 and DRESS is fixed at 1001.
        /// </summary>
        [Serializable]
        public enum ITEMKEY
        {
            NONE,

            //换装
            DRESS = 1001,
        }

        public static string CLONE_MODEL_PLAYER = "CLONE_MODEL_PLAYER";

        public static string CLONE_BAG = "CLONE_BAG";

        public static string CLONE_LAYER_LIPSTICK = "CLONE_LAYER_LIPSTICK";

        public static string CLONE_MATCHPK_MODEL = "CLONE_MATCHPK_MODEL";

        static ModelInfo m_instance = null;

        /// <summary>
        /// With no instance, a new GameObject gets a ModelInfo added; AddComponent runs its Awake
        /// at once, which stores it in m_instance, so later calls return that same object.
        /// </summary>
        public static ModelInfo Instance
        {
            get
            {     
                if (m_instance == null)
                {
                    var go = new GameObject("[ModelInfo]");
                    return go.AddComponent<ModelInfo>();
                }

                return m_instance;
            }
        }

        Dictionary<ITEMKEY, string> infos = new Dictionary<ITEMKEY, string>();

        /// <summary>
        /// A second ModelInfo destroys its whole GameObject, so the first one stays the instance.
        /// </summary>
        void Awake()
        {
            if (m_instance != null)
            {
                Destroy(gameObject);
                return;
            }
            else
            {
                m_instance = this;
            }
        }

        /// <summary>
        /// Overwrites any earlier value for the key.
        /// </summary>
        public void SetInfo(ITEMKEY key, string value)
        {
            infos[key] = value;
        }

        public void SetInfo(ITEMKEY key, int value)
        {
            SetInfo(key, value.ToString());
        }

        public void SetInfo(ITEMKEY key, bool value)
        {
            SetInfo(key, value.ToString());
        }

        public string GetInfoString(ITEMKEY key)
        {
            string rt = null;

            if (infos.ContainsKey(key))
            {
                rt = infos[key];
            }

            return rt;
        }

        /// <summary>
        /// Returns int.MinValue when the key is missing or empty; int.Parse throws on text that is
        /// not a whole number.
        /// </summary>
        public int GetInfoInt(ITEMKEY key)
        {
            int rt = int.MinValue;

            var str = GetInfoString(key);

            if (!string.IsNullOrEmpty(str))
            {
                rt = int.Parse(str);
            }

            return rt;
        }

        /// <summary>
        /// Missing or empty gives false; Convert.ToBoolean reads the "True" or "False" text the
        /// bool overload writes and throws on other text.
        /// </summary>
        public bool GetInfoBool(ITEMKEY key)
        {
            bool rt = false;

            var boolString = GetInfoString(key);

            if (!string.IsNullOrEmpty(boolString))
            {
                rt = Convert.ToBoolean(boolString);
            }

            return rt;
        }
    }
}
