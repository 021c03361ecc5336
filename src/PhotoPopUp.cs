/*
 * Takes a screenshot when the popup starts, shows it inside the popup, and offers saving and
 * sharing. The Start coroutine hides the popup by scaling it to zero, pushes the main canvas back,
 * adds a logo for full-screen captures, waits two frame ends and reads the screen region. It then
 * restores the canvas, fades out a white overlay and shows the texture. The pixels are
 * JPEG-encoded into m_bytes and written to a file whose path the share handlers need, so they do
 * nothing until Start has finished. Native plugin callbacks are subscribed while enabled, on iOS
 * and Android only.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.Events;
using System.Collections.Generic;
using DG.Tweening;
using System.IO;

public class PhotoPopUp : MonoBehaviour {
    public Image mask;
    public Transform container;
    public RawImage pic;
    public RectTransform photoIn;

    public GameObject logoPrefab;
    /// <summary>
    /// JPEG bytes of the capture; null until late in Start, which makes OnClickDown return early.
    /// </summary>
    private byte[] m_bytes;
    /// <summary>
    /// Path of the written file; while null or empty the share handlers do nothing.
    /// </summary>
    private string m_tempPath;

    /// <summary>
    /// Screen-pixel region to capture; full screen unless a CameraZone narrows it.
    /// </summary>
    private Rect m_rect; //[x,y,width,height]
    private GameObject m_camereZone;

    IEnumerator Start() {
        Messenger.DispatchEvent("event_popup");
        m_rect = new Rect(0, 0, Screen.width, Screen.height);
        m_camereZone = GameObject.FindGameObjectWithTag("CameraZone");

        // Child 0 supplies the left x and top y, child 1 the right x and bottom y, in screen
        // pixels with y growing upward. Child 0 at (100, 900) and child 1 at (700, 300) give x
        // 100, y 300, width 600, height 600.
        if (m_camereZone && m_camereZone.activeSelf) {
            Vector3 v0 = m_camereZone.transform.GetChild(0).position;
            Vector3 v1 = m_camereZone.transform.GetChild(1).position;
            v0 = Camera.main.WorldToScreenPoint(v0);
            v1 = Camera.main.WorldToScreenPoint(v1);
            m_rect.x = v0.x;
            m_rect.y = v1.y;
            m_rect.width = v1.x - v0.x;
            m_rect.height = v0.y - v1.y;
        }

        pic.GetComponent<AspectRatioFitter>().aspectRatio = m_rect.width / m_rect.height;       //keep aspectRatio

        // Scaled to zero so the popup itself is left out of the capture.
        transform.localScale = Vector3.zero;
        Canvas mainCanvas = GameObject.FindGameObjectWithTag("Canvas").GetComponent<Canvas>();
        // Kept so the canvas can be restored after the capture.
        float distance = mainCanvas.planeDistance;
        mainCanvas.planeDistance = 10000;       //let it small to ignore the main camera
        mainCanvas.SendMessage("OnCameraStart", SendMessageOptions.DontRequireReceiver);

        //show the logo to screen shot
        GameObject logo = null;
        if (null == m_camereZone || !m_camereZone.activeSelf) {
            logo = GameObject.Instantiate(logoPrefab);
            logo.transform.position = new Vector3(3000, 1000, 0);
        }

        // ReadPixels must run after the frame has rendered, and two end-of-frame waits let the
        // scale and canvas changes take effect first.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        Texture2D texture = Capture();

        //remove the logo
        if (logo) {
            Destroy(logo.gameObject);
        }

        yield return new WaitForEndOfFrame();

        //reset appearance
        transform.localScale = Vector3.one;
        mainCanvas.planeDistance = distance;
        mainCanvas.SendMessage("OnCameraOver", SendMessageOptions.DontRequireReceiver);

        //没有独立Canvas的UI，添加遮罩
        GameObject go = new GameObject("__temp");
        // This local Image, not the mask field, starts opaque, waits 0.25 s, fades over 0.75 s and
        // then destroys its object.
        Image mask = go.AddComponent<Image>();
        mask.rectTransform.sizeDelta = new Vector2(2048, 2048);
        go.transform.SetParent(GameObject.FindGameObjectWithTag("Canvas").transform);
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = Vector3.zero;
        mask.DOFade(0, 0.75f).SetDelay(0.25f).OnComplete(() => {
            Destroy(go);
        });

        yield return new WaitForSeconds(0.1f);
        pic.texture = texture;
        // Grows the photo frame by the picture's size; Start runs once, so the growth is applied
        // once.
        photoIn.sizeDelta += (pic.transform as RectTransform).sizeDelta;

        yield return new WaitForSeconds(0.1f);
        // Encoded at quality 90; SaveToLocal relies on m_bytes being set first.
        m_bytes = texture.EncodeToJPG(90);
        m_tempPath = SaveToLocal();
    }

    /// <summary>
    /// ReadPixels copies m_rect from the current render target into the texture at (0, 0); the int
    /// casts truncate, so a width of 600.7 becomes 600.
    /// </summary>
    private Texture2D Capture() {
        Texture2D t = new Texture2D((int)m_rect.width, (int)m_rect.height, TextureFormat.RGB24, false);
        t.ReadPixels(m_rect, 0, 0, false);
        t.Apply();

        return t;
    }

    /// <summary>
    /// enabled works as a one-shot guard: once cleared, further close clicks and the share handlers
    /// do nothing, and OnDisable drops the plugin callbacks.
    /// </summary>
    public void OnClickClose() {
        if (enabled) {
            AudioManager.Instance.PlaySoundEffect("UI/button_common");
            AudioManager.Instance.PlaySoundEffect("UI/pop_up_close");

            enabled = false;
            container.DOScale(0, 0.5f).SetEase(Ease.InBack);
            // The object is destroyed 0.65 s after the click, shortly after the 0.5 s scale-down
            // ends.
            mask.DOFade(0, 0.25f).SetDelay(0.4f).OnComplete(() => {
                Destroy(this.gameObject);
            });
        }
    }

    /// <summary>
    /// The save runs in the permission callback, which each click replaces; on denial only Android
    /// shows the failure alert.
    /// </summary>
    public void OnClickDown() {
        AudioManager.Instance.PlaySoundEffect("UI/button_common");
        if (null == m_bytes) return;

        PluginManager.Instance.OnPermissionAction = (bool value) => {
            if (value) {
                PluginManager.Instance.sharePlugin.SaveImage("Samve Image", m_bytes, m_bytes.Length);
            } else {
                if (Application.platform == RuntimePlatform.Android)
                    OnImageSaveFailed();
            }
        };
        PluginManager.Instance.RequestPermission();
    }

    public void OnClickFB() {
        if (enabled && !string.IsNullOrEmpty(m_tempPath))
            PluginManager.Instance.sharePlugin.ShareToFacebook(string.Empty, m_tempPath);
    }

    public void OnClickTwitter() {
        if (enabled && !string.IsNullOrEmpty(m_tempPath)) {
            string value = string.Empty;
            // The link is appended only when present, so without it the message ends in a space.
            if (!string.IsNullOrEmpty(UnlockManager.downloadLink)) {
                value += UnlockManager.downloadLink;
            }
            PluginManager.Instance.sharePlugin.ShareToTwitter("The 1920s Face Paint Party is soooo cool~~~ " + value, m_tempPath);
        }
    }

    public void OnClickEmail() {
        if (enabled && !string.IsNullOrEmpty(m_tempPath)) {
            string value = string.Empty;
            if (!string.IsNullOrEmpty(UnlockManager.downloadLink)) {
                value += UnlockManager.downloadLink;
            }
            PluginManager.Instance.sharePlugin.ShareToEmail("Face Paint Party 2", "The 1920s Face Paint Party is soooo cool~~~ " + value, m_tempPath);
        }
    }

    /// <summary>
    /// In the editor, dataPath ends in "/Assets", so dropping its last 6 characters gives the
    /// project folder; elsewhere the persistent data folder is used. The name is fixed, so each
    /// capture overwrites the last.
    /// </summary>
    private string SaveToLocal() {
        if (null != m_bytes && m_bytes.Length > 0) {
            if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor) {
                string path = Application.dataPath.Substring(0, Application.dataPath.Length - 6) + "/screenshot.jpg";
                File.WriteAllBytes(path, m_bytes);
                return path;
            } else {
                string path = Application.persistentDataPath + "/screenshot.jpg";
                File.WriteAllBytes(path, m_bytes);
                return path;
            }
        }

        return null;
    }

    private void OnShareDidSuccessed() {
        PluginManager.Instance.internalSDk.popAlertDialog("Successefully shared.");
    }

    private void OnShareDidFailed() {
        PluginManager.Instance.internalSDk.popAlertDialog("Fail to share. Please check your setting.");
    }

    private void OnImageSaveFailed() {
        PluginManager.Instance.internalSDk.popAlertDialog("Fail to save. This app does not have the access to your photos or videos.");
    }

    private void OnImageSaveSuccessed() {
        PluginManager.Instance.internalSDk.popAlertDialog("Saved succesfully.");
    }

    /// <summary>
    /// Mirrors OnDisable so handlers are not left attached after the popup is disabled or
    /// destroyed.
    /// </summary>
    void OnEnable() {
        //native plugins
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) {
            PluginManager.Instance.OnImageSaveFailed += OnImageSaveFailed;
            PluginManager.Instance.OnShareDidFailed += OnShareDidFailed;
            PluginManager.Instance.OnShareDidSuccessed += OnShareDidSuccessed;
            PluginManager.Instance.OnImageSaveSuccessed += OnImageSaveSuccessed;
        }
    }

    void OnDisable() {
        //native plugins
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) {
            PluginManager.Instance.OnImageSaveFailed -= OnImageSaveFailed;
            PluginManager.Instance.OnShareDidFailed -= OnShareDidFailed;
            PluginManager.Instance.OnImageSaveSuccessed -= OnImageSaveSuccessed;
            PluginManager.Instance.OnShareDidSuccessed -= OnShareDidSuccessed;
        }
    }

    /// <summary>
    /// The captured texture was created at runtime, so it is destroyed here along with the byte
    /// buffer.
    /// </summary>
    void OnDestroy() {
        Destroy(pic.texture);
        m_bytes = null;
    }

}
