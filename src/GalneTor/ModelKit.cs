/*
 * Builds child objects from a JSON layout file in edit mode. Each top-level JSON key becomes one
 * child tagged LAYOUTITEM, taken from JSON x, y, z, width and height and a PNG found under the
 * folder's images/ subfolder. A child with a matching name is reused rather than duplicated. With
 * a RectTransform the children get UI Images sized and placed in design pixels. Without one they
 * get SpriteRenderers, with positions divided by referencePixelsPerUnit and sorting orders
 * counting up from the first item's z.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

namespace GalneTor
{
    [ExecuteInEditMode]
    public class ModelKit : MonoBehaviour
    {
        /// <summary>
        /// Paths are opened with System.IO, so they resolve relative to the process's working
        /// directory.
        /// </summary>
        private const string assetsPrefix = "Assets/Game/Layouts/";

        [Tooltip("\"Assets/Game/Layouts/\"下的子目录")]
        [SerializeField]
        [Header("子目录前缀(以'/'结尾)")]
        string folderPrefix;
        string folderImages = "images";
        const string LAYOUTITEM = "LAYOUTITEM";
        int sortingOrder;

        [SerializeField]
        [Header("Json坐标文件(含扩展名)")]
        string jsonFileName = "layout.json";

        [SerializeField]
        [Header("设计宽度(Canvas下有效)")]
        float width = 768;
        [SerializeField]
        [Header("设计高度(Canvas下有效)")]
        float height = 1024;
        [Space]
        [SerializeField]
        [Header("(非Canvas下有效)")]
        float referencePixelsPerUnit = 100;


        // Use this for initialization
        void Start()
        {
        }

        /// <summary>
        /// Sizes the rect to the design resolution and puts its pivot at the bottom-left, so JSON
        /// x/y are read as pixel offsets from that corner.
        /// </summary>
        void Init()
        {
            RectTransform rt = gameObject.GetComponent<RectTransform>();
            if (null != rt)
            {
                rt.sizeDelta = new Vector2(width, height);
                rt.pivot = Vector2.zero;
            }
        }

        [ContextMenu("[ Create Items ]")]
        public void CreateLayoutItem()
        {
            Init();

            // Both parts are needed to build the path; with either one empty, nothing is created.
            if (string.IsNullOrEmpty(jsonFileName) || string.IsNullOrEmpty(folderPrefix))
            {
                Debug.LogWarning("[FolderPrefix] or [JsonFileName] is null !"); return;
            }

            string file = assetsPrefix + folderPrefix + jsonFileName;
            CreateItemByFile(file);
        }

        public void CreateItemByFile(string file)
        {
            // Sentinel that tells AddSpriteComponent the next sprite is the first one in this
            // file.
            sortingOrder = int.MinValue;

            TextAsset content = System.IO.File.Exists(file) ? new TextAsset(System.IO.File.ReadAllText(file)) : null;
            if (null == content)
            {
                Debug.LogWarningFormat("Load file [{0}] error!", file); return;
            }

            JSONNode root = JSON.Parse(content.text);
            // Items are created in the order the JSON object lists its keys, which also sets their
            // sprite sorting orders.
            foreach (var child in root.AsObject)
            {
                LayoutItem item = new LayoutItem();
                ParseToItem(ref item, child.Value, child.Key);
                CreateItem(item);
            }
        }

        /// <summary>
        /// Copies the five numeric fields into item; a null name becomes "[item]".
        /// </summary>
        public void ParseToItem(ref LayoutItem item, JSONNode data, string name = null)
        {
            item.x = data["x"].AsFloat;
            item.y = data["y"].AsFloat;
            item.z = data["z"].AsFloat;
            item.width = data["width"].AsFloat;
            item.height = data["height"].AsFloat;
            if (name == null)
            {
                name = "[item]";
            }

            item.name = name;
        }

        /// <summary>
        /// Looks only at direct children with the LAYOUTITEM tag whose name equals noSpaceName, so
        /// rebuilding updates existing objects instead of adding copies. Assigning the tag needs it
        /// to exist in the project's tag list.
        /// </summary>
        public GameObject CreateItem(LayoutItem item)
        {
            GameObject go = null;
            foreach (var child in transform)
            {
                Transform tran = child as Transform;
                if (tran.tag == LAYOUTITEM)
                {
                    if (tran.name == item.noSpaceName)
                    {
                        go = tran.gameObject;
                        break;
                    }
                }
            }

            if (null == go)
            {
                go = new GameObject(item.noSpaceName);
                go.tag = LAYOUTITEM;
            }

            RectTransform rt = gameObject.GetComponent<RectTransform>();
            if (null != rt)
            {
                //Canvas
                AddImageComponent(go, item);
            }
            else
            {
                AddSpriteComponent(go, item);
            }
            return go;
        }

        private void AddImageComponent(GameObject go, LayoutItem item)
        {
            Image sp = go.GetComponent<Image>();
            if (null == sp)
            {
                sp = go.AddComponent<Image>();
            }
            sp.raycastTarget = false;
            // Sprites from LoadSprite are created at runtime, so the old sprite and its texture
            // are destroyed before being replaced on a rebuild.
            if (null != sp.sprite) { DestroyImmediate(sp.sprite.texture); DestroyImmediate(sp.sprite); }
            sp.sprite = LoadSprite(item);

            // A missing PNG leaves the object inactive, but it is still parented, sized and
            // positioned.
            if (null == sp.sprite)
            {
                go.SetActive(false);
            }

            sp.rectTransform.SetParent(transform);
            sp.rectTransform.sizeDelta = new Vector2(item.width, item.height);
            sp.transform.localPosition = new Vector3(item.x, item.y, item.z);
            sp.transform.localScale = Vector3.one;
        }

        private void AddSpriteComponent(GameObject go, LayoutItem item)
        {
            SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
            if (null == sr)
            {
                sr = go.AddComponent<SpriteRenderer>();
            }

            if (null != sr.sprite) { DestroyImmediate(sr.sprite.texture); DestroyImmediate(sr.sprite); }
            sr.sprite = LoadSprite(item);
            if (null == sr.sprite)
            {
                go.SetActive(false);
            }

            sr.transform.SetParent(transform);
            sr.transform.localScale = Vector3.one;
            // Converts pixels to world units; with 100 pixels per unit, x=200 becomes 2. The
            // item's z is not used for depth here.
            sr.transform.localPosition = new Vector3(item.x / referencePixelsPerUnit, item.y / referencePixelsPerUnit, 0);

            // The first sprite takes its own z as sorting order, and every later one adds 1
            // whatever its z. With a first z of 5, three items get 5, 6 and 7.
            if (sortingOrder == int.MinValue)
            {
                sortingOrder = (int)item.z;
            }
            else
            {
                sortingOrder += 1;
            }
            sr.sortingOrder = sortingOrder;
        }

        /// <summary>
        /// Reads images/&lt;noSpaceName&gt;.png from disk. The 2x2 texture is resized by LoadImage,
        /// and the sprite is centred and uses referencePixelsPerUnit. Returns null when the file is
        /// absent.
        /// </summary>
        private Sprite LoadSprite(LayoutItem item)
        {
            folderImages = assetsPrefix + folderPrefix + "images/";
            string path = folderImages + item.name;
            string pathNoSpace = folderImages + item.noSpaceName;
            string fileName = pathNoSpace + ".png";
            Sprite sp = null;
            if (System.IO.File.Exists(fileName))
            {
                Texture2D tex = new Texture2D(2, 2);
                tex.LoadImage(System.IO.File.ReadAllBytes(fileName));
                sp = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f), referencePixelsPerUnit);
            }
            return sp;
        }

        public void RemoveAllItem()
        {
            var items = new List<GameObject>();
            // Matches are collected first and destroyed afterwards, so the child list does not
            // change while it is being enumerated.
            foreach (var child in transform)
            {
                Transform tran = child as Transform;
                if (tran.tag == LAYOUTITEM)
                {
                    items.Add(tran.gameObject);
                }
            }

            foreach (var go in items)
            {
                DestroyImmediate(go);
            }
        }

        /// <summary>
        /// Calls ResetState on each direct child that has a TargetNode; deeper descendants are not
        /// reached.
        /// </summary>
        public void ResetTargetNode()
        {
            foreach (var child in transform)
            {
                Transform tran = child as Transform;
                var node = tran.GetComponent<TargetNode>();
                if (null != node)
                {
                    node.ResetState();
                }
            }
        }

        public class LayoutItem
        {
            public float x;
            public float y;
            public float z;
            public float width;
            public float height;
            public string name;

            /// <summary>
            /// Turns "Big Tree " into "Big_Tree" by trimming and then replacing the remaining
            /// spaces; this form is used both as the GameObject name and as the PNG file name.
            /// </summary>
            public string noSpaceName
            {
                get
                {
                    return name.Trim().Replace(' ', '_');
                }
            }
        }
    }

}
