/*
 * Lets the player drag a tool to cover an area with foam, and later wipe the foam away. SpriteDrag
 * reports the drag events. On each drag frame the tool's trigger point is mapped into the
 * container's local space, and foam spawns at every nearby check point that has none yet;
 * foamsDictionary keys each foam by its point's coordinates. When enough points are covered,
 * dragging stops, the tool is sent back, and onComplete fires from the tween-back callback.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;
using System;

/// <summary>
/// 磨砂（ps. 拭去污垢一样画泡沫）
/// </summary>
public class SpriteFoamTool : MonoBehaviour
{
    public Sprite used;

    public Transform foamPrefab;
    public Transform foamAddContainer;

    /// <summary>
    /// Each foam lands within ±randomOffset of its check point on x and y, and tweens from zero to
    /// the prefab's x scale ±randomScale. With the defaults and a prefab scale of 1, the final
    /// scale falls between 0.5 and 1.5.
    /// </summary>
    public float randomOffset = 0.25f;
    public float randomScale = 0.5f;


    public ScribbleCheckData checkData;

    /// <summary>
    /// Share of check points that must hold foam to finish; at 0.9 with 100 points, the run
    /// finishes when the 90th foam is added.
    /// </summary>
    [Range(0, 1)] public float addFoamCompleteRate = 0.9f;

    /// <summary>
    /// 足够脏时,运行回调
    /// </summary>
    public Action onComplete;
    public Action<float> onProgress;

    public GameObject tip;
    public GameObject draggingTip;

    [Header("Sound Effect")] public string addFoamSoundPath;
    public string removeFoamSoundPath;
    public string startDragSoundPath;
    public string dragingToolSoundPath;
    public string startDragSoundTipPath;

    /// <summary>
    /// Keys are "x-y" strings built from a check point's coordinates, so there is at most one foam
    /// per distinct point; each Init rebuilds this empty.
    /// </summary>
    List<Vector2> foamZonePoints;
    Dictionary<string, Transform> foamsDictionary;
    bool m_isOver = false;
    ScribbleCheckData m_checkData;
    SpriteDrag m_Drager;
    private Sprite m_default;
    private SpriteRenderer m_render;

    void Start()
    {
        m_Drager = GetComponent<SpriteDrag>();
        m_Drager.OnBeginDragAction += OnBeginDragAction;
        m_Drager.OnDragAction += OnDragAction;
        m_Drager.OnEndDragAction += OnEndDragAction;
        m_Drager.OnTweenBackAction += OnTweenBackAction;

        if (m_Drager.dragTarget)
        {
            m_render = m_Drager.dragTarget.GetComponent<SpriteRenderer>();
        }
        else
        {
            m_render = transform.GetComponent<SpriteRenderer>();

        }

        m_default = m_render.sprite;

        // Without checkData, Init must run before the first drag reaches AddFoam, because it sets
        // the point list and the dictionary.
        if (checkData)
        {
            Init(checkData);
        }
    }

    private void OnTweenBackAction(SpriteDrag obj)
    {
        // Completion is reported here, once the tool has tweened back after the finishing drag,
        // not at the moment the threshold is crossed.
        if (m_isOver && onComplete != null)
        {
            onComplete();
        }

        m_render.sprite = m_default;
    }

    public void Init(ScribbleCheckData data)
    {
        m_checkData = data;
        foamZonePoints = m_checkData.checkPoints;

        foamsDictionary = new Dictionary<string, Transform>();

        m_isOver = false;
        m_Drager.canDrag = true;
    }

    private void OnBeginDragAction(SpriteDrag obj)
    {
        if (!string.IsNullOrEmpty(startDragSoundPath))
        {
            AudioManager.Instance.PlaySoundEffect(startDragSoundPath);
        }

        if (!string.IsNullOrEmpty(dragingToolSoundPath))
        {
            AudioManager.Instance.PlayMusic(dragingToolSoundPath, 1, true, true);
        }

        if (!string.IsNullOrEmpty(startDragSoundTipPath))
        {
            AudioManager.Instance.PlayMusic(startDragSoundTipPath, 1, false, false);
        }

        if (used)
        {
            m_render.sprite = used;
        }

        if (tip)
        {
            tip.SetActive(false);
        }

        if (draggingTip)
        {
            draggingTip.SetActive(true);
        }
    }

    private void OnDragAction(SpriteDrag obj)
    {
        if (m_isOver) return;

        Transform triggerPos = obj.triggerPos ? obj.triggerPos : obj.dragTarget;
        AddFoam(triggerPos.position);
    }

    private void OnEndDragAction(SpriteDrag obj)
    {
        if (!string.IsNullOrEmpty(dragingToolSoundPath))
        {
            AudioManager.Instance.StopMusicByPath(dragingToolSoundPath);
        }

        m_render.sprite = m_default;

        if (draggingTip)
        {
            draggingTip.SetActive(false);
        }
    }

    /// <summary>
    /// 添加泡沫
    /// </summary>
    /// <param name="worldPos"></param>
    private void AddFoam(Vector3 worldPos)
    {
        if (foamAddContainer == null)
        {
            return;
        }

        Vector2 localPos = foamAddContainer.InverseTransformPoint(worldPos);

        if (! m_isOver)
        {
            for (int i = 0; i < foamZonePoints.Count; i++)
            {
                Vector2 item = foamZonePoints[i];
                string key = item.x + "-" + item.y;

                // A point takes foam once, when the tool comes within gridSize.x * 0.01 local
                // units; with gridSize.x 50 that is 0.5. One drag frame can fill several points.
                if (!foamsDictionary.ContainsKey(key) && Vector2.Distance(localPos, item) < m_checkData.gridSize.x * 0.01f)
                {
                    Transform newFoarm = Instantiate(foamPrefab);
                    newFoarm.parent = foamAddContainer;
                    newFoarm.localScale = Vector3.zero;
                    // The parent is set before this line, so childCount already counts the new
                    // foam and z grows more negative with each one; the fifth child gets -0.05.
                    newFoarm.localPosition = new Vector3(item.x + UnityEngine.Random.Range(-randomOffset, randomOffset), item.y + UnityEngine.Random.Range(-randomOffset, randomOffset), -foamAddContainer.childCount * 0.01f);
                    newFoarm.DOScale(foamPrefab.localScale.x + UnityEngine.Random.Range(-randomScale, randomScale), 0.3f);
                    foamsDictionary[key] = newFoarm;

                    //播添加泡沫音效
                    if (!string.IsNullOrEmpty(addFoamSoundPath))
                    {
                        AudioManager.Instance.PlaySoundEffect(addFoamSoundPath);
                    }

                    float progress = (float)foamsDictionary.Count / (float)m_checkData.checkPoints.Count;

                    if (progress >= addFoamCompleteRate)
                    {
                        if (!string.IsNullOrEmpty(dragingToolSoundPath))
                        {
                            AudioManager.Instance.StopMusicByPath(dragingToolSoundPath);
                        }

                        // Finishing disables dragging, restores scale, sprite and tip, and sends
                        // the tool back; setting m_isOver first lets OnTweenBackAction raise
                        // onComplete.
                        m_Drager.canDrag = false;

                        m_Drager.transform.localScale = Vector3.one;



                        m_isOver = true;



                        m_render.sprite = m_default;

                        if (draggingTip)
                        {
                            draggingTip.SetActive(false);
                        }


                      

                        m_Drager.BackPosition();
                        

                        // Returning here skips the onProgress call below for the finishing frame.
                        return;
                    }
                }
            }
        }

        if (onProgress != null)
        {
            // The (1 - addFoamCompleteRate) offset lets reported progress reach 1 at the
            // threshold: at 0.9, 45 of 100 points reports 0.45 + 0.1 = 0.55, and 89 reports 0.99.
            onProgress((float) foamsDictionary.Count / (float) m_checkData.checkPoints.Count +
                       (1 - addFoamCompleteRate));
        }
    }

    /// <summary>
    /// 去除泡沫
    /// </summary>
    /// <param name="worldPos"></param>
    /// <param name="radius"></param>
    public void RemoveFoam(Vector3 worldPos, float radius)
    {
        Vector2 localPos = foamAddContainer.InverseTransformPoint(worldPos);

        for (int i = 0; i < foamZonePoints.Count; i++)
        {
            Vector2 item = foamZonePoints[i];
            string key = item.x + "-" + item.y;

            // Only points holding foam and strictly within radius are cleared. The entry is
            // removed at once, while the shrink tween destroys the object 0.25s later.
            if (foamsDictionary.ContainsKey(key) && Vector2.Distance(localPos, item) < radius)
            {
                RemoveFoarmAnim(foamsDictionary[key]);


                foamsDictionary.Remove(key);
            }
        }


        if (null != onProgress)
        {
            // Removal progress is the cleared share; 30 of 100 foams left reports 0.7.
            onProgress(1 - (float) foamsDictionary.Count / (float) foamZonePoints.Count);
        }
    }

    private void RemoveFoarmAnim(Transform foam)
    {
        //播去除泡沫音效
        if (!string.IsNullOrEmpty(removeFoamSoundPath))
        {
            AudioManager.Instance.PlaySoundEffect(removeFoamSoundPath);
        }

        foam.DOScale(0, 0.25f).OnComplete(() => { Destroy(foam.gameObject); });
    }

    /// <summary>
    /// 是否清理完成
    /// </summary>
    /// <returns></returns>
    public bool IsCleanOver()
    {
        return foamsDictionary.Count == 0;
    }
}
