/*
 * Drives a drag-to-paint tool. Each drag frame paints through every RenderTexturePainter at the
 * tool's screen position and feeds the same point to the PaintCompleteChecker on that painter.
 * Once every checker reaches checkOverRate, the tool ends painting, stops its sound, is sent back
 * and raises onComplete; until then it reports progress. Releasing the drag ends painting and
 * restores the default sprite.
 */
using System;
using UnityEngine;

public class SpriteScribbleTool : MonoBehaviour
{
    public Action onComplete;
    public Action<float> onProgress;
    public Sprite usedSprite;

    public RenderTexturePainter[] painters;
    public GameObject tip;

    public GameObject draggingTip;

    [Header("Sound Effect")]
    public string startDragSoundPath;
    public string dragingToolSoundPath;


    public float checkOverRate = 0.9f;

    PaintCompleteChecker[] m_checkers;
    SpriteDrag m_drag;

    private Sprite m_default;
    private SpriteRenderer m_render;

    void Start()
    {
        // SpriteDrag and SpriteRenderer must sit on this object, and each painter must carry a
        // PaintCompleteChecker; m_checkers lines up index by index with painters.
        m_drag = GetComponent<SpriteDrag>();
        m_render = GetComponent<SpriteRenderer>();
        m_default = m_render.sprite;
        m_drag.OnDragAction += OnDragAction;
        m_drag.OnBeginDragAction += OnBeginDragAction;
        m_drag.OnEndDragAction += OnEndDragAction;
        m_checkers = new PaintCompleteChecker[painters.Length];
        for (int i = 0; i < painters.Length; i++)
        {
            m_checkers[i] = painters[i].GetComponent<PaintCompleteChecker>();
        }
    }

    private void OnBeginDragAction(SpriteDrag obj)
    {
        if (tip)
        {
            tip.SetActive(false);
        }

        if (draggingTip)
        {
            draggingTip.SetActive(true);
        }

        if (usedSprite)
        {
            m_render.sprite = usedSprite;
        }

        if (!string.IsNullOrEmpty(startDragSoundPath))
        {
            AudioManager.Instance.PlaySoundEffect(startDragSoundPath);
        }
        if (!string.IsNullOrEmpty(dragingToolSoundPath))
        {
            AudioManager.Instance.PlayMusic(dragingToolSoundPath, 1, true, true);
        }
    }

    void OnDragAction(SpriteDrag draggedObject)
    {
        Transform triggerPos = draggedObject.triggerPos ? draggedObject.triggerPos : draggedObject.dragTarget;
        // Painting works in screen coordinates taken from Camera.main, so a main-tagged camera
        // must exist.
        var point = Camera.main.WorldToScreenPoint(triggerPos.position);
        bool overed = true;
        float checkRate = 0;

        // Completion needs every checker at or above checkOverRate, not just the average; with an
        // empty painters array the loop is skipped, overed stays true, and the first drag frame
        // completes.
        for (int i = 0; i < painters.Length; i++)
        {
            painters[i].Drawing(point, null);
            m_checkers[i].Drawing(point, null, false);
            if (m_checkers[i].Progress < checkOverRate)
            {
                overed = false;
            }

            checkRate += m_checkers[i].Progress;
        }


        if (overed)
        {
            OnOver();
        }
        else
        {
            if (onProgress != null)
            {
                // The average is offset by (1 - checkOverRate) so it nears 1 at completion: two
                // painters at 0.6 and 0.8 with rate 0.9 report 0.7 + 0.1 = 0.8.
                onProgress(checkRate / painters.Length + (1 - checkOverRate));
            }
        }
    }

    private void OnOver()
    {
        for (int i = 0; i < painters.Length; i++)
        {
            painters[i].EndDraw();
            m_checkers[i].EndDraw();
        }

        if(!string.IsNullOrEmpty(dragingToolSoundPath))
        {
            AudioManager.Instance.StopMusicByPath(dragingToolSoundPath);
        }

        m_drag.canDrag = false;
        m_drag.BackPosition();
        m_drag.transform.localScale = Vector3.one;
        m_render.sprite = m_default;

        if (draggingTip)
        {
            draggingTip.SetActive(false);
        }

        // Unlike a plain drag release, completion also disables dragging and returns the tool
        // before onComplete is raised.
        if (onComplete != null)
        {
            onComplete();
        }
    }

    private void OnEndDragAction(SpriteDrag obj)
    {
        m_render.sprite = m_default;
        for (int i = 0; i < painters.Length; i++)
        {
            painters[i].EndDraw();
            m_checkers[i].EndDraw();
        }
        if(!string.IsNullOrEmpty(dragingToolSoundPath))
        {
            AudioManager.Instance.StopMusicByPath(dragingToolSoundPath);
        }
    }
}
