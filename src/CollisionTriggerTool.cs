/*
 * Lets a dragged tool react when it hovers over a chosen set of 2D colliders, which are disabled
 * until a drag begins, enabled while the drag lasts and disabled again when it ends. Each hover
 * callback checks whether any hovered collider belongs to the set. On a match it records the first
 * one, starts the hover particles and the hover sound, and raises the hover event. Hover-out, drag
 * begin and drag end all stop the sound through the shared playedHoverSound flag. m_sendCount
 * counts matching hovers since the last drag begin, and sendHoverEvtOnce uses it to allow only one
 * per drag.
 */
using UnityEngine;
using UnityEngine.UI;
public class CollisionTriggerTool:BaseTool
{

    [Header("Collision Trigger Tool")]
    public bool sendHoverEvtOnce = false;
    /// <summary>
    /// The colliders the tool can hover. If collidersContainer is set, Start replaces this array
    /// with that container's child colliders.
    /// </summary>
    public Collider2D[] colliders;
    public Transform collidersContainer;
    public ParticleSystem dragingParticle;
    public ParticleSystem hoverParticle;
    public Particle2DSystem dragingParticle2D;
    public Particle2DSystem hoverParticle2D;
    /// <summary>
    /// Records that the hover sound was started, so repeated hover calls do not start it again and
    /// only a started sound is stopped.
    /// </summary>
    private bool playedHoverSound = false;
    /// <summary>
    /// The first collider of the set found in the latest matching hover call. It keeps its value
    /// after hover-out.
    /// </summary>
    public Collider2D currentCollider
    {
        get
        {
            return m_currentCollider;
        }
    }
    public UnityEngine.Events.UnityEvent onHoverCollisionsEvt
    {
        get
        {
            return m_onHoverCollisions;
        }
    }

    /// <summary>
    /// Number of matching hover calls since the last drag begin or ResetStatus.
    /// </summary>
    protected int m_sendCount = 0;
    [SerializeField]
    protected UnityEngine.Events.UnityEvent m_onHoverCollisions = new UnityEngine.Events.UnityEvent();
    [SerializeField]
    protected UnityEngine.Events.UnityEvent m_onHoverOutCollisions = new UnityEngine.Events.UnityEvent();
    private Collider2D m_currentCollider;
    protected override void Start()
    {
        base.Start();
        // The method names given here are those of this class's two hover handlers below.
        if(m_drag)
        {
            m_drag.sendHoverEvent = true;
            m_drag.onHoverMethodName = "OnToolHover";
            m_drag.onHoverOutMethodName = "OnToolHoverOut";
        }
        if(collidersContainer!=null)
        {
            // GetComponentsInChildren also returns a Collider2D on the container itself and, by
            // default, skips inactive children.
            colliders = collidersContainer.GetComponentsInChildren<Collider2D>();

        }
        // Colliders start disabled so they take part only while the tool is being dragged.
        if(colliders!=null)
        {
            foreach(Collider2D collider in colliders)
            {
                if(collider)
                {
                    collider.enabled = false;
                }
            }
        }
    }
    /// <summary>
    /// Matching compares references. The outer loop follows the order of hoverObjs, so for hovered
    /// {A, B} with both in the set, A becomes m_currentCollider. An empty colliders array makes
    /// this do nothing.
    /// </summary>
    protected virtual void OnToolHover(Collider2D[] hoverObjs)
    {
        if(sendHoverEvtOnce&&m_sendCount>0)
        {
            return;
        }
        if(colliders!=null&&colliders.Length>0)
        {
            bool hoverRight = false;

            foreach(Collider2D hoverObj in hoverObjs)
            {
                foreach(Collider2D collider in colliders)
                {
                    if (hoverObj == collider)
                    {

                        if (!hoverRight)
                        {
                            //进入的第一个物体
                            m_currentCollider = hoverObj;
                        }
                        hoverRight = true;

                    }
                }
            }
            if (hoverRight)
            {
                if (hoverParticle && !hoverParticle.isPlaying)
                {
                    hoverParticle.Play();
                }
                if (hoverParticle2D && !hoverParticle2D.isPlaying)
                {
                    hoverParticle2D.Play();
                }
                // Needs a non-empty sound path and no sound already started, so continuous
                // hovering starts it only once.
                if (!string.IsNullOrEmpty(hoverToolSoundPath) && !playedHoverSound)
                {
                    playedHoverSound = true;
                    AudioManager.Instance.PlayMusic(hoverToolSoundPath, 1, true, false);
                }


                // Without sendHoverEvtOnce, every matching call raises the event again, not just
                // the first.
                m_sendCount++;
                m_onHoverCollisions.Invoke();
            }
        }
    }

    /// <summary>
    /// Runs its stops and raises the hover-out event on every call, even when no matching hover
    /// came before it.
    /// </summary>
    protected virtual void OnToolHoverOut()
    {
        if (hoverParticle)
        {
            hoverParticle.Stop();
        }
        if (hoverParticle2D)
        {
            hoverParticle2D.Stop(false);
        }
        if (m_onHoverOutCollisions != null)
        {
            m_onHoverOutCollisions.Invoke();
        }
        if (!string.IsNullOrEmpty(hoverToolSoundPath) && playedHoverSound)
        {
            playedHoverSound = false;
            AudioManager.Instance.StopMusicByPath(hoverToolSoundPath);
        }

    }

    /// <summary>
    /// Enables the colliders for the drag, stops a hover sound left over from before, and resets
    /// the count so sendHoverEvtOnce allows one event in this new drag.
    /// </summary>
    protected override void OnDragToolBegin(UGUIDrag drag, UnityEngine.EventSystems.PointerEventData eventData)
    {
        base.OnDragToolBegin(drag, eventData);

        if (colliders!=null&&colliders.Length>0)
        {
            if (colliders != null)
            {
                foreach (Collider2D collider in colliders)
                {
                    if (collider)
                    {
                        collider.enabled = true;
                    }
                }
            }
        }
        if (dragingParticle)
        {
            dragingParticle.Play();
        }
        if (dragingParticle2D)
        {
            dragingParticle2D.Play();
        }
        if (!string.IsNullOrEmpty(hoverToolSoundPath) && playedHoverSound)
        {
            playedHoverSound = false;
            AudioManager.Instance.StopMusicByPath(hoverToolSoundPath);
        }

        m_sendCount = 0;
    }

    protected override void OnDragToolEnd(UGUIDrag drag, UnityEngine.EventSystems.PointerEventData eventData)
    {
        // Ends that had no begin, such as the OnDisable call with null arguments, return here
        // without doing anything.
        if(!hasBegan)
        {
            return;
        }
        base.OnDragToolEnd(drag, eventData);

        if (colliders != null&&colliders.Length>0)
        {
            if (colliders != null)
            {
                foreach (Collider2D collider in colliders)
                {
                    if (collider)
                    {
                        collider.enabled = false;
                    }
                }
            }
        }
        if (dragingParticle)
        {
            dragingParticle.Stop();
        }
        if (dragingParticle2D)
        {
            dragingParticle2D.Stop(false);
        }
        // Hover effects are stopped here as well as in OnToolHoverOut, so they end with the drag
        // whether or not a hover-out arrives.
        if(hoverParticle && hoverParticle.isPlaying)
        {
            hoverParticle.Stop();
        }

        if (hoverParticle2D && hoverParticle2D.isPlaying)
        {
            hoverParticle2D.Stop(false);
        }
        if (!string.IsNullOrEmpty(hoverToolSoundPath) && playedHoverSound)
        {
            playedHoverSound = false;
            AudioManager.Instance.StopMusicByPath(hoverToolSoundPath);
        }
    }

    /// <summary>
    /// When keepStatus is false the colliders are disabled again. The send count is reset in either
    /// case.
    /// </summary>
    public override void ResetStatus()
    {
        if (!keepStatus)
        {
            foreach (Collider2D collider in colliders)
            {
                if (collider)
                {
                    collider.enabled = false;
                }
            }
        }
        m_sendCount = 0;
    }

    /// <summary>
    /// Ends any drag still in progress when the component is disabled, so colliders, particles and
    /// sound do not stay active.
    /// </summary>
    void OnDisable()
    {
        this.OnDragToolEnd(null, null);
    }

    public override void InitStatus()
    {
    }
}
