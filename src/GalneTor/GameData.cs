/*
 * Keeps one persistent holder of game data. The first instance survives scene loads, takes
 * ModelInfo under it and destroys any later copies. Objects stored under string keys are
 * reparented beneath it, so they outlive scene changes until removed. Retaining, cloning and
 * removing all go through the same dictionary, and a static dictionary holds shared values without
 * needing an instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GalneTor
{
    public class GameData : MonoBehaviour
    {
        public GameFrame frame;

        [Space]
        public Text defaulText;

        public Dictionary<string, GameObject> Retains
        {
            get { return retains; }
        }

        Dictionary<string, GameObject> retains = new Dictionary<string, GameObject>();

        public static Dictionary<string, object> SharedData = new Dictionary<string, object>();


        static GameData m_instance = null;

        /// <summary>
        /// When no instance is registered, a prefab is loaded from Resources and instantiated, its
        /// Awake registers it, and its component is returned.
        /// </summary>
        public static GameData Instance
        {
            get
            {     
                if (m_instance == null)
                {
                    var go = GameObject.Instantiate<GameObject>(Resources.Load<GameObject>("[GameData]"));
                    go.name = "[GameData]";
                    return go.GetComponent<GameData>();
                }

                return m_instance;
            }
        }

        ModelInfo modelInfo;

        void Awake()
        {
            // Later copies, including ones created by the Instance getter, destroy themselves so
            // that only the first one survives.
            if (m_instance != null)
            {
                Destroy(gameObject);
                return;
            }
            else
            {
                m_instance = this;
                DontDestroyOnLoad(gameObject);

                modelInfo = ModelInfo.Instance;
                modelInfo.transform.SetParent(transform);
            }
        }

        public void Init()
        {
        }

        public string GetModuleName(string moduleName)
        {
            // Concatenates frame name, version and module name; name Game, version 2 and module
            // menu give Game2_menu.
            return frame.Name + frame.Version + "_" + moduleName;
        }

        public GameObject GetObject(string key)
        {
            GameObject go = null;

            if (retains.ContainsKey(key))
            {
                go = retains[key];
            }

            return go;
        }

        public void RetainObject(GameObject go, string key)
        {

            // The existing entry is dropped first. Its object is destroyed only when it differs
            // from the one being stored, so retaining the same object again keeps it.
            if (retains.ContainsKey(key))
            {
                Debug.LogWarningFormat("Already Contains Object [{0}]", key);

                RemoveObject(key, retains[key] != go);
            }

            retains[key] = go;

            go.transform.SetParent(transform);
        }

        public GameObject CloneObject(GameObject go, string key, bool replace = false)
        {
            var itemGo = GameObject.Instantiate(go, go.transform.position, go.transform.rotation);
            itemGo.transform.position = go.transform.position;
            itemGo.transform.localScale = go.transform.localScale;
            itemGo.transform.rotation = go.transform.rotation;
            // After the source transform is copied, the clone is moved to (1024, 1024, 1024).
            itemGo.transform.position = Vector3.one * 1024;

            itemGo.SendMessage("OnCloneObject", go, SendMessageOptions.DontRequireReceiver);

            // When the key is taken and replace is false, the clone is returned but neither stored
            // nor reparented, so the caller owns it.
            if (retains.ContainsKey(key))
            {
                Debug.LogWarningFormat("Already Contains Object [{0}]", key);

                if (replace)
                {
                    RemoveObject(key);

                    retains[key] = itemGo;
                    itemGo.transform.SetParent(transform);
                }
            }
            else
            {
                retains[key] = itemGo;
                itemGo.transform.SetParent(transform);
            }

            return itemGo;
        }

        public void RemoveObject(string key, bool delete = true)
        {
            GameObject go = null;

            if (retains.ContainsKey(key))
            {
                go = retains[key];
                retains.Remove(key);

                // With delete false, the object only leaves the dictionary and stays parented
                // under this holder.
                if (delete)
                {
                    GameObject.DestroyImmediate(go);
                }
            }
        }

        public void RemoveAllObject(bool delete = true)
        {
            
            var enumer = retains.Values.GetEnumerator();

            while (enumer.MoveNext())
            {
                if (delete)
                {
                    GameObject.DestroyImmediate(enumer.Current);
                }
            }
            retains.Clear();
        }
    }
}
