/*
 * Drives one or two RenderTexturePainter canvases while a drag tool moves over them. On drag begin
 * each canvas is initialized or given its source texture, switched to erase with the pen texture,
 * and a temporary Scribble-type painter is created on top of it. Every drag frame draws the
 * trigger's screen position into both the real canvas and its temporary one. On drag end the
 * temporary canvas's render texture is stamped onto the real canvas with its blend values set to 1
 * and 0; then both end drawing and the temporary object is destroyed. The second canvas pair is
 * handled only when painterCanvas2 is assigned.
 */
using UnityEngine;

public class MakeupTool : ScribbleTool
{
    [Space]
    [Header("Makeup Tool")]
    public RenderTexturePainter painterCanvas;
    public Texture2D penTex;
    public Texture2D sourceTex;
    public string sourceTexPath;
    [Header("第二个")]
    public RenderTexturePainter painterCanvas2;
    public Texture2D sourceTex2;
    public string sourceTexPath2;

    /// <summary>
    /// These exist only between drag begin and drag end; OnDragToolEnd destroys them and sets the
    /// fields back to null.
    /// </summary>
    protected RenderTexturePainter m_tempPainterCanvas;
    protected RenderTexturePainter m_tempPainterCanvas2;

    /// <summary>
    /// The real canvases get 0.9 times this value while the temporary ones get it unscaled, e.g.
    /// 1.0 gives brush scales of 0.9 and 1.0.
    /// </summary>
    public float penScale = 1f;
   
    protected override void OnDragToolBegin(UGUIDrag drag, UnityEngine.EventSystems.PointerEventData eventData)
    {
        base.OnDragToolBegin(drag, eventData);
        currentTool = this;

        // On first use the source comes from sourceTex, or else from the loaded-texture table by
        // path without any empty-path check. For the Normal paint type it is then replaced by a
        // new ARGB32 texture of the same size with clamp wrapping, so only the source's dimensions
        // carry over.
        if(!painterCanvas.isInited)
        {
            if (sourceTex)
            {
                painterCanvas.sourceTexture = sourceTex;
            }
            else
            {
                painterCanvas.sourceTexture = BasePageManager.loadedTexture2D[sourceTexPath];
            }
            if (painterCanvas.paintType == RenderTexturePainter.PaintType.Normal)
            {
                Texture2D sourceTextureTemp = new Texture2D(painterCanvas.sourceTexture.width, painterCanvas.sourceTexture.height,TextureFormat.ARGB32, false);
                sourceTextureTemp.wrapMode = TextureWrapMode.Clamp;
                painterCanvas.sourceTexture = sourceTextureTemp;
            }
            painterCanvas.Init();
        }else
        {
            // Once initialized, the source is reassigned on each drag, and the path is looked up
            // only when it is not empty.
            if (sourceTex)
            {
                painterCanvas.sourceTexture = sourceTex;
            }
            else if (!string.IsNullOrEmpty(sourceTexPath))
            {
                painterCanvas.sourceTexture = BasePageManager.loadedTexture2D[sourceTexPath];
            }
        }

        // White pen and canvas with erase on. A _Cutoff of 0.99 is also set on the pen material.
        painterCanvas.penColor = Color.white;
        painterCanvas.canvasColor = Color.white;
        painterCanvas.isErase = true;
        painterCanvas.penTex = penTex;
        painterCanvas.brushScale = penScale*0.9F;
        painterCanvas.penMat.SetFloat("_Cutoff", 0.99f);

        // The second canvas is optional and is configured exactly like the first.
        if (painterCanvas2)
        {
            if (!painterCanvas2.isInited)
            {
                if (sourceTex2)
                {
                    painterCanvas2.sourceTexture = sourceTex2;
                }
                else
                {
                    painterCanvas2.sourceTexture = BasePageManager.loadedTexture2D[sourceTexPath2];
                }
                if (painterCanvas2.paintType == RenderTexturePainter.PaintType.Normal)
                {
                    Texture2D sourceTextureTemp = new Texture2D(painterCanvas2.sourceTexture.width, painterCanvas2.sourceTexture.height, TextureFormat.ARGB32, false);
                    sourceTextureTemp.wrapMode = TextureWrapMode.Clamp;
                    painterCanvas2.sourceTexture = sourceTextureTemp;
                }
                painterCanvas2.Init();
            }
            else
            {
                if (sourceTex2)
                {
                    painterCanvas2.sourceTexture = sourceTex2;
                }
                else if (!string.IsNullOrEmpty(sourceTexPath2))
                {
                    painterCanvas2.sourceTexture = BasePageManager.loadedTexture2D[sourceTexPath2];
                }
            }

            painterCanvas2.penColor = Color.white;
            painterCanvas2.canvasColor = Color.white;
            painterCanvas2.isErase = true;
            painterCanvas2.penTex = penTex;
            painterCanvas2.brushScale = penScale*0.9F;
            painterCanvas2.penMat.SetFloat("_Cutoff", 0.99f);
        }
        // Runs on every drag begin, so each stroke gets freshly created temporary canvases.
        CreateTempPainter();
    }

    /// <summary>
    /// Virtual, so a subclass can build the temporary painters differently. It copies sorting,
    /// size, shaders, mask and transform from the matching real canvas.
    /// </summary>
    protected virtual void CreateTempPainter()
    {
        GameObject newTempPainter = new GameObject("temp paint canvas");
        m_tempPainterCanvas = newTempPainter.AddComponent<RenderTexturePainter>();
        m_tempPainterCanvas.sortingLayerName = painterCanvas.sortingLayerName;
        m_tempPainterCanvas.sortingOrder = painterCanvas.sortingOrder;
        // Width and height come from the real canvas rather than from the source texture.
        m_tempPainterCanvas.useSourceTexSize = false;
        m_tempPainterCanvas.canvasWidth = painterCanvas.canvasWidth;
        m_tempPainterCanvas.canvasHeight = painterCanvas.canvasHeight;
        m_tempPainterCanvas.paintShader = painterCanvas.paintShader;
        m_tempPainterCanvas.scribbleShader = painterCanvas.scribbleShader;
        m_tempPainterCanvas.paintType = RenderTexturePainter.PaintType.Scribble;
        if (sourceTex)
        {
            m_tempPainterCanvas.sourceTexture = sourceTex;
        }
        else
        {
            m_tempPainterCanvas.sourceTexture = BasePageManager.loadedTexture2D[sourceTexPath];
        }
        m_tempPainterCanvas.penTex = penTex != null ? penTex : painterCanvas.penTex;
        m_tempPainterCanvas.maskTexture = painterCanvas.maskTexture;
        m_tempPainterCanvas.brushScale = penScale;
        // Auto-init is off because Init is called explicitly below, after every property has been
        // set.
        m_tempPainterCanvas.isAutoInit = false;
        m_tempPainterCanvas.isAutoDestroy = true;
        m_tempPainterCanvas.transform.parent = painterCanvas.transform.parent;
        // A tiny negative local z offset places it just in front of the real canvas along z under
        // the same parent.
        m_tempPainterCanvas.transform.localPosition = painterCanvas.transform.localPosition + new Vector3(0, 0, -0.0001f);
        m_tempPainterCanvas.transform.localScale = painterCanvas.transform.localScale;
        m_tempPainterCanvas.transform.localRotation = painterCanvas.transform.localRotation;
        m_tempPainterCanvas.Init();
        // The pen material is set after Init, matching the cutoff used on the real canvases.
        m_tempPainterCanvas.penMat.SetFloat("_Cutoff", 0.99f);
        // Shares the real canvas's mesh, so both cover the same shape.
        m_tempPainterCanvas.GetComponent<MeshFilter>().sharedMesh = painterCanvas.GetComponent<MeshFilter>().sharedMesh;

        if (painterCanvas2)
        {
            GameObject newTempPainter2 = new GameObject("temp paint canvas");
            m_tempPainterCanvas2 = newTempPainter2.AddComponent<RenderTexturePainter>();
            m_tempPainterCanvas2.sortingLayerName = painterCanvas2.sortingLayerName;
            m_tempPainterCanvas2.sortingOrder = painterCanvas2.sortingOrder;
            m_tempPainterCanvas2.useSourceTexSize = false;
            m_tempPainterCanvas2.canvasWidth = painterCanvas2.canvasWidth;
            m_tempPainterCanvas2.canvasHeight = painterCanvas2.canvasHeight;
            m_tempPainterCanvas2.paintShader = painterCanvas2.paintShader;
            m_tempPainterCanvas2.scribbleShader = painterCanvas2.scribbleShader;
            m_tempPainterCanvas2.paintType = RenderTexturePainter.PaintType.Scribble;
            if (sourceTex2)
            {
                m_tempPainterCanvas2.sourceTexture = sourceTex2;
            }
            else
            {
                m_tempPainterCanvas2.sourceTexture = BasePageManager.loadedTexture2D[sourceTexPath2];
            }
            m_tempPainterCanvas2.penTex = penTex != null ? penTex : painterCanvas2.penTex;
            m_tempPainterCanvas2.maskTexture = painterCanvas2.maskTexture;
            m_tempPainterCanvas2.brushScale = penScale;
            m_tempPainterCanvas2.isAutoInit = false;
            m_tempPainterCanvas2.isAutoDestroy = true;
            m_tempPainterCanvas2.transform.parent = painterCanvas2.transform.parent;
            m_tempPainterCanvas2.transform.localPosition = painterCanvas2.transform.localPosition + new Vector3(0, 0, -0.0001f);
            m_tempPainterCanvas2.transform.localScale = painterCanvas2.transform.localScale;
            m_tempPainterCanvas2.transform.localRotation = painterCanvas2.transform.localRotation;
            m_tempPainterCanvas2.Init();
            m_tempPainterCanvas2.penMat.SetFloat("_Cutoff", 0.99f);
            m_tempPainterCanvas2.GetComponent<MeshFilter>().sharedMesh = painterCanvas2.GetComponent<MeshFilter>().sharedMesh;
        }

    }

    protected override void OnDragTool(UGUIDrag drag, UnityEngine.EventSystems.PointerEventData eventData)
    {
        base.OnDragTool(drag, eventData);
        
        // Reads the stored m_drag rather than the parameter, preferring triggerPos and falling
        // back to dragTarget.
        Transform target = m_drag.triggerPos != null ? m_drag.triggerPos : m_drag.dragTarget;
        Vector3 pos = Camera.main.WorldToScreenPoint(target.position);
        painterCanvas.Drawing(pos, null);
        m_tempPainterCanvas.Drawing(pos, null);
        // Checks the temporary second painter, which exists only when painterCanvas2 is assigned.
        if (m_tempPainterCanvas2)
        {
            painterCanvas2.Drawing(pos, null);
            m_tempPainterCanvas2.Drawing(pos, null);
        }
    }

    protected override void OnDragToolEnd(UGUIDrag drag, UnityEngine.EventSystems.PointerEventData eventData)
    {
        // Without a matching begin, no temporary canvas exists, so nothing is stamped or
        // destroyed.
        if (!hasBegan)
        {
            return;
        }
        base.OnDragToolEnd(drag, eventData);
        painterCanvas.isErase = false;
        // The temporary material's blend values are set to 1 and 0 before it is used to stamp its
        // render texture.
        m_tempPainterCanvas.canvasMat.SetFloat("_BlendSrc", 1);
        m_tempPainterCanvas.canvasMat.SetFloat("_BlendDst", 0);
        // Stamps at the temporary canvas's screen position, passing the main camera for the
        // coordinate conversion, the temporary render texture, a scale of 1 and the temporary
        // material.
        painterCanvas.ClickDraw(Camera.main.WorldToScreenPoint(m_tempPainterCanvas.transform.position),
            Camera.main, //坐标转换需要的摄像机
            m_tempPainterCanvas.renderTexture,
            1, m_tempPainterCanvas.canvasMat);
        painterCanvas.EndDraw();
        m_tempPainterCanvas.EndDraw();
        // The object is destroyed immediately and the field is nulled, so the next drag begin
        // creates a new one.
        DestroyImmediate(m_tempPainterCanvas.gameObject);
        m_tempPainterCanvas = null;

        if (m_tempPainterCanvas2)
        {
            painterCanvas2.isErase = false;
            m_tempPainterCanvas2.canvasMat.SetFloat("_BlendSrc", 1);
            m_tempPainterCanvas2.canvasMat.SetFloat("_BlendDst", 0);
            painterCanvas2.ClickDraw(Camera.main.WorldToScreenPoint(m_tempPainterCanvas2.transform.position),
                Camera.main, //坐标转换需要的摄像机
                m_tempPainterCanvas2.renderTexture,
                1, m_tempPainterCanvas2.canvasMat);
            painterCanvas2.EndDraw();
            m_tempPainterCanvas2.EndDraw();
            DestroyImmediate(m_tempPainterCanvas2.gameObject);
            m_tempPainterCanvas2 = null;
        }
    }

}
