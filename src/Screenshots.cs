/*
 * Renders a capture through a temporary orthographic camera into a RenderTexture and shows it as a
 * sprite on Picture. Click creates the camera, optionally routes _canvas through it in camera
 * space, and reads the pixels. It then replaces the previous sprite and its texture, hides the
 * canvas again and destroys the camera.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.IO;
using UnityEngine.UI;

/// <summary> 屏幕截屏，保存到指定位置。 </summary>
public class Screenshots : MonoBehaviour
{
    [SerializeField]
    private GameObject Show;
    [SerializeField]
    private Image Picture;
    [Header("是否拥有UI")]
    [SerializeField]
    private bool HaveUI;

    [Header("需要装载的Canvas，需要UI时用")]
    [SerializeField]
    private Canvas _canvas;

    private Camera _camera;
    private Sprite _sprite;

    /// <summary> 主函数 </summary>
    public void Click()
    {
        if (GetComponent<AudioSource>() != null)
        {
            GetComponent<AudioSource>().Play();
        }

        Show.transform.localScale = Vector3.one;
        
        _camera = CreateCamera();
        
        // Half the screen plus fixed margins, used as both render size and sprite rect; 1920x1080
        // gives 1110x840.
        Rect mRect = new Rect(0, 0, Screen.width / 2 + 150, Screen.height / 2 + 300);
        Texture2D mTexture2D = CaptureByCamera(_camera, mRect);
        // The old sprite and its texture are destroyed before replacing them, so repeated clicks
        // do not keep earlier captures in memory.
        if (_sprite != null)
        {
            Destroy(_sprite.texture);
            Destroy(_sprite);
        }
        Sprite mSprite = _sprite = Sprite.Create(mTexture2D, mRect, new Vector2(0.5f, 0.5f));

        Picture.sprite = mSprite;
        Picture.SetNativeSize();

        // Detaches and hides the canvas that CreateCamera enabled; its render mode stays camera
        // space for the next click.
        if (HaveUI)
        {
            _canvas.worldCamera = null;
            _canvas.gameObject.SetActive(false);
            DestroyObject(_camera.GetComponent<GUILayer>());
        }

        DestroyObject(_camera.gameObject);            
    }

    private Texture2D CaptureByCamera(Camera mCamera, Rect mRect)  
    {  
        // Render draws once into the texture; making it active lets ReadPixels copy from it, and
        // both references are cleared before it is destroyed.
        RenderTexture _renderTexture = new RenderTexture((int)mRect.width, (int)mRect.height, 0);

        mCamera.targetTexture = _renderTexture;
        mCamera.Render();  
        RenderTexture.active = _renderTexture;
        Texture2D _texture2D = new Texture2D((int)mRect.width, (int)mRect.height, TextureFormat.RGB24, false);
        _texture2D.ReadPixels(mRect, 0, 0);
        _texture2D.Apply();  

        mCamera.targetTexture = null;  
        RenderTexture.active = null;  
        
        Destroy(_renderTexture);

        return _texture2D;  
    }

    /// <summary> 创建截取相机 </summary>
    private Camera CreateCamera()
    {
        GameObject mGameObject = new GameObject();
        mGameObject.AddComponent<Camera>();
        mGameObject.transform.position = Vector3.zero;
        mGameObject.GetComponent<Camera>().orthographic = true;

        // Attaching the canvas to this camera makes the UI appear in the captured frame.
        if (HaveUI)
        {
            _canvas.gameObject.SetActive(true);
            mGameObject.AddComponent<GUILayer>();
            _canvas.renderMode = RenderMode.ScreenSpaceCamera;
            _canvas.worldCamera = mGameObject.GetComponent<Camera>();
        }
        return mGameObject.GetComponent<Camera>();
    }
}
