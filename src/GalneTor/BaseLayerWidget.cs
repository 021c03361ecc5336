/*
 * Base component that moves a bench layer and a sidebar layer in and out through their ActionKit,
 * and tracks which bench tools are done. ReloadSidebar stores the BenchTool found on the sidebar's
 * data and hands sidebarKit a click callback. A click plays a random sound and lets
 * OnClickIconHandler subscribers claim it; otherwise the stored tool is marked done, and its
 * completion callback asks BenchKit whether every tool is done. SwitchToBench then swaps the
 * layers, plays the tool's done animation when doneAdding is set, and clears the stored tool. A
 * DOTween hand-tip hint and helpers to unlock tool icons round it out.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace GalneTor
{
    public abstract class BaseLayerWidget : MonoBehaviour
    {
        /// <summary>
        /// Returning true means the subscriber handled the click and the default SetToolDone is
        /// skipped; with several subscribers only the last one's return value counts.
        /// </summary>
        public delegate bool ClickIconHandler(SidebarData data, GameObject item, int index);
        [HideInInspector]
        public event ClickIconHandler OnClickIconHandler;
        public GameObject layerMenu;
        public GameObject layerBench;
        public GameObject layerSidebar;
        public MenuKit menuKit;
        public SidebarKit sidebarKit;
        [Space]
        [SerializeField]
        private RectTransform itemHandTip;
        /// <summary>
        /// The running hand-tip sequence, killed before a new one starts and on hide.
        /// </summary>
        private Sequence mHandTipQue;

        /// <summary>
        /// Set by ReloadSidebar and cleared once SwitchToBench finishes; it may be null when the
        /// sidebar data has no BenchTool.
        /// </summary>
        private BenchTool curTool;

        public abstract void OnEnter();
        public abstract void OnExit();

        /// <summary>
        /// layerBench must carry an ActionKit; autoHideAfterActionOut is set before the move, and
        /// the callback goes to MoveIn or MoveOut.
        /// </summary>
        protected void ToggleBench(bool visible, bool autoHide, System.Action callback = null)
        {
            ActionKit kit = layerBench.GetComponent<ActionKit>();
            kit.autoHideAfterActionOut = autoHide;
            if (visible)
            {
                kit.MoveIn(0, callback);
            }
            else
            {
                kit.MoveOut(0, callback);
            }
        }

        public void ToggleBench(bool visible)
        {
            ToggleBench(visible, false, null);
        }

        public void ShowBench()
        {
            ToggleBench(true, true);
        }

        public void HideBench()
        {
            ToggleBench(false, true);
        }

        /// <summary>
        /// layerBench is reassigned only inside the MoveOut callback, so the old bench moves out
        /// and the new one moves in; until then layerBench still points to the old bench.
        /// </summary>
        protected void ChangeToBench(GameObject bench, System.Action callback = null)
        {
            ToggleBench(false, true, () => {
                layerBench = bench;
                ToggleBench(true, true, callback);
            });
        }

        private void ToggleSidebar(bool visible, bool autoHide)
        {
            ActionKit kit = layerSidebar.GetComponent<ActionKit>();
            kit.autoHideAfterActionOut = autoHide;
            if (visible)
            {
                kit.MoveIn(0, null);
            }
            else
            {
                kit.MoveOut(0, null);
            }
        }

        public void ToggleSidebar(bool visible)
        {
            ToggleSidebar(visible, false);
        }

        public void ShowSidebar()
        {
            ToggleSidebar(true, true);
        }

        public void HideSidebar()
        {
            ToggleSidebar(false, true);
        }

        /// <summary>
        /// BlockLayer is shown for the whole swap and removed only in the innermost callback, after
        /// the sidebar has moved out and the bench has moved in.
        /// </summary>
        public void SwitchToBench()
        {
            var sidebar = layerSidebar.GetComponent<ActionKit>();
            ActionKit bench = layerBench.GetComponent<ActionKit>();
            sidebar.autoHideAfterActionOut = true;
            BlockLayer.Show("BlockLayer2");
            sidebar.MoveOut(0, () =>
            {
                bench.MoveIn(0, () =>
                {
                    if (null != curTool)
                    {
                        if (curTool.doneAdding)
                        {
                            curTool.PlayAnimItemDone();
                        }

                        curTool = null;
                    }

                    BlockLayer.Remove();
                });
            });
        }

        /// <summary>
        /// Unlike SwitchToBench, this shows no BlockLayer and leaves curTool untouched.
        /// </summary>
        public void SwitchToSidebar()
        {
            var sidebar = layerSidebar.GetComponent<ActionKit>();
            ActionKit bench = layerBench.GetComponent<ActionKit>();
            bench.autoHideAfterActionOut = true;
            bench.MoveOut(0, () => {
                sidebar.MoveIn(0, null);
            });
        }

        /// <summary>
        /// The icon-click result from OnClickIconCallback is returned to sidebarKit; the third
        /// callback is empty.
        /// </summary>
        public void ReloadSidebar(SidebarData data)
        {
            curTool = data.GetComponent<BenchTool>();
            sidebarKit.ReloadSidebar(data, 
            (GameObject item, int index) =>
                {
                    return OnClickIconCallback(data, item, index);
                },
              () =>
              {
              }
            );
        }

        /// <summary>
        /// Falls back to eight fixed sound paths when the data has no random sounds or an empty
        /// list.
        /// </summary>
        protected void PlayRandomSound(SidebarData data)
        {
            string[] randoms = data.randomSounds;
            if (null == data.randomSounds || 0 == data.randomSounds.Length)
            {
                randoms = new string[]
                {
                    "randoms/27", "randoms/28", "randoms/29", "randoms/30",
                    "randoms/31", "randoms/32", "randoms/33", "randoms/34"
                };
            }

            GamePageManager.gamePageInstance.SetSounds(randoms);
            GamePageManager.gamePageInstance.PlayRandomSound();
        }

        /// <summary>
        /// Returns whether a subscriber took over the click, so sidebarKit gets the same answer.
        /// </summary>
        public virtual bool OnClickIconCallback(SidebarData data, GameObject item, int index)
        {
            PlayRandomSound(data);

            bool customProcess = false;
            if (null != OnClickIconHandler)
            {
                customProcess = OnClickIconHandler(data, item, index);
            }

            if (!customProcess)
            {
                SetToolDone(curTool);
            }

            return customProcess;
        }

        /// <summary>
        /// A null tool is ignored; CheckToolAllDone is passed as the completion callback.
        /// </summary>
        public void SetToolDone(BenchTool tool)
        {
            if (null == tool)
                return;

            tool.SetDone(CheckToolAllDone);
        }

        /// <summary>
        /// The name is looked up on the BenchKit of whichever bench layerBench currently points to.
        /// </summary>
        public void SetToolDone(string toolName)
        {
            BenchKit kit = layerBench.GetComponent<BenchKit>();
            BenchTool tool = kit.GetTool(toolName);
            SetToolDone(tool);
        }

        public bool IsToolDone(string toolName)
        {
            BenchKit kit = layerBench.GetComponent<BenchKit>();
            BenchTool tool = kit.GetTool(toolName);
            return IsToolDone(tool);
        }

        public bool IsToolDone(BenchTool tool)
        {
            BenchKit kit = layerBench.GetComponent<BenchKit>();
            return kit.IsToolDone(tool);
        }

        /// <summary>
        /// allDone stays false when layerBench has no BenchKit, and OnToolAllDone is called either
        /// way.
        /// </summary>
        protected virtual void CheckToolAllDone(BenchTool tool)
        {
            BenchKit benchKit = layerBench.GetComponent<BenchKit>();
            bool allDone = false;

            if (null != benchKit)
            {
                allDone = benchKit.CheckToolAllDone();
            }

            OnToolAllDone(allDone);
        }

        public virtual void OnToolAllDone(bool allDone)
        {
            Debug.Log("OnToolAllDone :" + allDone);
        }

        /// <summary>
        /// Default just returns to the bench, which also plays the stored tool's done animation.
        /// </summary>
        public virtual void OnClickSidebarDone()
        {
            SwitchToBench();
        }

        /// <summary>
        /// Kill(false) stops the tween without jumping it to its end state.
        /// </summary>
        public void HideHandTip()
        {
            mHandTipQue.Kill(false);
            itemHandTip.gameObject.SetActive(false);
        }

        /// <summary>
        /// Each pass fades in over 0.2 s, moves over during seconds, fades out over 0.2 s and
        /// pauses 0.2 s; two passes with during = 1 take 3.2 s. SetAsLastSibling draws the hand
        /// above its siblings, and the object stays active after the loops until HideHandTip.
        /// </summary>
        public void ShowHandTip(Vector3 startPos, Vector3 endPos, float during)
        {
            mHandTipQue.Kill(false);
            itemHandTip.gameObject.SetActive(true);
            itemHandTip.GetComponentInChildren<Image>().color = Color.white;
            itemHandTip.position = startPos;
            itemHandTip.transform.SetAsLastSibling();
            mHandTipQue = DOTween.Sequence();
            mHandTipQue.Append(itemHandTip.GetComponentInChildren<Image>().DOFade(1, .2f))
                .Append(itemHandTip.DOMove(endPos, during).SetEase(Ease.OutSine))
                .Append(itemHandTip.GetComponentInChildren<Image>().DOFade(0, .2f))
                .AppendInterval(.2f)
                .SetLoops(2)
                .Play();
        }

        /// <summary>
        /// The true argument includes inactive icons, so hidden ones are unlocked too.
        /// </summary>
        protected void UnlockSidebarTool(Transform sidebar)
        {
            if (null == sidebar)
                return;

            ToolIconButton[] icons = sidebar.GetComponentsInChildren<ToolIconButton>(true);
            for (int i = 0; i < icons.Length; ++i)
            {
                icons[i].Unlock(false);
            }
        }

        /// <summary>
        /// Only tools whose iapShopType is Full_Level are unlocked, including inactive ones.
        /// </summary>
        protected void UnlockBenchTool(Transform bench)
        {
            if (null == bench)
                return;

            BaseTool[] tools = bench.GetComponentsInChildren<BaseTool>(true);
            for (int i = 0; i < tools.Length; ++i)
            {
                if (tools[i].iapShopType == IapPopUp.IapShopType.Full_Level)
                    tools[i].Unlock();
            }
        }

        public virtual void UnlockAllSidebarTool()
        {
            if (null == layerSidebar)
                return;

            UnlockSidebarTool(layerSidebar.transform);
        }

        public virtual void UnlockAllBenchTool()
        {
            if (null == layerBench)
                return;

            UnlockBenchTool(layerBench.transform);
        }
    }
}
