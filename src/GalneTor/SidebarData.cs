/*
 * Holds inspector-set layout, timing, icon and sound settings for a side bar as public fields,
 * with defaults such as a spacing of 10 and a half-second scan-in delay and duration. It has no
 * methods, so it only stores values for other components to read.
 */
using System;
using UnityEngine;

namespace GalneTor
{
    [Serializable]
    public class SidebarData : MonoBehaviour
    {
        [Space]
        public TargetNode targetNode;
        public Transform template;
        [Space]
        public GameObject preDoneTool;
        [Space]
        public int itemSpace = 10;
        public string effectOnClickSidebar;
        [Space]
        public float delayScanIn = 0.5f;
        public float durationScanIn = 0.5f;
        public int maxIconWidth;
        public int maxIconHeight;

        public string pathResetIcon = "comm/button/reset_item.png";
        public string iconName = "Icon";
        public string selectIcon = "SelectedIcon";

        public RectOffset padding;

        [Space]
        public string iconListName;
        public string searchName;

        [Space]
        public String[] randomSounds;
    }
}
