// Stands in for the helper library's PaintCompleteChecker: how much of a painter's surface strokes have covered.
// It sits on the RenderTexturePainter's object (else above it) and follows the same strokes: check points are a 20 x 20 grid over
// the painter's canvas (cell centres); a point is covered once a stamp of the painter's pen (penTex x brushScale, or
// its round brush) has lain over it, stamps between the points of one stroke included. Progress = covered / all, 0..1.
using UnityEngine;

public class PaintCompleteChecker : MonoBehaviour
{
    const int Grid = 20;
    readonly bool[] m_covered = new bool[Grid * Grid];
    int m_count;
    Vector2? m_last;   // the stroke's last point, in canvas pixels; null between strokes

    public float Progress => (float)m_count / m_covered.Length;

    /// <summary>Follows a stroke point; flag is passed false by every caller and changes nothing here.</summary>
    public void Drawing(Vector3 screenPos, Camera cam, bool flag)
    {
        var painter = GetComponent<RenderTexturePainter>();
        if (painter == null) painter = GetComponentInChildren<RenderTexturePainter>();
        if (painter == null || !painter.isInited || !painter.ScreenToCanvas(screenPos, cam, out var px)) return;
        var rt = painter.renderTexture;
        var size = RenderTexturePainter.PenSize(painter.penTex, painter.brushScale);
        var half = new Vector2(size.x / rt.width / 2, size.y / rt.height / 2);
        RenderTexturePainter.StrokeTo(ref m_last, px, size, c => Cover(new Vector2(c.x / rt.width, c.y / rt.height), half));
    }

    public void EndDraw() => m_last = null;

    void Cover(Vector2 c, Vector2 half)
    {
        for (int y = 0; y < Grid; y++)
            for (int x = 0; x < Grid; x++)
            {
                int i = y * Grid + x;
                if (m_covered[i]) continue;
                float u = (x + 0.5f) / Grid, v = (y + 0.5f) / Grid;
                if (Mathf.Abs(u - c.x) <= half.x && Mathf.Abs(v - c.y) <= half.y) { m_covered[i] = true; m_count++; }
            }
    }
}
