/*
 * Puts a sprite or texture, either assigned directly or loaded asynchronously from assetPath, onto
 * whichever renderer sits on the same object: SpriteRenderer, Image, RawImage, a Spine material or
 * a RenderTexturePainter. Changing assetPath, or handing in a texture for a Spine object, only
 * sets isDirty, and Update then applies the asset on the next frame. UpdateAsset picks one target
 * by which components are present and goes through UpdateSprite or UpdateTexture, which use an
 * already set asset before loading from the path. For Spine the material's first main texture is
 * kept in matTexture, so disabling puts it back and enabling swaps the loaded texture in again.
 */
using Spine.Unity;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace GalneTor
{
    /// <summary>
    /// 预读取组件开发包
    /// 1. 引用对应资源到组件上 (Sprite,Texture2D)
    /// 2. 在场景物件上添加资源路径
    /// 3. 当物件被启用(isActiveAndEnabled)时,更新引用的资源
    /// 
    /// 协助加载于不同层级的相同对象,共享图片
    /// 
    /// QA:
    /// 1. special case: attaching more than two or many components (from above Assets that require to update)
    /// </summary>
    [DisallowMultipleComponent]
    [ExecuteInEditMode]
    public class PreloadKit : MonoBehaviour
    {
        /// <summary>
        /// Update consumes this flag once per change and calls UpdateAsset. Setting assetPath to a
        /// new value sets it, and so does assigning loadTexture on a Spine object.
        /// </summary>
        private bool isDirty = false;

        [SerializeField]
        private Material spineMaterial;
        /// <summary>
        /// Holds the Spine material's main texture as it was before the first replacement.
        /// OnDisable restores it and OnEnable fills it only when it is still empty.
        /// </summary>
        private Texture matTexture;

        [HideInInspector]
        [SerializeField]
        private string mAssetPath;
        public string assetPath
        {
            get { return mAssetPath; }
            set
            {
                // Assigning the same path again does not set the flag, so no reload happens.
                if (mAssetPath != value) isDirty = true;
                mAssetPath = value;
            }
        }

        /// <summary>
        /// <para>[1] Sprite : 基于SpriteRenderer or Image or Button or Toggle. </para>
        /// <para>[2] Texture2D : 基于RawImage or SkeletonGraphic or SkeletonAnimation or SkeletonRenderer or ImagePainter. </para>
        /// </summary>
        BasePageManager.AssetType assetType
        {
            get
            {
                BasePageManager.AssetType type = BasePageManager.AssetType.Sprite;
                // Calling UpdatePainter without an argument only reports whether a
                // RenderTexturePainter is present. Any of the three conditions selects Texture2D,
                // otherwise the type is Sprite.
                if (null != GetComponent<RawImage>() || null != spineMaterial || UpdatePainter())
                {
                    type = BasePageManager.AssetType.Texture2D;
                }
                return type;
            }
        }

        private BasePageManager.Asset mAssetInfo;
        public BasePageManager.Asset assetInfo
        {
            get
            {
                // Type and pivot are fixed on first access, so components added later do not
                // change the type. The path, by contrast, is refreshed on every get.
                if (mAssetInfo == null)
                {
                    mAssetInfo = new BasePageManager.Asset();
                    mAssetInfo.type = assetType;
                    mAssetInfo.pivot = Vector2.one * 0.5f;
                }

                mAssetInfo.path = assetPath;
                return mAssetInfo;
            }
        }

        private Sprite mLoadSprite;
        public Sprite loadSprite
        {
            get { return mLoadSprite; }
            set
            {
                // A null value is logged and ignored, so the previous sprite stays.
                if (null == value)
                {
                    Debug.LogErrorFormat("{0} Load Sprite Error : {1}", name, assetPath);
                    return;
                }

                mLoadSprite = value;
                // UpdateAsset then reaches this sprite through UpdateSprite, which returns
                // loadSprite without loading anything.
                mLoadSprite.name = assetPath;
                UpdateAsset();
            }
        }

        private Texture2D mLoadTexture;
        public Texture2D loadTexture
        {
            get { return mLoadTexture; }
            set
            {
                if (null == value)
                {
                    Debug.LogErrorFormat("{0} Load Texture Error : {1}", name, assetPath);
                    return;
                }

                mLoadTexture = value;
                // The texture takes the name of the Spine material's current main texture when
                // there is one, else the asset path.
                if (null != spineMaterial && spineMaterial.mainTexture)
                {
                    mLoadTexture.name = spineMaterial.mainTexture.name;
                }
                else
                {
                    mLoadTexture.name = assetPath;
                }

                if (IsSpineObject())
                {
                    // activeSelf == true, 当满足条件时会立即执行切换前的状态,因此Spine设置材料贴图需要再重新启用一次(见OnEnable)
                    isDirty = true;
                }
                else
                {
                    // Targets that are not Spine get the texture immediately, through
                    // UpdateTexture, which returns loadTexture.
                    UpdateAsset();
                }
            }
        }

        void InitAsset()
        {
            // Only the first renderer found, checked in the order SpriteRenderer, Image, RawImage,
            // is inspected. It is marked dirty only while empty, so an asset already assigned
            // there is not replaced.
            SpriteRenderer renderer = GetComponent<SpriteRenderer>();
            if (renderer)
            {
                if (!renderer.sprite) isDirty = true;
            }
            else
            {
                Image image = GetComponent<Image>();
                if (image)
                {
                    if (!image.sprite) isDirty = true;
                }
                else
                {
                    RawImage rawImg = GetComponent<RawImage>();
                    if (rawImg)
                    {
                        if (!rawImg.texture) isDirty = true;
                    }
                    else if (IsSpineObject())
                    {
                    }
                }
            }
        }

        void Awake()
        {
        }

        void Update()
        {
            if (isDirty)
            {
                // The flag is cleared before UpdateAsset runs, so it is reset even when
                // UpdateAsset applies nothing.
                isDirty = false;
                UpdateAsset();
            }
        }

        void OnEnable()
        {
            // The texture is skipped while isDirty is set because Update will apply it anyway. The
            // original is backed up only if no backup exists, so re-enabling never records the
            // loaded texture as the original.
            if (CheckUpdateSpineMaterial() && spineMaterial && mLoadTexture && !isDirty)
            {
                if (!matTexture) matTexture = spineMaterial.mainTexture;
                spineMaterial.mainTexture = mLoadTexture;
            }
        }

        void OnDisable()
        {
            // This returns the material to its original texture while the object is disabled.
            // OnEnable swaps the loaded one back in.
            if (CheckUpdateSpineMaterial() && spineMaterial && matTexture)
            {
                spineMaterial.mainTexture = matTexture;
            }
        }

        void UpdateAsset()
        {
            // At most one target is updated. A SpriteRenderer wins over an Image, and both sprite
            // branches return early. Texture targets are tried in the order RawImage, Spine
            // material, painter.
            Debug.LogFormat("[{0}] Update Asset.", name);

            // Sprite
            SpriteRenderer renderer = GetComponent<SpriteRenderer>();
            if (renderer)
            {
                UpdateSprite((s) => { renderer.sprite = s; });
                return;
            }

            else
            {
                Image image = GetComponent<Image>();
                if (image)
                {
                    UpdateSprite((s) => { image.sprite = s; });
                    return;
                }
            }

            // Texture2D
            RawImage rawImg = GetComponent<RawImage>();
            if (rawImg)
            {
                UpdateTexture((s) => { rawImg.texture = s; });
            }
            // Spine
            else if (spineMaterial)
            {
                if (CheckUpdateSpineMaterial())
                {
                    UpdateTexture((s) =>
                    {
                        // Only the first call records the backup, so later swaps keep the true
                        // original for OnDisable.
                        if (null == matTexture)
                        {
                            matTexture = spineMaterial.mainTexture;
                            Debug.Log("BACKUPS MAT TEXTURE");
                        }
                        if (matTexture)
                        {
                            // The loaded texture takes the backup's name, matching the naming done
                            // in the loadTexture setter.
                            s.name = matTexture.name;
                        }
                        // Writing the field directly skips the loadTexture setter, so there is no
                        // renaming, no dirty flag and no nested UpdateAsset.
                        mLoadTexture = s;
                        spineMaterial.mainTexture = mLoadTexture;
                    });
                }
            }
            // Extension Texture
            else if (UpdatePainter())
            {
                UpdateTexture((s) => { UpdatePainter(s); });
            }
        }

        void UpdateSprite(Action<Sprite> callback = null)
        {
            // A sprite that was already set is passed to the callback synchronously. Only without
            // one is assetPath used.
            if (loadSprite)
            {
                Sprite sprite = loadSprite;
                if (null != callback) callback(sprite);
            }
            else if (!string.IsNullOrEmpty(assetPath))
            {
                Sprite sprite = null;
                if (null != sprite)
                {
                    sprite.name = assetPath;
                    if (null != callback) callback(sprite);
                }
                else
                {
                    // The load starts only while the object itself is active, because Unity will
                    // not run a coroutine on an inactive object. A null result is dropped without
                    // calling the callback.
                    if (gameObject.activeSelf)
                        StartCoroutine(AssetKit.LoadSpriteAsync(assetPath, (s) =>
                        {
                            if (null != s)
                            {
                                s.name = assetPath;
                                sprite = s;
                                if (null != callback) callback(sprite);
                            }
                        }));
                }
            }
        }

        void UpdateTexture(Action<Texture2D> callback = null)
        {
            if (loadTexture)
            {
                Texture2D texture = loadTexture;
                if (null != callback) callback(texture);
            }
            else if (!string.IsNullOrEmpty(assetPath))
            {
                Texture2D texture = null;
                if (null != texture)
                {
                    texture.name = assetPath;
                    if (null != callback) callback(texture);
                }
                else
                {
                    // This follows the same rule as the sprite path. An inactive object loads
                    // nothing, and a null texture never reaches the callback.
                    if (gameObject.activeSelf)
                        StartCoroutine(AssetKit.LoadTextureAsync(assetPath, (t) =>
                        {
                            if (null != t)
                            {
                                t.name = assetPath;
                                texture = t;
                                if (null != callback) callback(texture);
                            }
                        }));
                }
            }
        }

        bool CheckUpdateSpineMaterial()
        {
            bool res = false;
            {
                res = true;
            }
            return res;
        }

        bool IsSpineObject()
        {
            bool res = false;
            // Any one of the three Spine skeleton components makes the object count as Spine.
            if (null != gameObject.GetComponent<SkeletonAnimation>()
                    || null != gameObject.GetComponent<SkeletonRenderer>()
                    || null != gameObject.GetComponent<SkeletonGraphic>())
            {
                res = true;
            }
            return res;
        }

        bool UpdatePainter(Texture2D texture = null)
        {
            // With a null texture this only reports whether a painter exists. With a texture, Draw
            // mode gets it as the source and the two line modes get it as the mask. Other modes
            // still return true but get no texture.
            bool res = false;
            RenderTexturePainter painter = GetComponent<RenderTexturePainter>();
            if (null != painter)
            {
                res = true;
                if (null != texture)
                {
                    if (painter.paintType == RenderTexturePainter.PaintType.Draw)
                    {
                        painter.sourceTexture = texture;
                    }
                    else if (painter.paintType == RenderTexturePainter.PaintType.DrawLine
                        || painter.paintType == RenderTexturePainter.PaintType.DrawColorfulLine)
                    {
                        painter.maskTexture = texture;
                    }
                }
            }
            return res;
        }
    }
}
