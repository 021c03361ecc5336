/*
 * Tints the RawImage or Image on this object mid-gray when it wakes. It is half transparent when
 * GameKit.isEdior or GameKit.DEBUG.BUILD_RAW_APK is set and fully transparent otherwise, so the
 * button keeps its place and still responds while being hidden by default.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GalneTor
{
    /// <summary>
    /// [方案三:安卓更多游戏] 安卓更多游戏功能按钮 (通过透明度隐藏)
    /// </summary>
    [ExecuteInEditMode]
    public class MoreGameKit : MonoBehaviour
    {
        void Awake()
        {
            if (GameKit.isEdior || GameKit.DEBUG.BUILD_RAW_APK)
            {
                UpdateTransparent(0.5f);
            }
            else
            {//默认隐藏
                UpdateTransparent(0f);
            }
        }

        void UpdateTransparent(float transparent)
        {
            // 128/255 is about 0.502 on each color channel, so only the alpha differs between the
            // two cases.
            float grayScale = 128f / 255f;
            // Texture
            if (null != GetComponent<RawImage>())
            {
                // RawImage is checked before Image. With neither component present the method
                // changes nothing.
                RawImage img = GetComponent<RawImage>();
                img.color = new Color(grayScale, grayScale, grayScale, transparent);

            }
            // Image
            else if (null != GetComponent<Image>())
            {
                Image img = GetComponent<Image>();
                img.color = new Color(grayScale, grayScale, grayScale, transparent);
            }
        }
    }
}
