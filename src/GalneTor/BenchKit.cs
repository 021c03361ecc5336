/*
 * Extends BenchStepKit with a tool panel whose child objects may carry BenchTool components.
 * Callers can show the bench once, find tools by their GameObject name, mark tools done and ask
 * whether all tools are done.
 */
using UnityEngine;

namespace GalneTor
{
    [DisallowMultipleComponent]
    public class BenchKit : BenchStepKit
    {
        [Space]
        [SerializeField]
        GameObject toolPanel;

        [HideInInspector]
        public bool uiShowed;

        public void ShowUI()
        {
            // uiShowed makes the step-in coroutine start only once, until the flag is reset.
            if (uiShowed) return;
            uiShowed = true;
            gameObject.SetActive(true);
            StartCoroutine(StartStepIn());
        }

        public bool CheckToolAllDone()
        {
            if (null == toolPanel)
            {
                Debug.LogWarning("[ToolPanel] is null!");
                return false;
            }
            bool allDone = true;
            // Children without a BenchTool are skipped, so a panel with no tools counts as all
            // done.
            foreach (Transform item in toolPanel.transform)
            {
                BenchTool tool = item.GetComponent<BenchTool>();
                if (null != tool)
                {
                    if (!tool.IsDone)
                    {
                        allDone = false;
                        break;
                    }
                }
            }
            return allDone;
        }

        /// <summary>
        /// Returns the first direct child with a BenchTool whose name matches exactly, or null if
        /// none does.
        /// </summary>
        public BenchTool GetTool(string toolName)
        {
            BenchTool tool = null;
            for (int i = 0; i < toolPanel.transform.childCount; i++)
            {
                Transform item = toolPanel.transform.GetChild(i);
                BenchTool result = item.GetComponent<BenchTool>();
                if (null != result)
                {
                    if (result.name == toolName)
                    {
                        tool = result;
                        break;
                    }
                }
            }
            return tool;
        }

        public void SetToolDone(string toolName, System.Action<BenchTool> callback = null)
        {
            BenchTool tool = GetTool(toolName);
            SetToolDone(tool, callback);
        }

        public void SetToolDone(BenchTool tool, System.Action<BenchTool> callback = null)
        {
            // A null tool is ignored and the callback is never called.
            if (null == tool) return;
            tool.SetDone(callback);
        }

        public bool IsToolDone(BenchTool tool)
        {
            if (null == tool) return false;
            return tool.IsDone;
        }

        public bool IsToolDone(string toolName)
        {
            BenchTool tool = GetTool(toolName);
            return IsToolDone(tool);
        }
    }
}
