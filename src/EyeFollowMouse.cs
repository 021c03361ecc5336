/*
 * Moves this object within a rectangle around its starting local position. While the left mouse
 * button is held it eases toward the cursor, and on release it eases back to the start. Start must
 * run before Update, since it records the rest point and the bounds.
 */
using UnityEngine;

public class EyeFollowMouse : MonoBehaviour
{

    private Vector3 m_Pos;
    private float m_MinX;
    private float m_MinY;
    private float m_MaxX;
    private float m_MaxY;
    public float radiusX = 1;
    public float radiusY = 1;
    public float followDamp = 2f;
    public float backDamp = 10f;

    void Start()
    {
        m_Pos = transform.localPosition;
        m_MaxX = m_Pos.x + radiusX;
        m_MaxY = m_Pos.y + radiusY;
        m_MinX = m_Pos.x - radiusX;
        m_MinY = m_Pos.y - radiusY;
    }

    void Update()
    {
        if (Input.GetMouseButton(0))
        {
            Vector3 dir = Camera.main.ScreenToWorldPoint(Input.mousePosition) - transform.position;
            dir = dir.normalized;
            // Steps one unit toward the cursor and then clamps. For example, with a rest x of 0
            // and radiusX 1, x stays within [-1, 1].
            Vector3 pos = transform.localPosition + dir;
            pos.x = Mathf.Clamp(pos.x, m_MinX, m_MaxX);
            pos.y = Mathf.Clamp(pos.y, m_MinY, m_MaxY);
            pos.z = transform.localPosition.z;
            transform.localPosition = Vector3.Lerp(transform.localPosition, pos, followDamp * Time.deltaTime);
        }
        else
        {
            transform.localPosition = Vector3.Lerp(transform.localPosition, m_Pos, backDamp * Time.deltaTime);
        }

    }
}
