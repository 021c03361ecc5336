/*
 * Runs a lipstick popup where the player paints lines on a render texture and places draggable
 * sticker sprites. Awake subscribes to icon clicks on the sibling UI controller, OnStart prepares
 * the painter and binds its texture as a mask, and OnShow loads the first sidebar data one frame
 * later. ReshowSidebar sets curToolName, which gates painting in Update. OnClickIcon and
 * OnResetTargetNode pick their action from the sidebar data's name. OnClose moves the layer to
 * Default sorting, retains it, then notifies the makeup view.
 */
using UnityEngine;
using System.Collections;
using IapHelper;
using DG.Tweening;
using GalneTor;


public class LisptickPopupController : BasePopUp
{
    private LisptickUIController uiController;

    /// <summary>
    /// Sidebar icon index n from 1 to 10 selects entry n-1, because index 0 means the multicolour
    /// line.
    /// </summary>
    private string[] penColors = new string[]
    {
        "#ea00cf", "#03c6ff", "#ff3b03", "#ff7d3f", "#dc3aff", "#ffb132",
        "#ffff00", "#29ff4f","#ff2770","#211AB0",
    };

    [Space]
    public RenderTexturePainter lisptickPaint;
    public SpriteRenderer mouthlight;
    public Transform mouthContainer;
    public Transform pasterContainer;
    public RectTransform handTip;

    public SidebarKit sidebar;
    public SidebarData firstData;

    [Space]
    public GameObject layerLipstick;

    /// <summary>
    /// Null until the first ReshowSidebar call, so before that Update returns at once.
    /// </summary>
    private string curToolName;

    void Awake()
    {
        uiController = GetComponent<LisptickUIController>();
        // Subscribing in Awake means the handler is in place before OnShow loads the sidebar.
        uiController.OnClickIconHandler += this.OnClickIcon;
    }

    protected override IEnumerator Start()
    {
        yield return base.Start();
    }

    protected override void OnUnlockContents()
    {
        UnlockToolIcons(sidebar.transform);
    }

    protected override void OnStart()
    {
        base.OnStart();

        lisptickPaint.paintType = RenderTexturePainter.PaintType.DrawColorfulLine;
        lisptickPaint.Init();
        // Comes after Init, so the mask bound to the mouthlight material is the texture the
        // painter holds after initialising.
        mouthlight.material.SetTexture("_MaskTex", lisptickPaint.renderTexture);

        // 必须强制修改渲染纹理的源 Blend 模式才行
        lisptickPaint.canvasMat.SetFloat("_BlendSrc", 1);

        GamePageManager.gamePageInstance.ResetSoundRandCount();
    }

    protected override void OnShow()
    {
        base.OnShow();
        StartCoroutine(InitSidebar());
    }

    IEnumerator InitSidebar()
    {
        // Waits for the end of the show frame before loading the first sidebar data.
        yield return new WaitForEndOfFrame();
        ReshowSidebar(firstData);
    }
    void Update()
    {
        if (string.IsNullOrEmpty(curToolName)) return;
        // Painting is skipped while an IapPopUp instance exists. Holding the button draws every
        // frame, and releasing it ends the stroke.
        if (IapPopUp.Instance == null && curToolName == "LipstickTool")
        {
            if (Input.GetMouseButton(0))
            {
                lisptickPaint.Drawing(Input.mousePosition, null);
            }
            else if (Input.GetMouseButtonUp(0))
            {
                lisptickPaint.EndDraw();
            }
        }
    }

    public void ReshowSidebar(SidebarData data)
    {
        uiController.ReloadSidebar(data);
        curToolName = data.name;
        // The drawing tools turn off every mouth collider, including inactive ones, so clicks
        // there paint instead of hitting them. Other tools turn the colliders back on.
        if (data.name == "LipstickTool" || data.name == "TextureTool")
        {
            foreach (var item in mouthContainer.GetComponentsInChildren<Collider2D>(true))
            {
                item.enabled = false;
            }

            if (handTip)
            {
                // Moves the hint by (50, 90) over 0.85 s, three loops after a 1 s delay, and
                // destroys it at the end. A destroyed handTip tests false, so the hint plays at
                // most once.
                handTip.DOAnchorPos(handTip.anchoredPosition + new Vector2(50, 90), 0.85f).SetLoops(3).SetDelay(1f).OnStart(() =>
                {
                    handTip.gameObject.SetActive(true);
                }).OnComplete(() =>
                {
                    GameObject.Destroy(handTip.gameObject);
                });
            }
        }
        else
        {
            foreach (var item in mouthContainer.GetComponentsInChildren<Collider2D>(true))
            {
                item.enabled = true;
            }
            if (handTip)
            {
                GameObject.Destroy(handTip.gameObject);
            }
        }
    }

    /// <summary>
    /// 更改画笔颜色
    /// </summary>
    public void ChangeLipstickColor(int index)
    {
        // Example: index 3 sets DrawLine with penColors[2]. A negative index changes nothing.
        if (index == 0)
        {
            lisptickPaint.paintType = RenderTexturePainter.PaintType.DrawColorfulLine;
        }
        else if (index > 0)
        {
            lisptickPaint.paintType = RenderTexturePainter.PaintType.DrawLine;
            lisptickPaint.penColor = Helper.GetInstance().HexToColor(penColors[index - 1]);
        }
    }

    /// <summary>
    /// 添加贴纸
    /// </summary>
    public void AddPaster(Sprite sprite)
    {
        pasterContainer.gameObject.SetActive(true);

        // Caps stickers at 20 children. Adding another plays the error sound instead.
        if (pasterContainer.childCount < 20)
        {
            var obj = new GameObject("[sub]");

            obj.transform.parent = pasterContainer;
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localScale = Vector3.one;
            var item = obj.AddComponent<SpriteRenderer>();
            item.sprite = sprite;
            item.sortingLayerName = "UI";
            item.sortingOrder = 105;
            obj.AddComponent<BoxCollider2D>();

            SpriteDrag drager = obj.AddComponent<SpriteDrag>();
            drager.dragCheckUGUI = false;
            drager.dragOffsetZ = -1;
            drager.isDragOriginPoint = true;
            drager.dragOffset = new Vector2(-0.5f, 0.75f);
            // On release, scale goes back to one and the UI layer is probed at the sticker's
            // position. With no collider there, dragItem is destroyed and its transform shrinks to
            // zero over 0.5 s before its GameObject is destroyed.
            drager.OnEndDragAction += (dragItem)=> {
                dragItem.transform.localScale = Vector3.one;

                Collider2D[] colliders = Physics2D.OverlapPointAll(dragItem.transform.position, 1 << LayerMask.NameToLayer("UI"));
                if (colliders == null || colliders.Length == 0)
                {
                    var temp = dragItem.transform;
                    Destroy(dragItem);

                    temp.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack).OnComplete(()=> {
                        Destroy(temp.gameObject);
                    });

                }
            };

            drager.OnDragAction += (dragItem) => {

                Collider2D[] colliders = Physics2D.OverlapPointAll(dragItem.transform.position, 1 << LayerMask.NameToLayer("UI"));
                if (colliders == null || colliders.Length == 0)
                {
                    // While the sticker is off any UI collider, its x and y scale change by
                    // sin(frameCount)*0.1 each drag frame. Over a collider, the scale resets.
                    float value = Mathf.Sin(Time.frameCount) * 0.1f;
                    drager.transform.localScale +=new Vector3(value, value, 1); 
                    
                }
                else
                {
                    dragItem.transform.localScale = Vector3.one;
                }
            };
        }
        else
        {
            AudioManager.Instance.PlaySoundEffect("UI/Error", 1f, 0.2f);
        }
    }

    //返回值表示，是否要提前播放效果音乐
    public bool OnClickIcon(SidebarData data, GameObject item, int index)
    {
        // TextureTool and unknown names do nothing and return false.
        bool bplayMusic = false;
        if (data.name == "LipstickTool")
        {
            bplayMusic = true;
            this.ChangeLipstickColor(index);
        }
        else if (data.name == "TextureTool")
        {
        }
        else if (data.name == "PasterTool")
        {
            bplayMusic = true;
            var node = data.targetNode;
            // The icon index fills the node's imageFormat to make the sprite path. The sprite
            // loads asynchronously, and a null result adds nothing.
            string filePath = string.Format(node.imageFormat, index);
            StartCoroutine(AssetKit.LoadSpriteAsync(filePath, (sprite) =>
            {
                if (null != sprite)
                {
                    this.AddPaster(sprite);
                }
            }));
        }
        return bplayMusic;
    }

    public void OnResetTargetNode(SidebarData data)
    {

        // Lipstick clears the painted canvas, and PasterTool removes every sticker.
        if (data.name == "LipstickTool")
        {
            lisptickPaint.ClearCanvas();
        }
        else if (data.name == "TextureTool")
        {

        }
        else if (data.name == "PasterTool")
        {
            // Counts down so that each index stays valid as children are destroyed.
            for (int i = pasterContainer.childCount - 1; i >= 0; i--)
            {
                Destroy(pasterContainer.GetChild(i).gameObject);
            }
        }
    }

    protected override void OnClose()
    {
        // Colliders are turned off and sorting moves to Default before RetainObject, so the
        // retained layer is stored in that state. The base close and the makeup view update
        // follow.
        foreach (var item in mouthContainer.GetComponentsInChildren<Collider2D>(true))
        {
            item.enabled = false;
        }

        // Without the includeInactive flag, only renderers on active objects change layer.
        SpriteRenderer[] srs = layerLipstick.GetComponentsInChildren<SpriteRenderer>();
        foreach (var s in srs)
        {
            s.sortingLayerName = "Default";
        }
        lisptickPaint.sortingLayerName = "Default";

        GameData.Instance.RetainObject(layerLipstick, ModelInfo.CLONE_LAYER_LIPSTICK);

        base.OnClose();
        MakeupManager.Instance.viewController.OnUpdateLipstick();
    }

}
