/*
 * Builds and animates a scrollable strip of icon items inside a ScrollRect. ReloadSidebar
 * increments a reload counter, clears the old items and starts a coroutine that waits for the end
 * of the frame and then calls AddItem for the first index. Each AddItem loads one sprite
 * asynchronously, instantiates a template item for it and calls AddItem again for the next index,
 * so items are added one at a time until a sprite fails to load. That failed load ends the chain:
 * the content is resized, the layout group is moved out of view and tweened back in, and the
 * finish callback runs. The drag handlers let a short drag that barely moves act as a click on the
 * pressed button.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GalneTor
{
    [RequireComponent(typeof(ScrollRect))]
    [DisallowMultipleComponent]
    public class SidebarKit : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
    {
        /// <summary>
        /// Sentinel index for the optional reset item. AddItem loads pathResetIcon instead of a
        /// formatted icon path for it, gives it no lock and makes its click call ResetState. An
        /// icon index equal to this value would be handled as the reset item.
        /// </summary>
        private const int SIDEBAR_RESET_INDEX = 1024;

        private ScrollRect scroll;
        private RectTransform rtContent;
        private GameObject layoutGroup;
        private bool dragging;
        /// <summary>
        /// Scroll axis captured once at init. OnEndDrag uses it to re-enable that axis, since
        /// scroll.vertical and scroll.horizontal can be changed later.
        /// </summary>
        private bool isVertical;
        /// <summary>
        /// Real-time stamp of the last drag start or end. OnEndDrag subtracts it to measure how
        /// long the drag lasted.
        /// </summary>
        private float durationTime = 0f;
        /// <summary>
        /// Button under the pointer when the current drag began, or null. OnEndDrag forwards a
        /// click to it.
        /// </summary>
        private ToolIconButton button;
        /// <summary>
        /// Guards InitContent so the content and layout group are built once, even though both
        /// Awake and ReloadSidebar call it.
        /// </summary>
        private bool inited = false;
        /// <summary>
        /// Reload generation. ReloadSidebar increments it, and each pending coroutine or sprite
        /// callback compares it with its captured copy, so only the latest reload keeps adding
        /// items.
        /// </summary>
        private int reloadCount = 0;
        public ToolIconButton selectedButton { get { return button; } set { button = value; } }

        void Awake()
        {
            InitContent();
        }

        /// <summary>
        /// Finds or creates the ScrollRect content and anchors it to the start edge of the scroll
        /// axis (top-center when vertical, left-middle when horizontal) so it grows away from that
        /// edge. It then builds the layout group under it.
        /// </summary>
        void InitContent()
        {
            if (inited) return;
            inited = true;

            scroll = GetComponent<ScrollRect>();
            isVertical = scroll.vertical;
            rtContent = scroll.content;
            if (null == rtContent)
            {
                // Falls back to a child named [CONTENT] before creating one.
                rtContent = transform.Find("[CONTENT]") as RectTransform;
                if (null == rtContent)
                {
                    GameObject objContent = new GameObject("[CONTENT]");
                    objContent.transform.SetParent(scroll.transform);
                    objContent.transform.localScale = Vector3.one;
                    objContent.transform.localPosition = Vector3.zero;
                    // A new GameObject carries a plain Transform, so the RectTransform is normally
                    // added on the next lines.
                    rtContent = objContent.GetComponent<RectTransform>();
                    if (null == rtContent)
                    {
                        rtContent = objContent.AddComponent<RectTransform>();
                    }
                }
                scroll.content = rtContent;
            }
            else
            {
                ClearContent();
            }
            if (scroll.vertical)
            {
                rtContent.anchorMin = new Vector2(0.5f, 1f);
                rtContent.anchorMax = new Vector2(0.5f, 1f);
                rtContent.pivot = new Vector2(0.5f, 1f);
            }
            else if (scroll.horizontal)
            {
                rtContent.anchorMin = new Vector2(0f, 0.5f);
                rtContent.anchorMax = new Vector2(0f, 0.5f);
                rtContent.pivot = new Vector2(0f, 0.5f);
            }
            // Puts the content at its anchor so the first item starts at the edge.
            rtContent.anchoredPosition = Vector2.zero;

            InitLayoutGroup();
        }

        /// <summary>
        /// Destroys every item under the layout group, walking from the last child down so the
        /// remaining indices stay valid. DestroyImmediate removes them at once, so the child counts
        /// AddItem uses for sizing never include old items still waiting to be destroyed. Does
        /// nothing until InitLayoutGroup has run.
        /// </summary>
        void ClearContent()
        {
            if (null != layoutGroup && layoutGroup.transform.childCount > 0)
            {
                for (int i = layoutGroup.transform.childCount - 1; i >= 0; i--)
                {
                    DestroyImmediate(layoutGroup.transform.GetChild(i).gameObject, true);
                }
            }
        }

        /// <summary>
        /// Creates the hidden [LayoutGroup] child of the content. It gets a layout component
        /// matching the scroll axis and a ToggleGroup shared by the item toggles. Adding the layout
        /// component also gives the object a RectTransform, which AddItem, SetupOffset and ScanIn
        /// read. If neither axis is enabled, only the ToggleGroup is added.
        /// </summary>
        void InitLayoutGroup()
        {
            layoutGroup = new GameObject("[LayoutGroup]");
            layoutGroup.transform.SetParent(rtContent.transform);
            layoutGroup.transform.localScale = Vector3.one;
            layoutGroup.transform.localPosition = Vector3.zero;
            {
                if (scroll.vertical)
                {
                    VerticalLayoutGroup layout = layoutGroup.AddComponent<VerticalLayoutGroup>();
                }
                else if (scroll.horizontal)
                {
                    HorizontalLayoutGroup layout = layoutGroup.AddComponent<HorizontalLayoutGroup>();
                }
            }

            layoutGroup.AddComponent<ToggleGroup>();
            // Kept hidden until the item chain finishes and ScanIn shows it.
            layoutGroup.gameObject.SetActive(false);
        }

        /// <summary>
        /// Copies spacing and padding from data. It fetches the layout component for the current
        /// axis, so it expects the axis flags to match those seen by InitLayoutGroup.
        /// </summary>
        void UpdateLayoutGroup(SidebarData data)
        {
            if (scroll.vertical)
            {
                VerticalLayoutGroup layout = layoutGroup.GetComponent<VerticalLayoutGroup>();
                layout.spacing = data.itemSpace;
                layout.padding = data.padding;
            }
            else if (scroll.horizontal)
            {
                HorizontalLayoutGroup layout = layoutGroup.GetComponent<HorizontalLayoutGroup>();
                layout.spacing = data.itemSpace;
                layout.padding = data.padding;
            }
        }

        /// <summary>
        /// Adds one item for index and schedules the next one, forming the recursive chain. The
        /// reload counter is captured now, so a callback arriving after a newer ReloadSidebar is
        /// ignored. A missing sprite is the stop signal: no item is made for that index and the
        /// chain is finalized instead.
        /// </summary>
        void AddItem(SidebarData data, int index, ClickItemHandler clickCallback = null, System.Action finishCallback = null)
        {
            // The index fills the {0} placeholder of iconFormat; the reset item replaces this path
            // below.
            string asset = string.Format(data.targetNode.iconFormat, index);
            int reload = reloadCount;

            if (index == SIDEBAR_RESET_INDEX)
            {
                asset = data.pathResetIcon;
            }

            AssetKit.Instance.StartCoroutine(AssetKit.LoadSpriteAsync(asset, (sprite) =>
            {
                // A newer reload has started, so returning here ends this chain without creating
                // an item or calling finishCallback.
                if (reload != reloadCount) return;
                Transform item = null;
                if (null != sprite)
                {
                    item = Instantiate(data.template);
                    item.name = "Item_" + index;
                    Image icon = item.Find(data.iconName).GetComponent<Image>();
                    icon.sprite = sprite;
                    icon.SetNativeSize();
                    Image selectIcon = null;
                    if (!string.IsNullOrEmpty(data.selectIcon)
                        && item.Find(data.selectIcon) != null)
                    {
                        selectIcon = item.Find(data.selectIcon).GetComponent<Image>();
                        selectIcon.sprite = sprite;
                        selectIcon.SetNativeSize();
                    }
                    // Icon fitting: with both limits set, the icon is forced to exactly that size;
                    // with one limit, the other side scales by the same ratio. For a native
                    // 200x100 sprite and maxIconWidth 50, temp is 0.25 and the size becomes 50x25.
                    if (data.maxIconWidth > 0 && data.maxIconHeight > 0)
                    {
                        RectTransform rectIcon = icon.GetComponent<RectTransform>();
                        rectIcon.sizeDelta = new Vector2(data.maxIconWidth, data.maxIconHeight);
                    }
                    else if (data.maxIconWidth > 0)
                    {
                        RectTransform rectIcon = icon.GetComponent<RectTransform>();
                        float temp = (float)data.maxIconWidth / rectIcon.sizeDelta.x;
                        rectIcon.sizeDelta = new Vector2(data.maxIconWidth, rectIcon.sizeDelta.y * temp);
                    }
                    else if (data.maxIconHeight > 0)
                    {
                        RectTransform rectIcon = icon.GetComponent<RectTransform>();
                        float temp = (float)data.maxIconHeight / rectIcon.sizeDelta.y;
                        rectIcon.sizeDelta = new Vector2(rectIcon.sizeDelta.x * temp, data.maxIconHeight);
                    }
                    if (null != selectIcon)
                    {
                        // The selected-state image takes the fitted size of the normal icon.
                        selectIcon.rectTransform.sizeDelta = icon.rectTransform.sizeDelta;
                    }

                    item.SetParent(layoutGroup.transform);
                    item.localPosition = Vector3.zero;
                    // Restores the template's scale after reparenting under the layout group.
                    item.localScale = data.template.localScale;
                    Toggle selectToggle = item.GetComponent<Toggle>();
                    if (selectToggle)
                    {
                        // Sharing the group's ToggleGroup keeps at most one item toggle on at a
                        // time.
                        selectToggle.group = layoutGroup.GetComponent<ToggleGroup>();
                    }
                    ToolIconButton toolIconButton = item.GetComponent<ToolIconButton>();
                    if (toolIconButton)
                    {
                        // The reset item and indices of 0 or less are unlocked. Other indices at
                        // an even distance from the first index (startIndex, or 1 when startIndex
                        // is not positive) are unlocked; the rest get a Video lock unless
                        // GameKit.DEBUG.NO_LOCK is set. With startIndex 1, indices 1, 3 and 5 are
                        // free and 2 and 4 are locked. An index below firstIndex at an odd
                        // distance gives a negative remainder and is locked too.
                        if (index != SIDEBAR_RESET_INDEX)
                        {
                            if (index > 0)
                            {
                                int firstIndex = data.targetNode.startIndex > 0 ? data.targetNode.startIndex : 1;
                                if ((index - firstIndex) % 2 == 0)
                                {
                                    toolIconButton.lockType = ToolIconButton.LockType.None;
                                }
                                else
                                {
                                    if (GameKit.DEBUG.NO_LOCK)
                                    {
                                        toolIconButton.lockType = ToolIconButton.LockType.None;
                                    }
                                    else
                                    {
                                        toolIconButton.lockType = ToolIconButton.LockType.Video;
                                    }
                                }
                            }
                            else
                            {
                                toolIconButton.lockType = ToolIconButton.LockType.None;
                            }
                        }
                        else
                        {
                            toolIconButton.lockType = ToolIconButton.LockType.None;
                        }
                        // The id joins the list name, the target node name and the item name, such
                        // as Item_3.
                        toolIconButton.id = data.iconListName + data.targetNode.name + "_" + item.name;
                        // On click, a normal item first plays effectOnClickSidebar and clears that
                        // field, so a later click reading the same data skips the sound. If
                        // clickCallback returns true, the click counts as handled. Otherwise the
                        // target node switches to this index and a particle plays at its position.
                        // The reset item only resets the target node.
                        toolIconButton.onClickEvent.AddListener(() =>
                        {
                            if (index != SIDEBAR_RESET_INDEX)
                            {
                                if (!string.IsNullOrEmpty(data.effectOnClickSidebar))
                                {
                                    AudioManager.Instance.PlaySoundEffect(data.effectOnClickSidebar);
                                    data.effectOnClickSidebar = null;
                                }
                                bool click = false;
                                if (null != clickCallback)
                                {
                                    click = clickCallback(item.gameObject, index);
                                }
                                if (!click)
                                {
                                    data.targetNode.UpdateIndex(index);
                                    GamePageManager.PlayParticle(EGameParticle.TOGETHER, data.targetNode.transform.position);
                                }
                            }
                            else
                            {
                                data.targetNode.ResetState();
                            }
                        });
                    }
                    // Grows the layout group along the scroll axis to fit all current children, as
                    // n*(size+space)-space. With a 100x80 template, itemSpace 10 and three
                    // vertical items, the height becomes (80+10)*3-10 = 260. The cross-axis size
                    // comes from the template.
                    RectTransform rt = layoutGroup.GetComponent<RectTransform>();
                    Vector2 rect = data.template.GetComponent<RectTransform>().sizeDelta;
                    if (scroll.vertical)
                    {
                        rt.sizeDelta = new Vector2(rect.x, (rect.y + data.itemSpace) * rt.transform.childCount - data.itemSpace);
                    }
                    else
                    {
                        rt.sizeDelta = new Vector2((rect.x + data.itemSpace) * rt.transform.childCount - data.itemSpace, rect.y);
                    }

                    // After the reset item the chain continues at startIndex; after any other item
                    // it continues at the next index.
                    int startIndex = (index == SIDEBAR_RESET_INDEX) ? data.targetNode.startIndex : index + 1;
                    AddItem(data, startIndex, clickCallback, finishCallback);
                }
                else
                {
                    // End of chain: the content takes the layout group's length on the scroll axis
                    // so the ScrollRect can scroll over all items, and both go back to their
                    // anchors.
                    RectTransform rt = layoutGroup.GetComponent<RectTransform>();
                    if (scroll.vertical)
                    {
                        rt.anchoredPosition = Vector2.zero;
                        rtContent.sizeDelta = new Vector2(rtContent.sizeDelta.x, rt.sizeDelta.y);
                        rtContent.anchoredPosition = Vector2.zero;
                    }
                    else
                    {
                        rt.anchoredPosition = Vector2.zero;
                        rtContent.sizeDelta = new Vector2(rt.sizeDelta.x, rtContent.sizeDelta.y);
                        rtContent.anchoredPosition = Vector2.zero;
                    }
                    layoutGroup.gameObject.SetActive(true);

                    // SetupOffset hides the group and moves it one full length out of place.
                    // ScanIn then slides it back using the data's delay and duration, and shows it
                    // when the tween starts.
                    SetupOffset();
                    ScanIn(data.delayScanIn, data.durationScanIn);

                    // finishCallback runs right after the tween is scheduled, not after the tween
                    // ends.
                    if (null != finishCallback) finishCallback();
                }
            }));
        }

        /// <summary>
        /// Click hook for items. Returning true tells AddItem's listener the click was handled,
        /// which skips the default index update and particle.
        /// </summary>
        public delegate bool ClickItemHandler(GameObject item, int index);
        /// <summary>
        /// Public entry point. It returns with a warning when targetNode, template or iconFormat is
        /// missing. Otherwise it increments the reload counter, which invalidates any chain still
        /// loading. It then removes old items, applies spacing and padding, and hides the group
        /// before starting the new chain on AssetKit's coroutine runner.
        /// </summary>
        public void ReloadSidebar(SidebarData data, ClickItemHandler clickCallback = null, System.Action finishCallback = null)
        {
            TargetNode node = data.targetNode;
            if (null == node)
            {
                Debug.LogWarning(" [targetNode] is null!");
                return;
            }
            if (null == data.template || string.IsNullOrEmpty(node.iconFormat))
            {
                Debug.LogWarning("[template] or [iconFormat] is null!");
                return;
            }

            reloadCount++;
            InitContent();
            ClearContent();
            UpdateLayoutGroup(data);
            layoutGroup.gameObject.SetActive(false);

            AssetKit.Instance.StartCoroutine(ReloadData(data, clickCallback, finishCallback));
        }

        /// <summary>
        /// Waits for the end of the frame before starting the chain, and stops if another reload
        /// began in the meantime. The chain starts at the reset item when pathResetIcon is set,
        /// otherwise at node.startIndex.
        /// </summary>
        IEnumerator ReloadData(SidebarData data, ClickItemHandler clickCallback = null, System.Action finishCallback = null)
        {
            int reload = reloadCount;
            yield return new WaitForEndOfFrame();
            if (reload != reloadCount) yield break;

            TargetNode node = data.targetNode;
            int index = string.IsNullOrEmpty(data.pathResetIcon) ? node.startIndex : SIDEBAR_RESET_INDEX;
            AddItem(data, index, clickCallback, finishCallback);
        }

        /// <summary>
        /// With setup true, hides the layout group and shifts it by its own size: up by its height
        /// when vertical, left by its width when horizontal, so ScanIn's tween to zero slides it
        /// in. With setup false, it shows the group at its resting position.
        /// </summary>
        public void SetupOffset(bool setup = true)
        {
            if (null == layoutGroup) return;
            RectTransform rt = layoutGroup.GetComponent<RectTransform>();
            if (setup)
            {
                layoutGroup.gameObject.SetActive(false);
                if (scroll.vertical) rt.anchoredPosition = new Vector2(0f, rt.sizeDelta.y * 1f);
                else rt.anchoredPosition = new Vector2(-rt.sizeDelta.x * 1f, 0f);
            }
            else
            {
                layoutGroup.gameObject.SetActive(true);
                rt.anchoredPosition = Vector2.zero;
            }
        }

        /// <summary>
        /// Tweens the layout group back to zero on the scroll axis. DOKill(false) stops earlier
        /// tweens on it without jumping them to their end, so repeated calls don't stack. The group
        /// is activated only when the delayed tween actually starts.
        /// </summary>
        public void ScanIn(float delay = 0.2f, float duration = 0.5f)
        {
            if (null == layoutGroup) return;
            RectTransform rtLayout = layoutGroup.GetComponent<RectTransform>();
            rtLayout.DOKill(false);
            if (scroll.vertical)
            {
                rtLayout.DOAnchorPosY(0f, duration, false).SetDelay(delay).OnStart(() =>
                {
                    layoutGroup.gameObject.SetActive(true);
                }).SetEase(Ease.InOutSine);
            }
            else
            {
                rtLayout.DOAnchorPosX(0f, duration, false).SetDelay(delay).OnStart(() =>
                {
                    layoutGroup.gameObject.SetActive(true);
                }).SetEase(Ease.InOutSine);
            }
        }

        /// <summary>
        /// Records the ToolIconButton on the pressed object, if any, and the time the drag started.
        /// </summary>
        public void OnBeginDrag(PointerEventData eventData)
        {
            button = null;
            if (eventData.pointerPress)
            {
                button = eventData.pointerPress.GetComponent<ToolIconButton>();
            }
            durationTime = Time.realtimeSinceStartup;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            // A drag shorter than 0.1 s can count as a click. It is a click if the pointer moved
            // less than threshold (20 px, or 10 in the editor), or if movement across the scroll
            // axis stays under 2.5 times threshold. For a vertical list with a 20 px threshold, a
            // quick drag of (30, 200) counts, since 30 < 50.
            float delay = Time.realtimeSinceStartup - durationTime;
            if (delay < 0.1f)
            {
                bool click = false;
                float threshold = 20f;
                if (GameKit.isEdior) threshold = 10f;

                Vector2 dragOffset = eventData.position - eventData.pressPosition;
                if (Vector2.Distance(Vector2.zero, dragOffset) < threshold)
                {
                    click = true;
                }
                // 快速点击下滑模式
                else
                {
                    if (isVertical)
                    {
                        if (Mathf.Abs(dragOffset.x) < (threshold * 2.5f))
                        {
                            click = true;
                        }
                    }
                    else if (Mathf.Abs(dragOffset.y) < (threshold * 2.5f))
                    {
                        click = true;
                    }
                }

                if (click)
                {
                    OnSelectButton(eventData);
                }
            }

            // Re-enables scrolling on the axis captured at init.
            if (isVertical)
            {
                scroll.vertical = true;
            }
            else
            {
                scroll.horizontal = true;
            }

            durationTime = Time.realtimeSinceStartup;
        }

        public void OnDrag(PointerEventData eventData)
        {
            dragging = true;
        }

        /// <summary>
        /// Sends the click to the button recorded at drag start, and to its UITouch component when
        /// one is present.
        /// </summary>
        void OnSelectButton(PointerEventData eventData)
        {
            if (null != button)
            {
                button.OnPointerClick(eventData);
                UITouch touch = button.GetComponent<UITouch>();
                if (touch) touch.OnPointerClick(eventData);
            }
        }
    }
}
