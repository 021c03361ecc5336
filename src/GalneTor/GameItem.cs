/*
 * Wraps serialized item data, namely an index, a visibility flag and format strings, and builds
 * image and icon names from it. Init snapshots index and visibility as defaults that Reset,
 * ResetIndex and ResetShow restore.
 */
using System;
using UnityEngine;

namespace GalneTor
{
    public class GameItem : MonoBehaviour
    {
        public const int INDEX_UNSET = -1;

        [System.Serializable]
        public struct ItemData
        {
            public int index;
            public bool show;
            public string imgFormat;
            public string iconFormat;
            public string keyName;
        }

        [SerializeField]
        private ItemData item = default(ItemData);

        private GameObject[] bindingNodes;

        private bool defaultShow;
        private int defaultIndex = INDEX_UNSET;

        public void Init()
        {
            // Before Init runs, the defaults are index -1 and hidden, and Reset restores those
            // values.
            defaultIndex = index;
            defaultShow = show;
        }

        public string GetImage(int index = INDEX_UNSET)
        {
            // INDEX_UNSET selects the item's own index, so -1 cannot be requested explicitly; a
            // format of img_{0} with index 3 gives img_3.
            if (index == GameItem.INDEX_UNSET)
            {
                index = this.index;
            }
            return string.Format(this.imgFormat, index);
        }

        public string GetIcon(int index = INDEX_UNSET)
        {
            if (index == GameItem.INDEX_UNSET)
            {
                index = this.index;
            }
            return string.Format(this.iconFormat, index);
        }

        /// <summary>
        /// Changes index and visibility without touching the defaults captured by Init, so Reset
        /// undoes it.
        /// </summary>
        public void Setup(int index)
        {
            this.index = index;
            this.show = true;
        }
        
        public void Reset()
        {
            ResetIndex();
            ResetShow();
        }
        
        public void ResetIndex()
        {
            this.index = this.defaultIndex;
        }
        
        public void ResetShow()
        {
            this.show = this.defaultShow;
        }
        
        public int index
        {
            get { return item.index; }
            set { item.index = value; }
        }

        public bool show
        {
            get { return item.show; }
            set { item.show = value; }
        }

        public string iconFormat
        {
            get { return item.iconFormat; }
        }

        public string imgFormat
        {
            get { return item.imgFormat; }
        }
        
        public string keyName
        {
            get { return item.keyName; }
        }
    }
}
