/*
 * Runs a draggable UI tool that may sit inside a scrolling page view. It sends pointer events
 * either to its UGUIDrag or to the parent PageView, swaps sprites and fades a bottom image while
 * the tool is dragged, and plays click, drag and voice sounds. Start caches the image's default
 * position, scale, rotation and sprite, subscribes to the six UGUIDrag callbacks that OnDestroy
 * removes, and applies the saved lock state. The m_isDragTool flag is set during drags and cleared
 * when the return tween ends; the raycast filter reads it so a dragged-out tool ignores clicks.
 * Locked tools show a generated lock image and open a video or purchase popup on click, and tools
 * sharing a groupId are locked and unlocked together.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Assertions;

using UnityEngine.UI;
using DG.Tweening;
using GalneTor;
using static GalneTor.GameKit;
/// <summary>
/// 工具抽象基类
/// </summary>
public class BaseTool : MonoBehaviour, IPointerClickHandler, IDragHandler, IEndDragHandler, IBeginDragHandler, ICanvasRaycastFilter
{
	public static BaseTool currentTool = null;
	public bool keepStatus = false;

    public enum LockType{None,Iap,Video}

    //IAP购买界面表示商品名称
    [Header("Unlock Settting")]
    public IapPopUp.IapShopType iapShopType = IapPopUp.IapShopType.Full_Level;
    /// <summary>
    /// None leaves the tool usable at once. Iap picks iapUnlockSprite for the lock image. Any other
    /// value picks adUnlockSprite.
    /// </summary>
    public LockType lockType = LockType.None;
    public Sprite iapUnlockSprite;
    public Sprite adUnlockSprite;
    public Material unlockMat;
    /// <summary>
    /// Offset of the generated lock image. SetLocked multiplies it by lockImgScale, so (10, 20)
    /// with scale 0.5 places the image at (5, 10).
    /// </summary>
    public Vector2 lockImgPos = Vector2.zero;
    public float lockImgScale = 1f;

    /// <summary>
    /// Pixel rise of the click jump and of PlayRotateAnim. Degrees of the swing in PlayRotateAnim.
    /// </summary>
    public float jumpHeight = 25;
    public float rotateAngle = 15;
    /// <summary>
    /// Screen-pixel band at the left and right edges where FlipTool mirrors or restores the image.
    /// </summary>
    public float edgeDistance = 20;
    
    //工具编号
    public string id = "";
    public string groupId = "";

    /// <summary>
    /// 组内所有物体需要绑定
    /// </summary>
    BaseTool m_groupTool;
    /// <summary>
    /// Setter only. SetLocked assigns it on each other group member, pointing at the tool that
    /// holds the shared lock image.
    /// </summary>
    public BaseTool groupTool { set{m_groupTool = value;} }

    /// <summary>
    /// True only while a lock image exists and a lock type is set. Unlocking destroys the image, so
    /// this turns false.
    /// </summary>
    public bool IsLocked
    {
        get
        {
            bool result = false;

            if ( this.lockImg != null && this.lockType != LockType.None )
            {
                result = true;
            }



            return result;
        }
    }

    /// <summary>
    /// With its own lock image, the tool answers by whether an ad sprite is assigned. A grouped
    /// tool without one looks for a sibling in the same group that carries the lock image, because
    /// SetLocked puts a single image on the tool that locks the group.
    /// </summary>
    public bool IsAdsUnlockType()
    {
        if ( this.m_lockImg )
        {
        	if( this.adUnlockSprite != null )
            {
                return true;
            }
        }
        else if ( !string.IsNullOrEmpty(groupId) )
        {
            // GetComponentsInChildren searches the parent and all its descendants, so nested tools
            // with the same groupId also match.
            BaseTool[] tools = transform.parent.GetComponentsInChildren<BaseTool>();
            for (int i = 0; i < tools.Length; ++i)
            {
                BaseTool t = tools[i];
                if ( t != this && t.groupId == groupId && t.lockImg != null && t.adUnlockSprite != null )
                {
                    return true;
                }
                
            }

        }


        return false;
    }

    void ShowVideoAlert()
    {
        // OnUnlock is passed with the tool id, so completing the video runs the same unlock path
        // as a direct Unlock call.
        IapPopUp iapPop = BasePopUp.Show<IapPopUp>("MiniIapPopup");
        iapPop.shopType = iapShopType;
        iapPop.SetVideoUnlockCallback(id, OnUnlock);
    }

    void ShowIapPopUp()
    {
        // The popup is attached to the object tagged Canvas and reset to unit scale at the origin.
        // No unlock callback is wired here.
        Transform iap = Instantiate(Resources.Load<Transform>("IapPopUp"));
        iap.SetParent(GameObject.FindGameObjectWithTag("Canvas").transform);
        iap.localScale = Vector3.one;
        iap.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Persists the unlock, then gives feedback. The particle is removed after 3 seconds, and the
    /// tool pulses its scale.
    /// </summary>
    void OnUnlock()
    {
        Unlock();
        AudioManager.Instance.PlaySoundEffect("UI/KeyUnlock");
        Transform g = Instantiate(Resources.Load<Transform>("IconParticle"));
        g.transform.SetParent(transform);
        g.transform.localScale = Vector3.one;
        g.transform.localPosition = Vector3.zero;
		Destroy(g.gameObject,3f);
        Sequence s = DOTween.Sequence();
        // Both targets are read when the sequence is built. A scale of 1 goes to 1.2 and back to 1
        // over 0.4 s. DOScale(float) sets all axes, so a non-uniform scale ends uniform at x.
        s.Append(transform.DOScale(transform.localScale.x+0.2f,0.2f));
        s.Append(transform.DOScale(transform.localScale.x,0.2f));
        s.Play();
    }

	public void Unlock()
	{
		// Saving comes before SetUnlocked, so the stored state matches the visual state.
		UnlockManager.instance.SaveToolUnlock(this);
		SetUnlocked();
	}

	/// <summary>
	/// Also re-enables the drag of every group member that SetLocked disabled. Before Start has
	/// run, m_drag is still null and the tool's own drag is left unchanged.
	/// </summary>
	public void SetUnlocked()
	{
		if( m_lockImg )
		{
			Destroy(m_lockImg.gameObject);
			m_lockImg = null;
		}

		if( m_drag != null )
		{
			m_drag.enabled = true;
		}

        if ( !string.IsNullOrEmpty(groupId) )
        {
            BaseTool[] tools = transform.parent.GetComponentsInChildren<BaseTool>();
            for (int i = 0; i < tools.Length; ++i)
            {
                BaseTool t = tools[i];
                if ( t != this && t.groupId == groupId )
                {
                    UGUIDrag drag = t.GetComponent<UGUIDrag>();
                    if( drag != null )
                    {
                        drag.enabled = true;
                    }
                }
            }
            
        }
    }

	public void SetLocked()
	{
		
		// The image is built only if the sprite for this lock type is assigned and no lock image
		// exists yet, so repeated calls do not stack images. The group and drag locking below
		// still runs when no image is made.
		if( (lockType == LockType.Iap ? iapUnlockSprite : adUnlockSprite) != null && m_lockImg == null )
		{
			GameObject lockImgObject = new GameObject ("lockImg");
			m_lockImg = lockImgObject.AddComponent<Image> ();
            m_lockImg.raycastTarget = false;
			m_lockImg.sprite = lockType == LockType.Iap ? iapUnlockSprite : adUnlockSprite;
            if ( !string.IsNullOrEmpty(groupId) )
            {
                // A grouped tool's lock image goes under the shared parent rather than this tool,
                // so it stays visible over the whole group.
                m_lockImg.rectTransform.SetParent(transform.parent);
            }
            else
            {
                m_lockImg.rectTransform.SetParent(transform);
            }
            m_lockImg.transform.localPosition = (Vector3)lockImgPos * lockImgScale;
            m_lockImg.transform.localScale = Vector3.one * lockImgScale;
            // SetNativeSize sets the size from the sprite. The lockImgScale factor comes only from
            // localScale.
            m_lockImg.SetNativeSize();
		}

        if ( !string.IsNullOrEmpty(groupId) )
        {
            BaseTool[] tools = transform.parent.GetComponentsInChildren<BaseTool>();
            for (int i = 0; i < tools.Length; ++i)
            {
                BaseTool t = tools[i];
                if ( t != this && t.groupId == groupId )
                {
                    UGUIDrag drag = t.GetComponent<UGUIDrag>();
                    if( drag != null )
                    {
                        drag.enabled = false;
                    }
                    // Links each member back to this tool so the group shares one lock owner.
                    t.groupTool = this;
                }
            }


        }

        if ( m_drag != null )
        {
            m_drag.enabled = false;
        }
	}

    /// <summary>
    /// Sprite captured in Start. The drag-end tween and ResetDefaultSprite restore it after
    /// tool_used_sprite was shown.
    /// </summary>
    protected Sprite m_tool_default_sprite;
    public Sprite tool_used_sprite;
    //工具图标
    [Header("Images")]
    public Image tool_default_Image = null;

    //在核对成功时 隐藏图片的
    public Image tool_bottom_img = null;
	
    protected UGUIDrag m_drag;
    protected UnityEngine.UI.PageView m_pageView;
    [Header("Call Functions")]
    [SerializeField]
    protected UnityEvent m_OnToolPreStart = new UnityEvent();
    public UnityEvent onToolPreStart { get { return m_OnToolPreStart; } }

    [SerializeField]
    protected UnityEvent m_OnToolStart = new UnityEvent();
    public UnityEvent onToolStart { get { return m_OnToolStart; } }

    [SerializeField]
    protected UnityEvent m_OnToolEnd = new UnityEvent();
    public UnityEvent onToolEnd { get { return m_OnToolEnd; } }

    [SerializeField]
    protected UnityEvent m_OnToolClick = new UnityEvent();
    public UnityEvent onToolClick { get { return m_OnToolClick; } }
	[Header("Anim")]
	//是否添加点击动画
	public bool enableClickAnim = false;
    //缓存工具默认参数
	protected Vector3 m_cacheToolScale;
	protected Vector3 m_cacheDefaultPos;
	protected Vector3 m_cacheDefaultRotate;
    //拖到屏幕边缘时，工具翻转
    [Header("Edge Flip")]
    public bool canEdgeFlip = false;

    [Header("Sound AudioClip")]
    public AudioClip clickToolSound;
    public AudioClip startDragSound;
    public AudioClip startDragVoice;
    public AudioClip dragingToolSound;
    public AudioClip endDragSound;

    bool clickSoundPlayed = false;//监测tween动画导致的连击问题

    public string clickToolSoundPath;
    public string startDragSoundPath;
    public string startDragVoicePath;
    public string dragingToolSoundPath;
    public string endDragSoundPath;
    public string hoverToolSoundPath;

    [Header("Tips")]
    public GameObject dragDestroyTip;
    public GameObject dragHideTip;
    public GameObject draggingTip = null;
    public Transform draggingToTarget = null;
    public int draggingToTargetCount = 1;
    public float hideDragginTipsTime = 3.0f;
    public Transform[] draggingTips = null;



    Sequence mHandTipQue = null;
    /// <summary>
    /// Counts drags that showed the moving hand tip. It is compared with draggingToTargetCount to
    /// limit how often the tip appears.
    /// </summary>
    int mDraggingToTargetCount = 0;
    /// <summary>
    /// Handle of the looping drag sound. StopSounds uses it to stop that loop and then clears it.
    /// </summary>
    protected string m_dragingToolSoundId = null;

    public UGUIDrag drager{ get{return m_drag;} }

    protected UnityEngine.UI.Image m_lockImg;
    public UnityEngine.UI.Image lockImg {
		get { return m_lockImg; }
		set { m_lockImg = value; }
	}

    protected virtual void Start()
	{
        // Falls back to "tool_" plus the object name, so tools without an explicit id still get a
        // distinct key for unlock saving and the video callback.
        if( string.IsNullOrEmpty(this.id) ) 
		{
			this.id = "tool_" + gameObject.name;
		}

		if( this.tool_default_Image != null ) 
		{
            // These cached values are the rest pose. PlayJumpAnim, FlipTool and ResetAnim use them
            // instead of the current transform, so an interrupted animation still returns to the
            // true default.
            m_cacheDefaultPos = this.tool_default_Image.rectTransform.anchoredPosition;
			this.m_cacheToolScale = this.tool_default_Image.transform.localScale;
			this.m_cacheDefaultRotate = this.tool_default_Image.transform.localEulerAngles;
			m_tool_default_sprite = this.tool_default_Image.sprite;
        }

		m_pageView = GetComponentInParent<UnityEngine.UI.PageView>();

        m_drag = GetComponent<UGUIDrag>();
        if (m_drag != null)
        {
            // Without a UGUIDrag the tool can still be clicked. Its drags then only scroll the
            // page view.
            m_drag.DragValidCheckEvent += this.DragValidCheck;
            m_drag.OnBeginDragAction += this.OnDragToolBegin;
            m_drag.OnEndDragAction += this.OnDragToolEnd;
            m_drag.OnDragAction += this.OnDragTool;
            m_drag.OnTweenOverAction += this.OnDragToolTweenOver;
            m_drag.OnTweenStartAction += this.OnDragToolTweenStart;
        }

        //加载解锁信息
		if( lockType != LockType.None && !UnlockManager.instance.GetToolUnlockStatus( this ) && !DEBUG.TOOL_NO_LOCK )
        {
			SetLocked();
		}
	}

	protected virtual bool DragValidCheck(PointerEventData eventData)
	{
		// This is the angle of the vector from the current point to the press point, negated.
		// Moving from (0,0) to (0,100) gives 90. Moving to (100,100) gives 135. Moving to (100,10)
		// gives about 174.
		float angle = -Mathf.Atan2((eventData.pressPosition.y-eventData.position.y), (eventData.pressPosition.x-eventData.position.x)) * Mathf.Rad2Deg;//触控拖着的力方向
		// The drag is accepted only while moving upward and within 60 degrees of vertical. Other
		// swipes are left to the page view.
		if( eventData.delta.y > 0 && angle > 30f && angle < 150 )
			return true;

		return false;
	}

	public virtual void ResetStatus()
	{

	}

	public virtual void InitStatus()
	{

	}

    /// <summary>
    /// Set by a drag begin and cleared by the matching end, so a drag-end callback with no begin is
    /// ignored.
    /// </summary>
    protected bool hasBegan = false;
    protected virtual void OnDragToolBegin(UGUIDrag drag, PointerEventData eventData)
    {
        // The pre-start event fires before tips, sprites and sounds change. The start event fires
        // after them.
        hasBegan = true;
        m_OnToolPreStart.Invoke();
        if (dragDestroyTip != null)
        {
            Destroy(dragDestroyTip);
        }
        if (null != draggingTip)
        {
            if (null != draggingToTarget)
            {
                // With a positive count the hand tip moves only for the first that many drags.
                // With 1, only the first drag animates. Zero or less animates on every drag.
                if (draggingToTargetCount > 0)
                {
                    if (draggingToTargetCount > mDraggingToTargetCount)
                    {
                        draggingTip.SetActive(true);
                        StartMovingHandTip();
                        mDraggingToTargetCount++;
                    }
                }
                else
                {
                    draggingTip.SetActive(true);
                    StartMovingHandTip();
                }
            }
            else
            {
                // With no target the tip is only shown and does not move.
                draggingTip.SetActive(true);
            }
        }
        if (null != dragHideTip)
        {
            dragHideTip.SetActive(false);
        }

        if (draggingTips != null)
        {
            foreach (var item in draggingTips)
            {
                if ( item )
                {
                    item.gameObject.SetActive(true);
                }
            }
        }

        if (tool_used_sprite)
        {
            tool_default_Image.sprite = tool_used_sprite;
            tool_default_Image.SetNativeSize();
        }

        if (tool_bottom_img)
        {
            tool_bottom_img.DOKill();
            tool_bottom_img.DOFade(0f, 0.5f);
        }

        // Makes the raycast filter reject hits, so clicks that scroll the tool bar do not reach
        // the dragged tool.
        m_isDragTool = true;

        // An assigned clip takes precedence over its resource path for every sound below.
        if (startDragSound)
        {
            AudioManager.Instance.PlaySoundEffect(startDragSound);
        }
        else if (!string.IsNullOrEmpty(startDragSoundPath))
        {
            AudioManager.Instance.PlaySoundEffect(startDragSoundPath);
        }
        if (dragingToolSound)
        {
            // The drag sound loops, and its id is kept so StopSounds can end it when the drag
            // ends.
            m_dragingToolSoundId = AudioManager.Instance.PlayMusic(dragingToolSound, 1, true);
        }
        else if (!string.IsNullOrEmpty(dragingToolSoundPath))
        {
            m_dragingToolSoundId = AudioManager.Instance.PlayMusic(dragingToolSoundPath, 1, true);
        }
        if (startDragVoice)
        {
            AudioManager.Instance.PlayMusic(startDragVoice);
        }
        else if (!string.IsNullOrEmpty(startDragVoicePath))
        {
            AudioManager.Instance.PlayMusic(startDragVoicePath);
        }
        // The voice plays on the first two drags only. After the second drag, clip and path are
        // cleared, so the third drag is silent.
        m_VoiceTime++;
        if (m_VoiceTime >= 2)
        {
            startDragVoice = null;
            startDragVoicePath = null;
        }

        m_OnToolStart.Invoke();

        if (hideDragginTipsTime > 0f)
        {
            // Cancelling first restarts the timer on every drag, so tips hide a full
            // hideDragginTipsTime after the latest drag.
            CancelInvoke("HideTips");
            Invoke("HideTips", hideDragginTipsTime);
        }
    }

	/// <summary>
	/// Counts drags that reached the voice step.
	/// </summary>
	int m_VoiceTime;
    /// <summary>
    /// True while the tool is out of its slot. The raycast filter and the page-view relay read it.
    /// </summary>
    protected bool m_isDragTool;
    void HideTips()
    {
        StopMovingHandTip();
        if (draggingTip)
        {
            draggingTip.SetActive(false);
        }
        if (draggingTips != null)
        {
            foreach (var item in draggingTips)
            {
                if (item)
                {
                    item.gameObject.SetActive(false);
                }
            }
        }
    }

    protected virtual void OnDragTool(UGUIDrag drag, PointerEventData  eventData)
    {
        FlipTool();
    }

    protected void StopMovingHandTip()
    {
        // Kills any running hand-tip sequence before restoring the tip image alpha. The sequence
        // fades that image to 0.
        mHandTipQue.Kill();
        if (draggingTip)
        {
            if (draggingTip.GetComponentInChildren<Image>())
            {
                Color color = draggingTip.GetComponentInChildren<Image>().color;
                color.a = 1f;
                draggingTip.GetComponentInChildren<Image>().color = color;
            }
            draggingTip.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Needs draggingTip with a child Image and a draggingToTarget. The target position is sampled
    /// once, so a moving target is not followed.
    /// </summary>
    protected void StartMovingHandTip() {

        Vector3 tipTargetPos = draggingToTarget.position;
        mHandTipQue.Kill();
        draggingTip.gameObject.SetActive(true);
        draggingTip.GetComponentInChildren<Image>().color = Color.white;
        // The tip starts at the tool. Moving it to the last sibling draws it above the other
        // siblings.
        draggingTip.transform.position = transform.position;
        draggingTip.transform.SetAsLastSibling();
        mHandTipQue = DOTween.Sequence();
        mHandTipQue.Append(draggingTip.GetComponentInChildren<Image>().DOFade(1, 0.2f));
        // One loop fades in for 0.2 s, moves for 1 s, fades out for 0.2 s and waits 0.2 s: 1.6 s
        // in total.
        mHandTipQue.Append(draggingTip.transform.DOMove(tipTargetPos, 1).SetEase(Ease.OutQuad));
        mHandTipQue.Append(draggingTip.GetComponentInChildren<Image>().DOFade(0, 0.2f));
        mHandTipQue.AppendInterval(0.2f);
        if (hideDragginTipsTime > 0f)
        {
            // With a hide timer the tip loops twice, 3.2 s. With the default 3 s timer, HideTips
            // stops it earlier. With no timer it loops until stopped.
            mHandTipQue.SetLoops(2, LoopType.Restart);
        }
        else
        {
            mHandTipQue.SetLoops( -1, LoopType.Restart);
        }
        mHandTipQue.Play();
    }

    protected virtual void FlipTool()
    {
        if (canEdgeFlip)
        {
            // Uses screen pixels. With width 1080 and edgeDistance 20, x below 20 mirrors the
            // image and x above 1060 restores it. Between the edges the last state is kept.
            if (Input.mousePosition.x < edgeDistance)
            {
                tool_default_Image.transform.localScale = new Vector3(-m_cacheToolScale.x, m_cacheToolScale.y, m_cacheToolScale.z);
            }
            else if (Input.mousePosition.x > Screen.width - edgeDistance)
            {
                tool_default_Image.transform.localScale = m_cacheToolScale;
            }
        }
    }

    protected virtual void OnDragToolEnd(UGUIDrag drag, PointerEventData eventData)
    {
        if (!hasBegan)
        {
            return;
        }
        hasBegan = false;

        HideDraggingTip();
        // Inside a page view the flag stays true until the return tween ends. This keeps raycasts
        // blocked while the page snaps back. Without a page view it clears at once.
        m_isDragTool = true;
        if (m_pageView)
        {
            m_pageView.GotoPage(m_pageView.currentPage, true);
        }
        else
        {
            m_isDragTool = false;
        }

        m_OnToolEnd.Invoke();

        StopSounds();
    }


    public void HideDraggingTip()
    {
        StopMovingHandTip();
        if (draggingTip)
        {
            draggingTip.SetActive(false);
        }
        if (draggingTips != null)
        {
            foreach (var item in draggingTips)
            {
                if (item)
                {
                    item.gameObject.SetActive(false);
                }
            }
        }
    }

    public void StopSounds()
    {

        if (!string.IsNullOrEmpty(m_dragingToolSoundId))
        {
            AudioManager.Instance.StopMusicByGUID( m_dragingToolSoundId );
            m_dragingToolSoundId = null;
        }
    }

    /// <summary>
    /// The end-drag sound is timed to the start of the return tween, not to the pointer release.
    /// </summary>
    protected virtual void OnDragToolTweenStart( UGUIDrag drag )
    {
        if (endDragSound)
        {
            AudioManager.Instance.PlaySoundEffect(endDragSound);
        }
        else if (!string.IsNullOrEmpty(endDragSoundPath))
        {
            AudioManager.Instance.PlaySoundEffect(endDragSoundPath);
        }
    }

    /// <summary>
    /// Undoes the drag visuals once the tool is back: the default sprite returns, the bottom image
    /// fades in, and clicks are accepted again.
    /// </summary>
    protected virtual void OnDragToolTweenOver( UGUIDrag drag )
    {
        if (tool_used_sprite)
        {
            tool_default_Image.sprite = m_tool_default_sprite;
            tool_default_Image.SetNativeSize();
        }

        if (tool_bottom_img)
        {
            tool_bottom_img.DOFade(1f, 0.5f);
        }

        m_isDragTool = false;
    }

    public Sprite GetDefaultSprite()
    {
        return m_tool_default_sprite;
    }

    public void ResetDefaultSprite()
    {
        if (tool_used_sprite)
        {
            tool_default_Image.sprite = m_tool_default_sprite;
            tool_default_Image.SetNativeSize();
        }
    }

    /// <summary>
    /// Set by OnBeginDrag and cleared by OnEndDrag or SetDragEnable(false). OnDrag does nothing
    /// while it is false.
    /// </summary>
    protected bool m_isDown = false;
    public virtual void OnPointerClick(PointerEventData eventData)
    {
        //点击工具,又没拖动的情况下触发
        if( this.m_lockImg != null && this.lockType != LockType.None )
        {
            AudioManager.Instance.PlaySoundEffect("UI/button_common");
            // The popup opens only when the lock image shows the sprite matching the lock type and
            // the pointer was not dragging. Returning here keeps a locked tool from reacting as
            // clicked.
            if( this.lockType == LockType.Video && this.m_lockImg.sprite == adUnlockSprite ) 
            {
                if (!eventData.dragging)
                    ShowVideoAlert();
            }
            else if (lockType == LockType.Iap && this.m_lockImg.sprite == iapUnlockSprite) 
            {
                if (!eventData.dragging)
                {
                    ShowIapPopUp();
                }
                    
            }
            return;
        }
        // A click counts if there was no drag, or the drag was tiny: a last delta under 1.1 px and
        // under 12 px from the press point.
        if (!eventData.dragging || ( eventData.delta.magnitude < 1.1f && Vector2.Distance(eventData.pressPosition, eventData.position) < 12f))
        {
            // PlayJumpAnim disables the drag until the 0.4 s jump ends, so repeated clicks during
            // the jump skip a new jump.
            if (m_drag && m_drag.enabled && enableClickAnim)
            {
                PlayJumpAnim();
            }
            if (clickToolSound)
            {
                AudioManager.Instance.PlayMusic(clickToolSound);
            }
            else if (!string.IsNullOrEmpty(clickToolSoundPath))
            {
                if (!clickSoundPlayed)
                {
                    clickSoundPlayed = !this.enabled;   // held only while the jump anim runs
                    AudioManager.Instance.PlayMusic(clickToolSoundPath);
                }
            }
            OnClickTool();
        }

        // Ends any page scroll the press started, so the page view is not left in a dragging
        // state.
        if (m_pageView)
        {
            m_pageView.OnEndDrag(eventData);
        }
    }

	public virtual void OnDrag( PointerEventData eventData )
    {
        if (!m_isDown)
        {
            return;
        }

        m_isDragTool = false;
        if (m_drag == null)
        {
            if (m_pageView)
            {
                m_pageView.OnDrag(eventData);
            }
            return;
        }
        
        // While the tool is being dragged out, page scrolling is held back. Otherwise the movement
        // scrolls the page.
        if (!m_drag.isDragging && m_pageView)
        {
            m_pageView.OnDrag(eventData);
        }
        m_isDragTool = m_drag.isDragging;
    }

    public virtual void OnBeginDrag( PointerEventData eventData )
    {
        // A second begin before the matching end is ignored, so the page view gets one begin per
        // gesture.
        if (m_isDown)
        {
            return;
        }
        m_isDown = true;

        if (m_pageView)
        {
            m_pageView.OnBeginDrag(eventData);
        }
     }

    public virtual void OnEndDrag( PointerEventData eventData )
    {
        if (m_pageView)
        {
            // If the tool was dragged, the page snaps back to its current page. Otherwise the page
            // view ends its own scroll.
            if (m_isDragTool)
            {
                m_pageView.GotoPage(m_pageView.currentPage, true);
            }
            else
            {
                m_pageView.OnEndDrag(eventData);
            }

        }
        m_isDown = false;
    }

    protected virtual void OnClickTool()
    {
        m_OnToolClick.Invoke();
    }

    public virtual void PlayJumpAnim()
    {
        // Disabling the drag and this component blocks new drags and pointer events until
        // OnComplete enables both again.
        if (m_drag)
        {
            m_drag.enabled = false;
        }
        this.enabled = false;
        Sequence seq = DOTween.Sequence();
        // Heights start from the cached rest Y. With jumpHeight 25 the image goes to y+25, y,
        // y+12.5 and y, 0.1 s per step.
        float height = m_cacheDefaultPos.y;
        seq.Append(tool_default_Image.rectTransform.DOAnchorPosY(height + jumpHeight, 0.1f));
        seq.Append(tool_default_Image.rectTransform.DOAnchorPosY(height, 0.1f));
        seq.Append(tool_default_Image.rectTransform.DOAnchorPosY(height + jumpHeight / 2, 0.1f));
        seq.Append(tool_default_Image.rectTransform.DOAnchorPosY(height, 0.1f));
        seq.OnComplete(() => { if (m_drag) { m_drag.enabled = true; } this.enabled = true; clickSoundPlayed = false; });
        seq.Play();

        if (tool_bottom_img)
        {
            // The bottom image blinks its alpha between 0.2 and 1 twice, in step with the jump.
            Sequence seqBottom = DOTween.Sequence();
            seqBottom.Append(tool_bottom_img.DOFade(0.2f, 0.1f));
            seqBottom.Append(tool_bottom_img.DOFade(1f, 0.1f));
            seqBottom.Append(tool_bottom_img.DOFade(0.2f, 0.1f));
            seqBottom.Append(tool_bottom_img.DOFade(1f, 0.1f));
            seqBottom.Play();
        }
    }

    public virtual void PlayRotateAnim()
    {
        // Kills earlier tweens first so they do not fight the new motion.
        tool_default_Image.rectTransform.DOKill();

        tool_default_Image.rectTransform.DOAnchorPosY(m_cacheDefaultPos.y + jumpHeight, 0.5f);
        // The image tilts to +rotateAngle, then swings to -rotateAngle and back forever, 0.5 s per
        // half. With 15 it sways between 15 and -15 until ResetAnim kills the tweens on this
        // rectTransform.
        tool_default_Image.rectTransform.DOLocalRotate(new Vector3(0, 0, rotateAngle), 0.25f)
            .OnComplete(()
            => { tool_default_Image.rectTransform.DOLocalRotate(new Vector3(0, 0, -rotateAngle), 0.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear); }
        );


        if (tool_bottom_img)
        {
            tool_bottom_img.DOKill();
            tool_bottom_img.DOFade(0f, 0.5f);
        }
    }

    /// <summary>
    /// Tweens the image back to the values cached in Start, after killing the jump or sway tweens.
    /// </summary>
    public virtual void ResetAnim()
    {
        if (tool_default_Image)
        {
            tool_default_Image.rectTransform.DOKill();
            tool_default_Image.rectTransform.DOAnchorPos(m_cacheDefaultPos, 0.5f);
            tool_default_Image.rectTransform.DOLocalRotate(m_cacheDefaultRotate, 0.25f);

            tool_default_Image.rectTransform.DOScale(m_cacheToolScale, 0.5f);
        }


        if (tool_bottom_img)
        {
            tool_bottom_img.DOKill();
            tool_bottom_img.DOFade(1f, 0.5f);
        }
    }

    public virtual void SetTouchEnable(bool value)
    {
        // Expects a Graphic on the same object. Turning off raycastTarget removes the tool from
        // pointer hits entirely.
        GetComponent<UnityEngine.UI.Graphic>().raycastTarget = value;
    }

    public bool GetTouchEnable()
    {
        return GetComponent<UnityEngine.UI.Graphic>().raycastTarget;
    }

    public virtual void SetDragEnable(bool value)
    {
        if (!value)
        {
            if (this.m_drag)
            {
                m_drag.canDrag = false;
            }
            // Clearing m_isDown makes OnDrag ignore the rest of the current gesture.
            m_isDown = false;
            return;
        }

        if (this.m_drag != null)
        {
            // Clears the dragged flag so the raycast filter accepts hits again.
            this.m_isDragTool = false;
            this.m_drag.canDrag = true;
            this.m_drag.GetComponent<UnityEngine.UI.Graphic>().raycastTarget = true;
        }

    }

    #region ICanvasRaycastFilter 实现
    // 当工具被拖出来,不接收点击消息,防止点击滑动背包的时候会检测到工具
    public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
    {
        if (m_isDragTool)
        {
            return false;
        }
        return true;
    }
    #endregion

    /// <summary>
    /// Expects a UGUIDrag on the tool. canDrag is left false afterward until SetDragEnable(true) is
    /// called.
    /// </summary>
    public void CancelDrag()
    {
        if ( m_drag.isDragging )
        {
            SetDragEnable(false);
            m_drag.BackPosition();
        }
    }

    /// <summary>
    /// Removes the same six handlers Start added.
    /// </summary>
    protected virtual void OnDestroy(){
        if (m_drag)
        {
            m_drag.DragValidCheckEvent -= this.DragValidCheck;
            m_drag.OnBeginDragAction -= this.OnDragToolBegin;
            m_drag.OnEndDragAction -= this.OnDragToolEnd;
            m_drag.OnDragAction -= this.OnDragTool;
            m_drag.OnTweenOverAction -= this.OnDragToolTweenOver;
            m_drag.OnTweenStartAction -= this.OnDragToolTweenStart;
        }
    }
}
