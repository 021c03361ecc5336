/*
 * Builds a corner-anchored pop-out menu: one toggle button with rows of MenuItem buttons running
 * horizontally and vertically from it, which it lays out, collapses and expands, and dispatches
 * clicks from. Start measures the menu's rect and runs InitPosition, which records each item's
 * originalPosition and offsetFixed. OnToggleItem later tweens items between those two spots. Input
 * is locked while a tween runs: OnExpand and OnClose clear clickable and set raycastTarget off,
 * then re-enable both through the shared RunDelay sequence. OnClickItem routes each MenuType to
 * its action and optionally closes the menu afterwards.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace GalneTor
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(RectTransform))]
    public class MenuKit : MonoBehaviour
    {
        /// <summary>
        /// Raised from OnShopCloseHandler after the shop's visibility has been resynced with the
        /// unlock state.
        /// </summary>
        public event System.Action onCloseShopCallback;
        public event Action<MenuType> clickItemHandler;

        /// <summary>
        /// Cached in Start; sizeMenu keeps its rect size from that moment, so later resizes are not
        /// seen by InitPosition.
        /// </summary>
        private RectTransform rtTran;
        private Vector2 sizeMenu;

        /// <summary>
        /// Only the four corner values are laid out; InitPosition ignores any other value.
        /// </summary>
        [SerializeField]
        Location location = Location.TOP_LEFT;
        /// <summary>
        /// Distance from the chosen corner to the toggle button's outer edge, measured inward on
        /// both axes.
        /// </summary>
        [SerializeField]
        Vector2 offsetEdge = Vector2.zero;
        /// <summary>
        /// Spacing on each axis: between the corner edge and the button, between the button and the
        /// first item, and between neighbouring items.
        /// </summary>
        [SerializeField]
        Vector2 gapItem = new Vector2(20, 20);

        [Space()]
        [Header("伸缩按钮")]
        public MenuItem btnMenu;
        [Space()]
        /// <summary>
        /// 靠近按钮的为0，依次远离
        /// </summary>
        public MenuItem[] listHorizontal;
        /// <summary>
        /// 靠近按钮的为0，依次远离
        /// </summary>
        public MenuItem[] listVertical;
        [SerializeField]
        [Space()]
        bool isExpanded = true;//展开的标志

        [Space()]
        public MenuItem[] listStepItems;
        /// <summary>
        /// Unit direction pointing from the corner into the menu: x is +1 for left corners and -1
        /// for right ones, y is +1 for bottom corners and -1 for top ones. It is set in
        /// InitPosition and also scales the 20-unit nudge in OnToggleItem.
        /// </summary>
        Vector2 stepItem = Vector2.one;
        /// <summary>
        /// True until the first InitPosition finishes; only that pass re-activates every enabled
        /// item before any collapsed items are hidden.
        /// </summary>
        bool firstInitItem = true;

        /// <summary>
        /// False while a toggle animation is running; OnToggleItem only proceeds in that state, so
        /// it must be reached through OnExpand or OnClose.
        /// </summary>
        bool clickable = true;

        /// <summary>
        /// Seconds for one collapse or expand tween, and also for the input lock that surrounds it.
        /// </summary>
        float duration = 0.5f;

        /// <summary>
        /// The single pending delayed callback; RunDelay replaces it each time it is called.
        /// </summary>
        DG.Tweening.Sequence mActionSeq;

        public static MenuKit Instance;

        static UnityEngine.Events.UnityAction<bool> ko;

        /// <summary>
        /// Because of ExecuteInEditMode this also runs in the editor, and Instance ends up pointing
        /// at whichever MenuKit awoke last.
        /// </summary>
        void Awake()
        {
            // The stored int is used directly as the listener volume, so the default of 1 gives
            // full volume and 0 gives silence.
            int volume = PlayerPrefs.GetInt("audio", 1);
            AudioListener.volume = volume;

            MenuKit.Instance = this;

            if (null != btnMenu)
            {
                // The toggle's visual state is synced to the serialized isExpanded before any
                // layout happens; the listener added here does nothing, so later isOn writes cause
                // no callbacks from this class.
                btnMenu.GetComponent<Toggle>().isOn = isExpanded;
                btnMenu.GetComponent<Toggle>().onValueChanged.AddListener((bool isOn) =>
                {
                });
            }
        }

        // Use this for initialization
        void Start()
        {
            rtTran = gameObject.GetComponent<RectTransform>();
            sizeMenu = rtTran.rect.size;

            // CheckAndHideShopItem returns true only when it has already hidden a shop item and
            // re-run InitPosition, so the layout is not computed twice.
            if (!CheckAndHideShopItem())
            {
                InitPosition();
            }
        }

        /// <summary>
        /// Keeps the SHOP item in step with the full-version unlock: without the unlock, the first
        /// disabled shop child is shown again; with it, the first enabled one is hidden and the
        /// layout is redone. Only direct children are checked, and at most one item changes per
        /// call. The method returns true only in the hide case.
        /// </summary>
        private bool CheckAndHideShopItem()
        {
            bool result = false;

            //现在没解锁，却隐藏了，放出一个商店
            if (!UnlockManager.instance.GetUnlockFullVersion())
            {
                foreach (Transform child in transform)
                {
                    MenuItem item = child.GetComponent<MenuItem>();
                    if (null != item && item.menuType == MenuType.SHOP && !item.enabled)
                    {
                        item.enabled = true;
                        item.gameObject.SetActive(true);
                        break;
                    }
                }
            }

            //现在解锁了，却显示了，藏一个商店
            if (UnlockManager.instance.GetUnlockFullVersion())
            {
                foreach (Transform child in transform)
                {
                    MenuItem item = child.GetComponent<MenuItem>();
                    if (null != item && item.menuType == MenuType.SHOP && item.enabled)
                    {
                        item.enabled = false;
                        item.gameObject.SetActive(false);
                        result = true;

                        break;
                    }
                }

                if (result)
                {
                    InitPosition();
                }
            }

            return result;
        }

        /// <summary>
        /// Places the button and items in the menu's local space, measured from its centre.
        /// Example: a 800x600 menu at TOP_RIGHT with offsetEdge (10,10) gives x=390, y=290 and
        /// stepItem (-1,-1). A 100x100 button with gap (20,20) then sits at (320,220). Horizontal
        /// items start from x=270 (the button's inner edge) at y=220. Vertical items start from
        /// y=170 at x=320.
        /// </summary>
        void InitPosition()
        {
            if (location != Location.TOP_LEFT && location != Location.TOP_RIGHT &&
                location != Location.BOTTOM_LEFT && location != Location.BOTTOM_RIGHT)
            {
                return;
            }

            // Half extents, because localPosition is measured from the menu's centre rather than
            // from a corner.
            float sw = sizeMenu.x / 2;
            float sh = sizeMenu.y / 2;

            float x = offsetEdge.x;
            float y = offsetEdge.y;

            if (location == Location.TOP_RIGHT || location == Location.BOTTOM_RIGHT)
            {
                x = sw - x;
                stepItem.x = -1;
            }
            else
            {
                x = -sw + x;
                stepItem.x = 1;
            }
            if (location == Location.TOP_LEFT || location == Location.TOP_RIGHT)
            {
                y = sh - y;
                stepItem.y = -1;
            }
            else
            {
                y = -sh + y;
                stepItem.y = 1;
            }

            // posMenu tracks the running cursor for the horizontal row and posV the cursor for the
            // vertical column; both start at the corner until the button's size shifts them.
            Vector2 posMenu = new Vector2(x, y);
            Vector2 posV = new Vector2(x, y);
            Vector2 offset = Vector2.zero;

            if (null != btnMenu)
            {
                var rt = btnMenu.GetComponent<RectTransform>();
                if (null != rt)
                {
                    Vector2 s1 = rt.rect.size;

                    x += (gapItem.x + s1.x / 2) * stepItem.x;
                    y += (gapItem.y + s1.y / 2) * stepItem.y;
                    rt.localPosition = new Vector3(x, y, rt.localPosition.z);

                    // Saved so OnToggleItem knows where the button rests; collapsed items are
                    // placed relative to the button's current localPosition.
                    btnMenu.originalPosition = rt.localPosition;

                    posV.x = x;
                    posMenu.y = y;

                    x += (s1.x / 2) * stepItem.x;
                    y += (s1.y / 2) * stepItem.y;

                    posMenu.x = x;
                    posV.y = y;

                    // Running offset from the button's centre along which fixed items are stacked
                    // when the menu is collapsed; it begins one button width plus one gap from the
                    // centre.
                    offset.x += (s1.x + gapItem.x) * stepItem.x;
                    offset.y += (s1.y + gapItem.y) * stepItem.y;
                }
            }

            if (listHorizontal != null)
            {
                // Each item is centred half its own width past the cursor, and the cursor then
                // moves past its far edge. Disabled items are skipped without taking up space.
                foreach (var item in listHorizontal)
                {
                    if (!item.enabled)
                    {
                        continue;
                    }

                    var go = item.GetComponent<RectTransform>();
                    if (null == go)
                    {
                        // A missing RectTransform stops placement of the rest of this list, but
                        // not of the vertical list.
                        break;
                    }

                    if (firstInitItem)
                    {
                        item.gameObject.SetActive(true);
                    }

                    Vector2 s2 = go.rect.size;

                    posMenu.x += (gapItem.x + s2.x / 2) * stepItem.x;
                    go.localPosition = new Vector3(posMenu.x, posMenu.y, go.localPosition.z);

                    item.originalPosition = go.localPosition;

                    posMenu.x += (s2.x / 2) * stepItem.x;

                    // Only fixed items get a collapsed slot next to the button, and only they
                    // advance offset; non-fixed items keep whatever offsetFixed they already
                    // carry.
                    if (item.isFixed)
                    {
                        item.offsetFixed = new Vector2(offset.x, 0);
                        offset.x += (gapItem.x + s2.x) * stepItem.x;
                    }

                    // When the menu starts collapsed, items are moved straight to their collapsed
                    // spot with no tween, and non-fixed ones are hidden. Their originalPosition
                    // has still been recorded above for a later expand.
                    if (!isExpanded && null != btnMenu)
                    {
                        var fx = btnMenu.transform.localPosition.x + item.offsetFixed.x;
                        var fy = btnMenu.transform.localPosition.y + item.offsetFixed.y;
                        go.localPosition = new Vector3(fx, fy, go.localPosition.z);

                        if (!item.isFixed)
                        {
                            item.gameObject.SetActive(false);
                        }
                    }
                }
            }

            if (listVertical != null)
            {
                // Mirrors the horizontal pass on the y axis: items stack away from the button
                // along stepItem.y, and fixed ones get a vertical offsetFixed.
                foreach (var item in listVertical)
                {
                    if (!item.enabled)
                    {
                        continue;
                    }

                    var go = item.GetComponent<RectTransform>();
                    if (null == go)
                    {
                        break;
                    }

                    if (firstInitItem)
                    {
                        item.gameObject.SetActive(true);
                    }

                    var s2 = go.rect.size;

                    posV.y += (gapItem.y + s2.y / 2) * stepItem.y;
                    go.localPosition = new Vector3(posV.x, posV.y, go.localPosition.z);
                    item.originalPosition = go.localPosition;

                    posV.y += (s2.y / 2) * stepItem.y;

                    if (item.isFixed)
                    {
                        item.offsetFixed = new Vector2(0, offset.y);
                        offset.y += (gapItem.y + s2.y) * stepItem.y;
                    }

                    if (!isExpanded && null != btnMenu)
                    {
                        var fx = btnMenu.transform.localPosition.x + item.offsetFixed.x;
                        var fy = btnMenu.transform.localPosition.y + item.offsetFixed.y;
                        go.localPosition = new Vector3(fx, fy, go.localPosition.z);

                        if (!item.isFixed)
                        {
                            item.gameObject.SetActive(false);
                        }
                    }
                }
            }

            firstInitItem = false;
        }

        /// <summary>
        /// Runs one collapse or expand. Collapse moves each enabled item to the button position
        /// plus offsetFixed with an InBack ease, then deactivates non-fixed items when the tween
        /// ends. Expand activates each enabled item and moves it back to originalPosition with an
        /// OutBack ease. An item already at its target instead gets a nudge: 20 units along
        /// stepItem over two-thirds of duration, then back over the last third. isExpanded is
        /// flipped only at the end.
        /// </summary>
        void OnToggleItem()
        {
            if (clickable || null == btnMenu)
            {
                return;
            }

            // The toggle is set to the state being entered, before isExpanded flips.
            btnMenu.GetComponent<Toggle>().isOn = !isExpanded;

            Vector2 posMenu = btnMenu.transform.localPosition;

            if (isExpanded)
            {
                //伸缩
                foreach (var item in listHorizontal)
                {
                    if (!item.enabled)
                    {
                        continue;
                    }

                    var rtTran = item.transform;
                    float value = posMenu.x + item.offsetFixed.x;

                    // Near-equality instead of ==, since tweened floats rarely land exactly on the
                    // target.
                    if (Mathf.Abs(value - rtTran.localPosition.x) < 0.000001f)
                    {
                        var distance = stepItem.x * 20;

                        var seq = DOTween.Sequence();
                        seq.Append(rtTran.DOLocalMoveX(value + distance, duration * 2 / 3));
                        seq.Append(rtTran.DOLocalMoveX(value, duration / 3));
                        seq.OnComplete(() =>
                        {
                            if (!item.isFixed)
                            {
                                item.gameObject.SetActive(false);
                            }
                        });
                        seq.Play();
                    }
                    else
                    {
                        rtTran.DOLocalMoveX(value, duration).SetEase(Ease.InBack).OnComplete(() =>
                        {
                            if (!item.isFixed)
                            {
                                item.gameObject.SetActive(false);
                            }
                        });
                    }
                }

                foreach (var item in listVertical)
                {
                    if (!item.enabled)
                    {
                        continue;
                    }

                    var rtTran = item.transform;
                    float value = posMenu.y + item.offsetFixed.y;

                    if (Mathf.Abs(value - rtTran.localPosition.y) < 0.000001f)
                    {
                        var distance = stepItem.y * 20;

                        var seq = DOTween.Sequence();
                        seq.Append(rtTran.DOLocalMoveY(value + distance, duration * 2 / 3));
                        seq.Append(rtTran.DOLocalMoveY(value, duration / 3));
                        seq.OnComplete(() =>
                        {
                            if (!item.isFixed)
                            {
                                item.gameObject.SetActive(false);
                            }
                        });
                        seq.Play();
                    }
                    else
                    {
                        rtTran.DOLocalMoveY(value, duration).SetEase(Ease.InBack).OnComplete(() =>
                        {
                            if (!item.isFixed)
                            {
                                item.gameObject.SetActive(false);
                            }
                        });
                    }
                }
            }
            else
            {
                foreach (var item in listHorizontal)
                {
                    if (!item.enabled)
                    {
                        continue;
                    }

                    item.gameObject.SetActive(true);

                    var rtTran = item.transform as RectTransform;
                    float value = item.originalPosition.x;

                    if (Mathf.Abs(value - rtTran.localPosition.x) < 0.000001f)
                    {
                        var distance = stepItem.x * 20;
                        var seq = DOTween.Sequence();
                        seq.Append(rtTran.DOLocalMoveX(value + distance, duration * 2 / 3));
                        seq.Append(rtTran.DOLocalMoveX(value, duration / 3));
                        seq.OnComplete(() =>
                        {
                            if (!item.isFixed)
                            {
                                item.gameObject.SetActive(false);
                            }
                        });
                        seq.Play();
                    }
                    else
                    {
                        rtTran.DOLocalMoveX(item.originalPosition.x, duration).SetEase(Ease.OutBack);
                    }
                }

                foreach (var item in listVertical)
                {
                    if (!item.enabled)
                    {
                        continue;
                    }

                    item.gameObject.SetActive(true);

                    var rtTran = item.transform as RectTransform;
                    float value = item.originalPosition.y;

                    if (Mathf.Abs(value - rtTran.localPosition.y) < 0.000001f)
                    {
                        var distance = stepItem.y * 20;
                        var seq = DOTween.Sequence();
                        seq.Append(rtTran.DOLocalMoveY(value + distance, duration * 2 / 3));
                        seq.Append(rtTran.DOLocalMoveY(value, duration / 3));
                        seq.OnComplete(() =>
                        {
                            if (!item.isFixed)
                            {
                                item.gameObject.SetActive(false);
                            }
                        });
                        seq.Play();
                    }
                    else
                    {
                        rtTran.DOLocalMoveY(item.originalPosition.y, duration).SetEase(Ease.OutBack);
                    }


                }
            }

            // Flipped right after the tweens are started, not when they finish; the input lock
            // covers the gap.
            isExpanded = !isExpanded;
        }

        /// <summary>
        /// Applies the lock to the button and to both lists; items without a Graphic keep their
        /// raycast setting.
        /// </summary>
        void SetTouchEnable(bool on)
        {
            clickable = on;

            SetItemEnable(btnMenu, on);

            for (int i = 0; i < listHorizontal.Length; ++i)
            {
                var item = listHorizontal[i];
                SetItemEnable(item, on);
            }

            for (int i = 0; i < listVertical.Length; ++i)
            {
                var item = listVertical[i];
                SetItemEnable(item, on);
            }
        }

        void SetItemEnable(MenuItem item, bool on)
        {
            if (null == item)
            {
                return;
            }

            var g = item.GetComponent<Graphic>();
            if (null == g)
            {
                return;
            }

            g.raycastTarget = on;
        }

        /// <summary>
        /// The input lock and its timed release run even when the menu is already expanded, so any
        /// click here blocks further clicks for duration seconds.
        /// </summary>
        public void OnExpand()
        {
            if (!clickable)
            {
                return;
            }

            SetTouchEnable(false);
            RunDelay(() =>
            {
                SetTouchEnable(true);
            }, duration);

            if (isExpanded)
            {
                return;
            }
            OnToggleItem();
        }

        public void OnClose()
        {
            // Also skipped when this GameObject is inactive.
            if (!clickable || !gameObject.activeSelf)
            {
                return;
            }

            SetTouchEnable(false);
            RunDelay(() =>
            {
                SetTouchEnable(true);
             }, duration);

            if (!isExpanded)
            {
                return;
            }
            OnToggleItem();
        }

        /// <summary>
        /// Only one delayed callback can be pending. A new call kills the earlier sequence, and
        /// DOTween's Kill does not complete it by default, so the earlier callback never fires. An
        /// empty sequence with a delay completes once that delay has passed.
        /// </summary>
        void RunDelay(TweenCallback callback, float delay = 0.5f)
        {
            if (mActionSeq != null)
            {
                mActionSeq.Kill();
            }

            mActionSeq = DOTween.Sequence();
            mActionSeq.SetDelay(delay);
            mActionSeq.OnComplete(callback);
            mActionSeq.Play();
        }

        /// <summary>
        /// Staggers ActionKit.MoveIn across the step items, 0.2 s apart. With delay 0.5 the first
        /// three eligible items start at 0.5, 0.7 and 0.9 s. Disabled or inactive items, and items
        /// without an ActionKit, are skipped and do not advance the delay.
        /// </summary>
        public void StartItemStepIn(float delay = 0.5f)
        {
            for (int i = 0; i < listStepItems.Length; ++i)
            {
                var item = listStepItems[i];
                if (!item.enabled)
                {
                    continue;
                }

                var action = item.GetComponent<ActionKit>();
                if (null == action || !item.gameObject.activeSelf)
                {
                    continue;
                }

                action.MoveIn(delay);

                delay += 0.2f;
            }
        }


        /// <summary>
        /// Same stagger as StartItemStepIn, but calls MoveOut.
        /// </summary>
        public void StartItemStepOut(float delay = 0.5f)
        {
            for (int i = 0; i < listStepItems.Length; ++i)
            {
                var item = listStepItems[i];
                if (!item.enabled)
                {
                    continue;
                }

                var action = item.GetComponent<ActionKit>();
                if (null == action || !item.gameObject.activeSelf)
                {
                    continue;
                }

                action.MoveOut(delay);

                delay += 0.2f;
            }
        }

        /// <summary>
        /// The sound is chosen from the state before the toggle and plays even if OnClose then
        /// returns early.
        /// </summary>
        void OnMenu()
        {
            if (!clickable)
                return;

            if (this.isExpanded)
            {
                OnClose();
                AudioManager.Instance.PlaySoundEffect(GameSound.COMMON.CLOSE);
            }
            else
            {
                OnExpand();
                AudioManager.Instance.PlaySoundEffect(GameSound.COMMON.MENUOPEN);
            }
        }

        void OnHome()
        {
            // Starts loading the home scene, with a half-second delay set on the loader.
            var loading = Loading.Create("SceneHome");
            loading.delay = 0.5f;
        }

        /// <summary>
        /// The reset handler is raised only after the confirmation content has loaded and the user
        /// has confirmed; declining does nothing.
        /// </summary>
        void OnReset()
        {
            var confirmPop = ConfirmPopUpController.CreateAlert();
            confirmPop.SetContent("widget/panel_reset.png", () => {

                confirmPop.Show(string.Empty, (bool flag) => {
                    if (flag)
                    {
                        InvokeClickHandler(MenuType.RESET);
                    }
                });
            });
        }

        void OnMap()
        {
            var confirmPop = ConfirmPopUpController.CreateAlert();
            confirmPop.SetContent("widget/panel_map.png", () => {

                confirmPop.Show(string.Empty, (bool flag) => {
                    if (flag)
                    {
                        // The map scene load is started before subscribers are told about MAP.
                        GotoMap();
                        InvokeClickHandler(MenuType.MAP);
                    }
                });
            });
        }

        public void GotoMap()
        {
            Loading.Create("SceneMap");
        }

        void OnShop()
        {
            BasePopUp.Show<IapPopUp>("IapPopUp");
        }

        /// <summary>
        /// 商店界面关闭事件处理
        /// </summary>
        public static void OnShopCloseHandler()
        {
            if (null != Instance)
            {
                Instance.CheckAndHideShopItem();

                if (Instance.onCloseShopCallback != null)
                {
                    Instance.onCloseShopCallback();
                }
            }
        }

        void OnCamera()
        {
            AudioManager.Instance.PlaySoundEffect(GameSound.COMMON.CAMERA);

            // Loads the prefab from Resources and parents it under the object tagged Canvas.
            // SetParent keeps world position by default, so local position and scale are reset
            // afterwards.
            Transform photoPop = Instantiate<Transform>(Resources.Load<Transform>("PhotoPopUp"));
            photoPop.SetParent(GameObject.FindGameObjectWithTag("Canvas").transform);
            photoPop.transform.localPosition = Vector3.zero;
            photoPop.transform.localScale = Vector3.one;
        }

        void OnRateus()
        {
            BasePopUp.Show<RateUsPopUp>("RateUsPopUp");
        }

        void OnPrivacy()
        {
            Application.OpenURL("http://www.studio-games.example/privacy/");
        }

        void OnFacebook()
        {
            Application.OpenURL("https://www.facebook.com/pages/Sample-Studio/000000000000000?ref=br_rs");
        }

        void OnMoregame()
        {
            // Skipped when the debug build flag is set.
            if (!GameKit.DEBUG.BUILD_RAW_APK)
            {
                PluginManager.Instance.moreGame.show(2);
            }
        }

        void InvokeClickHandler(MenuType type)
        {
            if (clickItemHandler != null)
            {
                this.clickItemHandler(type);
            }
        }

        /// <summary>
        /// Routes a click to its action. With autoClose, the menu is closed afterwards for every
        /// type except MENU, which already toggles itself. Unhandled types are only logged.
        /// </summary>
        public void OnClickItem(MenuType menuType, bool autoClose = false)
        {
            switch (menuType)
            {
                case MenuType.MENU:
                    OnMenu();
                    break;
                case MenuType.HOME:
                    OnHome();
                    break;
                case MenuType.MAP:
                    OnMap();
                    break;
                case MenuType.CAMERA:
                    OnCamera();
                    break;
                case MenuType.SHOP:
                    OnShop();
                    break;
                case MenuType.RATEUS:
                    OnRateus();
                    break;
                case MenuType.RESET:
                    OnReset();
                    break;
                case MenuType.PRIVACY:
                    OnPrivacy();
                    break;
                case MenuType.FACEBOOK:
                    OnFacebook();
                    break;
                case MenuType.MOREGAME:
                    OnMoregame();
                    break;
                default:
                    Debug.LogFormat("onClickItem[{0}]", menuType);
                    break;
            }

            if (autoClose && menuType != MenuType.MENU)
            {
                OnClose();
            }
        }

        /// <summary>
        /// Takes both the action type and the auto-close flag from the clicked item.
        /// </summary>
        public void OnClickItem(MenuItem item)
        {
            OnClickItem(item.menuType, item.autoClose);
        }

    }
}
