/*
 * Lets a dragged tool cover a fixed set of grid points with foam sprites and reports how close the
 * area is to being covered. Start takes the point list from checkData and creates the dictionary
 * that records which points already hold foam. Each drag frame passes the trigger's world position
 * to AddFoam, which spawns at most one foam per point; RemoveFoam clears points inside a radius so
 * they can be refilled. ResetStatus, unless keepStatus is set, animates every child of the
 * container away and clears both the dictionary and the completion flag. Start must run before
 * AddFoam, RemoveFoam or foamCount, because the dictionary is created there.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;

public class FoamTool : BaseTool
{
    [Space]
    [Header("Foam Tool Setting")]
    public ScribbleCheckData checkData;

    public Transform foamPrefab;
    public Transform foamAddContainer;

    private List<Vector2> foamZonePoints;
    /// <summary>
    /// Maps a point's "x-y" key to the foam spawned on it, so its count is the number of covered
    /// points.
    /// </summary>
    private Dictionary<string, Transform> foamsDictionary;

    /// <summary>
    /// Set once coverage reaches addFoamCompleteRate; it stops further progress reports and keeps
    /// onAddComplete from firing again until ResetStatus clears it.
    /// </summary>
    private bool m_isComplete;
    /// <summary>
    /// Coverage fraction that counts as done; progress below it is reported scaled by it, e.g. 10
    /// of 20 points gives 0.5 / 0.95 ≈ 0.53.
    /// </summary>
    public float addFoamCompleteRate = 0.95F;
    [Header("Random Offset/Scale")]
    public float randomOffset = 0.25f;
    public float randomScale = 0.5f;

    [Header("Sound Effect")]
    public AudioClip addFoamSound;
    public AudioClip removeFoamSound;
    public string addFoamSoundPath;
    public string removeFoamSoundPath;
    public UnityEvent onAddComplete;


    public int foamCount
    {
        get
        {
            return foamsDictionary.Count;
        }
    }

    /// <summary>
    /// Acts only when the static current tool is a FoamTool, and sets it back to null.
    /// </summary>
    public static void DisableCurrentFoamTool()
    {
        if (currentTool != null && currentTool is FoamTool)
        {
            currentTool.ResetAnim();
            FoamTool lastFoamtool = currentTool as FoamTool;
            currentTool = null;
            if (lastFoamtool.tool_used_sprite != null)
            {
                lastFoamtool.tool_default_Image.sprite = lastFoamtool.m_tool_default_sprite;
            }

        }
    }

    /// <summary>
    /// Receives normalized progress, where 1.0 means complete.
    /// </summary>
    public event Action<float> onAddingFoam;
    protected override void Start()
    {
        base.Start();

        // Assigns the same List instance, so foamZonePoints and checkData.checkPoints always hold
        // the same points.
        foamZonePoints = checkData.checkPoints;
        foamsDictionary = new Dictionary<string, Transform>();
    }

 

    protected override void OnDragTool(UGUIDrag drag, UnityEngine.EventSystems.PointerEventData eventData)
    {
        base.OnDragTool(drag, eventData);
        // Registers this tool as current, so DisableCurrentFoamTool and ResetStatus can find it.
        currentTool = this;
        AddFoam(drag.triggerPos.position);
    }
    public override void ResetStatus()
    {
        ResetAnim();
        if(!string.IsNullOrEmpty(dragingToolSoundPath))
        {
            AudioManager.Instance.StopMusicByPath(dragingToolSoundPath);
        }
        if(dragingToolSound!=null&&!string.IsNullOrEmpty(m_dragingToolSoundId))
        {
            AudioManager.Instance.StopMusicByPath(m_dragingToolSoundId);
        }
        #region 恢复工具的初始图片
        if (tool_default_Image)
        {
            tool_default_Image.sprite = m_tool_default_sprite;
        }
        #endregion

        if (!keepStatus)
        {
            // Children are destroyed only when their shrink tween completes, so childCount stays
            // stable while this loop runs.
            for (int i = 0; i < foamAddContainer.childCount; i++)
            {
                RemoveFoarmAnim(foamAddContainer.GetChild(i));

            }
            //restore foamTool state
            if (currentTool != null && currentTool is FoamTool)
            {
                currentTool = null;
                
            }
            //clear data
            this.ClearFoamData();
            this.m_isComplete = false;
        }
    }

    public override void InitStatus()
    {

    }
    public void AddFoam(Vector3 worldPos)
    {
        // The local position is compared directly with the check points, so those points are taken
        // to be in container-local space.
        Vector2 localPos = foamAddContainer.InverseTransformPoint(worldPos);
        for (int i = 0; i < foamZonePoints.Count; i++)
        {
            Vector2 point = foamZonePoints[i];
            // A point at (1.5, -2) gives the key "1.5--2".
            string pointKey = "" + point.x + "-" + point.y;			//字典的主键为点的坐标
            // The spawn radius is gridSize.x * 0.01, e.g. 1 unit for a grid width of 100. Several
            // points inside that radius can all fill in one call.
            if (!foamsDictionary.ContainsKey(pointKey)
                &&Vector2.Distance(localPos,point)< (checkData.gridSize.x*0.01F))	//添加的时候半径宽一点
            {
                //在可生成的点上生成
                Transform foamInstance = Instantiate (foamPrefab);
				foamInstance.parent = foamAddContainer;
                foamInstance.localScale = Vector3.zero;
                // The z value is -childCount * 0.01 after parenting, so the first foam sits at
                // -0.01, the fifth at -0.05, and so on.
                foamInstance.localPosition = new Vector3(point.x + UnityEngine.Random.Range(-randomOffset, randomOffset),
                    point.y + UnityEngine.Random.Range(-randomOffset, randomOffset), -foamAddContainer.childCount * 0.01f);
                // Grows from zero to the prefab's x scale plus or minus randomScale, uniformly on
                // all axes, over 0.3 seconds.
                foamInstance.DOScale(foamPrefab.localScale.x + UnityEngine.Random.Range(-randomScale, randomScale), 0.3f);
                foamsDictionary[pointKey] = foamInstance;
                if (addFoamSound)
                {
                    AudioManager.Instance.PlaySoundEffect(addFoamSound, 1, 0);
                }
                else if (!string.IsNullOrEmpty(addFoamSoundPath))
                {
                    AudioManager.Instance.PlaySoundEffect(addFoamSoundPath, 1, 0);
                }
                float progress = (float)foamsDictionary.Count / (float)checkData.checkPoints.Count;
                if(!this.m_isComplete&&progress >= this.addFoamCompleteRate)
                {
                    if(this.onAddingFoam!=null)
                    {
                        this.onAddingFoam(1.0F);
                    }
                    this.m_isComplete = true;
                    this.onAddComplete.Invoke();
                    // Returning here stops any more points from being filled in this call once
                    // completion fires.
                    return;

                }else
                {
                    if (this.onAddingFoam != null&&!this.m_isComplete)
                    {
                        this.onAddingFoam(progress/ this.addFoamCompleteRate);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Tests each point's grid coordinate, not the jittered foam position. Removed points can be
    /// refilled, but m_isComplete stays set, so onAddComplete does not fire a second time.
    /// </summary>
    public void RemoveFoam(Vector3 worldPos,float radius)
    {
        Vector2 localPos = foamAddContainer.InverseTransformPoint(worldPos);
        for (int i = 0; i < foamZonePoints.Count; i++)
        {
            Vector2 point = foamZonePoints[i];
            string pointKey = "" + point.x + "-" + point.y;			//字典的主键为点的坐标
            if (foamsDictionary.ContainsKey(pointKey)&&Vector2.Distance(localPos,point)< radius)
            {
                RemoveFoarmAnim(foamsDictionary[pointKey]);
                foamsDictionary.Remove(pointKey);
               
            }
        }
    }
    private void RemoveFoarmAnim(Transform foam)
    {
        if (removeFoamSound)
        {
            AudioManager.Instance.PlaySoundEffect(removeFoamSound, 1, 0);
        }
        else if (!string.IsNullOrEmpty(removeFoamSoundPath))
        {
            AudioManager.Instance.PlaySoundEffect(removeFoamSoundPath, 1, 0);
        }
        // Shrinks the foam to zero over 0.25 seconds and destroys its GameObject only when that
        // tween completes.
        foam.DOScale(0, 0.25f).OnComplete(() => { Destroy(foam.gameObject); });
    }

    public void ClearFoamData()
    {
        this.foamsDictionary.Clear();
    }

    /// <summary>
    /// Ends any drag in progress, passing the stored drag and a null event.
    /// </summary>
    void OnDisable()
    {
        this.OnDragToolEnd(m_drag, null);
    }

}
