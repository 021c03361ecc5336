// Stands in for the helper library's RenderTexturePainter: painting into a render texture shown on a quad.
// The painting is done on the CPU pixels of renderTexture (nothing is drawn on screen):
// - Init builds the quad (MeshFilter + MeshRenderer, 100 canvas pixels per unit, centred on the object) and the canvas
//   (source-sized when useSourceTexSize, else canvasWidth x canvasHeight), transparent.
// - Drawing(screenPos, cam) maps the screen point through the camera (null = Camera.main) onto the quad's plane and
//   mesh, then stamps the pen there: penTex scaled by brushScale (its size in canvas pixels), or a round brush of
//   32 x brushScale pixels without one. Points of one stroke are joined by stamps in between; EndDraw ends the stroke.
// - What a stamp lays, by paintType: Normal = pen colour x penColor; Scribble = the sourceTexture's pixels (revealed);
//   Draw/DrawSprite = sourceTexture x penColor; DrawLine = penColor inside maskTexture's alpha;
//   DrawColorfulLine = maskTexture's own colours. The pen's alpha blends it over the canvas; isErase clears instead.
// - ClickDraw stamps a whole texture once; ClearCanvas makes the canvas transparent again.
// Shaders and materials are kept for the callers (penMat, canvasMat properties); blending is the painter's own.
using UnityEngine;

public class RenderTexturePainter : MonoBehaviour
{
    public enum PaintType { Normal, Scribble, Draw, DrawSprite = Draw, DrawLine, DrawColorfulLine }

    public bool isAutoInit = true;
    public bool isAutoDestroy = true;
    public bool useSourceTexSize;
    public int canvasWidth = 512;
    public int canvasHeight = 512;
    public Shader paintShader;
    public Shader scribbleShader;
    public PaintType paintType = PaintType.Normal;
    public Texture sourceTexture;
    public Texture maskTexture;
    public Texture penTex;
    public Color penColor = Color.white;
    public float brushScale = 1f;
    public bool isErase;
    [SerializeField] Color m_CanvasColor = Color.white;
    [SerializeField] string m_SortingLayerName = "Default";
    [SerializeField] int m_SortingOrder;

    const float PixelsPerUnit = 100f;
    const float RoundBrushSize = 32f;
    Vector2? m_last;   // the stroke's last point, in canvas pixels; null between strokes

    public bool isInited { get; private set; }
    public Material penMat { get; private set; }
    public Material canvasMat { get; private set; }
    public RenderTexture renderTexture { get; private set; }

    /// <summary>Tint the canvas is shown with (the canvas material's colour).</summary>
    public Color canvasColor
    {
        get => m_CanvasColor;
        set { m_CanvasColor = value; if (canvasMat != null) canvasMat.color = value; }
    }
    public string sortingLayerName
    {
        get => m_SortingLayerName;
        set { m_SortingLayerName = value; var r = GetComponent<MeshRenderer>(); if (r != null) r.sortingLayerName = value; }
    }
    public int sortingOrder
    {
        get => m_SortingOrder;
        set { m_SortingOrder = value; var r = GetComponent<MeshRenderer>(); if (r != null) r.sortingOrder = value; }
    }

    void Start()
    {
        if (isAutoInit && !isInited) Init();
    }

    public void Init()
    {
        int w = canvasWidth, h = canvasHeight;
        if (useSourceTexSize && sourceTexture != null) { w = sourceTexture.width; h = sourceTexture.height; }
        renderTexture = new RenderTexture(w, h, 0) { name = name + " canvas" };

        float hw = w / PixelsPerUnit / 2, hh = h / PixelsPerUnit / 2;
        var mesh = new Mesh { name = name + " quad" };
        mesh.vertices = new[] { new Vector3(-hw, -hh, 0), new Vector3(hw, -hh, 0), new Vector3(-hw, hh, 0), new Vector3(hw, hh, 0) };
        mesh.uv = new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1) };
        mesh.triangles = new[] { 0, 2, 1, 2, 3, 1 };
        var mf = GetComponent<MeshFilter>();
        if (mf == null) mf = gameObject.AddComponent<MeshFilter>();
        mf.sharedMesh = mesh;

        penMat = new Material(paintShader) { name = name + " pen" };
        canvasMat = new Material(paintType == PaintType.Scribble && scribbleShader != null ? scribbleShader : paintShader) { name = name + " canvas" };
        canvasMat.mainTexture = renderTexture;
        canvasMat.color = m_CanvasColor;
        var mr = GetComponent<MeshRenderer>();
        if (mr == null) mr = gameObject.AddComponent<MeshRenderer>();
        mr.sharedMaterial = canvasMat;
        mr.sortingLayerName = m_SortingLayerName;
        mr.sortingOrder = m_SortingOrder;

        m_last = null;
        isInited = true;
    }

    public void Drawing(Vector3 screenPos, Camera cam = null)
    {
        if (!isInited || !ScreenToCanvas(screenPos, cam, out var p)) return;
        var size = PenSize(penTex, brushScale);
        StrokeTo(ref m_last, p, size, c => Stamp(c, penTex, size));
    }

    public void EndDraw() => m_last = null;

    public void ClearCanvas()
    {
        if (renderTexture != null) renderTexture.Fill(Color.clear);
        m_last = null;
    }

    /// <summary>Stamps pen once (penScale x its pixel size) centred at the screen point; mat's blend is not modelled.</summary>
    public void ClickDraw(Vector3 screenPos, Camera cam, Texture pen, float penScale, Material mat)
    {
        if (isInited && ScreenToCanvas(screenPos, cam, out var p)) Stamp(p, pen, PenSize(pen, penScale));
    }

    /// <summary>The canvas pixel (x right, y up, fractional) under a screen point; false when there is no camera.</summary>
    internal bool ScreenToCanvas(Vector3 screenPos, Camera cam, out Vector2 pixel)
    {
        pixel = default;
        if (cam == null) cam = Camera.main;
        var mf = GetComponent<MeshFilter>();
        if (cam == null || mf == null || mf.sharedMesh == null || mf.sharedMesh.vertices.Length == 0) return false;
        var world = cam.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, transform.position.z - cam.transform.position.z));
        var local = transform.InverseTransformPoint(world);
        var v = mf.sharedMesh.vertices;
        float minX = v[0].x, maxX = v[0].x, minY = v[0].y, maxY = v[0].y;
        foreach (var q in v) { minX = Mathf.Min(minX, q.x); maxX = Mathf.Max(maxX, q.x); minY = Mathf.Min(minY, q.y); maxY = Mathf.Max(maxY, q.y); }
        if (maxX <= minX || maxY <= minY) return false;
        pixel = new Vector2((local.x - minX) / (maxX - minX) * renderTexture.width, (local.y - minY) / (maxY - minY) * renderTexture.height);
        return true;
    }

    /// <summary>Calls stamp at p (canvas pixels) and, when the stroke has a last point, along the way from it, at
    /// most a quarter of the pen (at least a pixel) apart, so that a stroke leaves no gaps; p becomes the last point.</summary>
    internal static void StrokeTo(ref Vector2? last, Vector2 p, Vector2 penSize, System.Action<Vector2> stamp)
    {
        if (last is Vector2 from)
        {
            float step = Mathf.Max(1f, Mathf.Min(penSize.x, penSize.y) / 4f);
            int n = Mathf.Max(1, Mathf.CeilToInt((p - from).magnitude / step));
            for (int i = 1; i <= n; i++) stamp(Vector2.Lerp(from, p, (float)i / n));
        }
        else stamp(p);
        last = p;
    }

    /// <summary>Size in canvas pixels of a stamp of pen at scale (a round brush without a pen).</summary>
    internal static Vector2 PenSize(Texture pen, float scale) =>
        pen != null ? new Vector2(pen.width * scale, pen.height * scale) : new Vector2(RoundBrushSize * scale, RoundBrushSize * scale);

    void Stamp(Vector2 center, Texture pen, Vector2 size)
    {
        var rt = renderTexture;
        if (size.x <= 0 || size.y <= 0) return;
        float x0 = center.x - size.x / 2, y0 = center.y - size.y / 2;
        int xa = Mathf.Max(0, Mathf.FloorToInt(x0)), xb = Mathf.Min(rt.width - 1, Mathf.CeilToInt(x0 + size.x));
        int ya = Mathf.Max(0, Mathf.FloorToInt(y0)), yb = Mathf.Min(rt.height - 1, Mathf.CeilToInt(y0 + size.y));
        for (int y = ya; y <= yb; y++)
            for (int x = xa; x <= xb; x++)
            {
                float fu = (x + 0.5f - x0) / size.x, fv = (y + 0.5f - y0) / size.y;
                if (fu < 0 || fu >= 1 || fv < 0 || fv >= 1) continue;
                Color s;
                if (pen != null) s = pen.Read(Mathf.FloorToInt(fu * pen.width), Mathf.FloorToInt(fv * pen.height));
                else s = (new Vector2(fu - 0.5f, fv - 0.5f)).magnitude <= 0.5f ? Color.white : Color.clear;
                Blend(x, y, s);
            }
    }

    // Lays one pen sample s on canvas pixel (x, y) as paintType and isErase say.
    void Blend(int x, int y, Color s)
    {
        var rt = renderTexture;
        int i = y * rt.width + x;
        Color d = rt.m_Pixels[i];
        float a = s.a;
        if (isErase) { rt.m_Pixels[i] = Color.Lerp(d, Color.clear, a); return; }
        float u = (x + 0.5f) / rt.width, v = (y + 0.5f) / rt.height;
        Color c;
        switch (paintType)
        {
            case PaintType.Scribble:
                c = sourceTexture != null ? sourceTexture.Sample(u, v) : penColor;
                break;
            case PaintType.Draw:
                c = sourceTexture != null ? sourceTexture.Sample(u, v) * penColor : penColor;
                break;
            case PaintType.DrawLine:
                c = penColor;
                if (maskTexture != null) c.a *= maskTexture.Sample(u, v).a;
                break;
            case PaintType.DrawColorfulLine:
                c = maskTexture != null ? maskTexture.Sample(u, v) : penColor;
                break;
            default:
                c = s * penColor;
                c.a = penColor.a;
                break;
        }
        a *= c.a;
        if (a <= 0) return;
        float oa = a + d.a * (1 - a);
        rt.m_Pixels[i] = new Color((c.r * a + d.r * d.a * (1 - a)) / oa, (c.g * a + d.g * d.a * (1 - a)) / oa, (c.b * a + d.b * d.a * (1 - a)) / oa, oa);
    }

    void OnDestroy()
    {
        if (!isAutoDestroy) return;
        if (renderTexture != null) Destroy(renderTexture);
        if (penMat != null) Destroy(penMat);
        if (canvasMat != null) Destroy(canvasMat);
    }
}
