/*
 * Preloads a view's images before it is used: StartPreLoad gathers assets from PreloadKit
 * components under preLoadObjects plus the preLoadTextures list, then starts one LoadAsset
 * coroutine per asset, reading from Resources or the streaming assets path into two path-keyed
 * caches. When the last coroutine finishes, PreLoadComplete hands the cached sprites and textures
 * back to the PreloadKit components and raises OnPreloaded. OnDestroy destroys what was created at
 * runtime but leaves Resources assets alone. The class also offers coroutines that load single
 * textures on demand, and a sidebar drag animation with overridable hooks for subclasses.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

public class BaseView : MonoBehaviour
{


    [HideInInspector][Header("预加载的资源")]
    public BasePageManager.Asset[] preLoadTextures;
    [HideInInspector][Header("预加载处理的对象")]
    public Transform[] preLoadObjects;

    /// <summary>
    /// Raised once preloading finishes. When there is nothing to load it fires synchronously inside
    /// StartPreLoad, so subscribe before calling it.
    /// </summary>
    public event System.Action OnPreloaded;

    /// <summary>
    /// Counts LoadAsset coroutines that have finished, whether they loaded, skipped a cached path
    /// or failed. Completion fires when it equals m_loadTotal.
    /// </summary>
    private int m_loadIndex;
    private int m_loadTotal;
    private bool m_IsPreLoaded;


    public bool isPreloaded
    {
        get { return m_IsPreLoaded; }
    }

    /// <summary>
    /// Sprite cache keyed by asset path. Sprites from a Resources Sprites entry use the path plus
    /// "/" plus the sprite name, e.g. "ui/atlas" and "btn" give "ui/atlas/btn".
    /// </summary>
    public Dictionary<string, Sprite> loadedSprite = new Dictionary<string, Sprite>();

    /// <summary>
    /// Texture cache keyed by asset path. For a Resources Sprites entry it holds the texture of the
    /// first sprite found.
    /// </summary>
    public Dictionary<string, Texture2D> loadedTexture2D = new Dictionary<string, Texture2D>();

    public virtual void StartPreLoad()
    {
        // Assets declared by PreloadKit components, inactive ones included, are merged into
        // preLoadTextures before counting, so they are loaded like the listed ones.
        if (preLoadObjects != null && preLoadObjects.Length > 0)
        {
            List<BasePageManager.Asset> assets = new List<BasePageManager.Asset>();

            foreach (Transform obj in preLoadObjects)
            {
                var builds = obj.GetComponentsInChildren<GalneTor.PreloadKit>(true);

                foreach (var build in builds)
                {
                    assets.Add(build.assetInfo);
                }
            }

            this.AddPreloadAssets(assets);
        }

        if (preLoadTextures != null && preLoadTextures.Length > 0)
        {
            // The total is taken after the merge, and every coroutine increments m_loadIndex
            // exactly once, so the last one to finish triggers PreLoadComplete.
            m_loadTotal = preLoadTextures.Length;

            foreach (BasePageManager.Asset asset in preLoadTextures)
            {

                StartCoroutine(LoadAsset(asset));

            }
        }
        else
        {
            PreLoadComplete();
        }
    }

    /// <summary>
    /// 添加图片资源，在StartPreLoad前添加
    /// </summary>
    /// <param name="assets"></param>
    public void AddPreloadAssets(List<BasePageManager.Asset> assets)
    {
        assets.AddRange(this.preLoadTextures);
        this.preLoadTextures = assets.ToArray();
    }

    /// <summary>
    /// 加载图片资源
    /// </summary>
    /// <param name="asset"></param>
    /// <returns></returns>
    IEnumerator LoadAsset(BasePageManager.Asset asset)
    {
        // Resources entries go into the same caches but are later kept out of destruction in
        // OnDestroy.
        if (asset.folder == BasePageManager.AssetPath.Resources)
        {
            switch (asset.type)
            {
                case BasePageManager.AssetType.Sprite:
                    // A path already cached is not requested again, but the coroutine still counts
                    // toward the total.
                    if (!loadedSprite.ContainsKey(asset.path))
                    {
                        ResourceRequest rr = Resources.LoadAsync<Sprite>(asset.path);
                        yield return rr;
                        if (rr.isDone)
                        {
                            loadedSprite[asset.path] = rr.asset as Sprite;
                        }
                    }
                    break;
                case BasePageManager.AssetType.Texture2D:
                    if (!loadedTexture2D.ContainsKey(asset.path))
                    {
                        ResourceRequest rr = Resources.LoadAsync<Texture2D>(asset.path);
                        yield return rr;
                        if (rr.isDone)
                        {
                            loadedTexture2D[asset.path] = rr.asset as Texture2D;
                        }
                    }
                    break;
                case BasePageManager.AssetType.Sprites:
                    // The Sprites case checks the texture cache, not the sprite cache, to tell
                    // whether the path was already loaded, and it loads synchronously without
                    // yielding.
                    if (!loadedTexture2D.ContainsKey(asset.path))
                    {
                        Sprite[] sprites = Resources.LoadAll<Sprite>(asset.path);
                        for (int i = 0; i < sprites.Length; i++)
                        {
                            loadedSprite[asset.path + "/" + sprites[i].name] = sprites[i];
                        }
                        if (sprites.Length > 0)
                        {
                            loadedTexture2D[asset.path] = sprites[0].texture;
                        }
                    }
                    break;
            }
            m_loadIndex++;
        }
        else
        {
            // Only Texture2D and Sprite paths are checked against the caches here; other types are
            // always requested.
            bool check = true;
            if (asset.type == BasePageManager.AssetType.Texture2D)
            {
                if (loadedTexture2D.ContainsKey(asset.path))
                {
                    check = false;
                }
            }
            else if (asset.type == BasePageManager.AssetType.Sprite)
            {
                if (loadedSprite.ContainsKey(asset.path))
                {
                    check = false;
                }
            }
            if (check)
            {
                WWW www = new WWW(FileUtil.streamingAssetPath + asset.path);
                yield return www;
                if (www.error == null || www.error.Length == 0)
                {
                    switch (asset.type)
                    {
                        case BasePageManager.AssetType.Texture2D:
                        case BasePageManager.AssetType.Sprite:
                            Texture2D texture = null;
                            if (asset.readable)
                            {
                                texture = www.texture;
                            }
                            else
                            {
                                texture = www.textureNonReadable;
                            }
                            texture.wrapMode = asset.warpMode == BasePageManager.WrapMode.Clamp ? TextureWrapMode.Clamp : TextureWrapMode.Repeat;
                            texture.filterMode = FilterMode.Bilinear;
                            loadedTexture2D[asset.path] = texture;
                            if (asset.type == BasePageManager.AssetType.Sprite)
                            {
                                // Sprites built here cover the whole texture at 100 pixels per
                                // unit, which is how OnDestroy recognises them as runtime-made and
                                // destroys them.
                                Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), asset.pivot, 100.0f, 0, asset.meshType);
                                loadedSprite[asset.path] = sprite;
                            }
                            break;
                    }
                }
                else
                {
                    print(www.error);
                }
                www.Dispose();
            }

            m_loadIndex++;
        }

        if (m_loadIndex == m_loadTotal)
        {
            //延时避免 BuildSprite 时搜索Sprite出错
            yield return new WaitForSeconds(0.1f);
            PreLoadComplete();
        }
        else
        {
            yield return new WaitForEndOfFrame();
        }
    }


    /// <summary>
    /// Runs after every preload coroutine. It walks the PreloadKit components again and gives each
    /// one the cached Sprite or Texture2D for its path, logging a warning when the path is missing;
    /// other asset types get nothing. Only then is isPreloaded set and OnPreloaded raised.
    /// </summary>
    protected virtual void PreLoadComplete()
    {

        if (preLoadObjects != null && preLoadObjects.Length > 0)
        {

            foreach (Transform obj in preLoadObjects)
            {
                var builds = obj.GetComponentsInChildren<GalneTor.PreloadKit>(true);

                foreach (var build in builds)
                {
                    if (build.assetInfo.type == BasePageManager.AssetType.Sprite)
                    {
                        if (loadedSprite.ContainsKey(build.assetInfo.path))
                        {
                            build.loadSprite = loadedSprite[build.assetInfo.path];
                        }
                        else
                        {
                            Debug.LogWarning("[KeyNotFound: ]" + build.assetInfo.path);
                        }
                    }
                    else if (build.assetInfo.type == BasePageManager.AssetType.Texture2D)
                    {
                        if (loadedTexture2D.ContainsKey(build.assetInfo.path))
                        {
                            build.loadTexture = loadedTexture2D[build.assetInfo.path];
                        }
                        else
                        {
                            Debug.LogWarning("[KeyNotFound: ]" + build.assetInfo.path);
                        }
                    }
                }
            }
        }

        this.m_IsPreLoaded = true;
        if (OnPreloaded != null)
        {
            OnPreloaded();
        }
    }

    protected virtual void OnDestroy()
    {
        // Resources entries are dropped from the caches first, including each sub-sprite key of a
        // Sprites entry, so only assets created at runtime are destroyed below.
        foreach (BasePageManager.Asset asset in preLoadTextures)
        {
            //Resources中的资源不能销毁
            if (asset.folder == BasePageManager.AssetPath.Resources)
            {
                loadedSprite.Remove(asset.path);
                loadedTexture2D.Remove(asset.path);
                if (asset.type == BasePageManager.AssetType.Sprites)
                {
                    foreach (Sprite s in Resources.LoadAll<Sprite>(asset.path))
                    {
                        loadedSprite.Remove(asset.path + "/" + s.name);
                    }
                }
            }
        }
        foreach (Sprite s in loadedSprite.Values)
        {
            // Only sprites covering their entire texture are destroyed, matching those made by
            // Sprite.Create in LoadAsset. Sprites over part of a texture are left, while their
            // textures are destroyed in the next loop.
            if (s != null
                && s.textureRect.width == s.texture.width && s.textureRect.height == s.texture.height)
            {
                DestroyImmediate(s);
            }
        }
        foreach (Texture2D t in loadedTexture2D.Values)
        {
            if (t != null)
            {
                DestroyImmediate(t);
            }
        }
        loadedSprite.Clear();
        loadedTexture2D.Clear();
    }

    /// <summary>
    /// 替换Sprite
    /// </summary>
    /// <param name="url"></param>
    /// <param name="sr"></param>
    /// <returns></returns>
    protected IEnumerator LoadSpriteAndReplace(string url, SpriteRenderer sr, System.Action<Texture2D> callBack = null)
    {
        // Loads url from the streaming assets path and puts a new centred, full-rect sprite on sr.
        // callBack receives the texture, or null on error.
        WWW www = new WWW(FileUtil.streamingAssetPath + url);
        yield return www;
        if (www.isDone)
        {

            if (sr)
            {
                // The old sprite and its texture are destroyed only when the sprite is unpacked
                // and neither is held by either cache; otherwise the reference is just cleared.
                // This happens even when the new download then fails.
                if (sr.sprite && !sr.sprite.packed && sr.sprite.texture
                    && !loadedSprite.ContainsValue(sr.sprite) && !loadedTexture2D.ContainsValue(sr.sprite.texture))
                {
                    DestroyImmediate(sr.sprite.texture, false);
                    DestroyImmediate(sr.sprite, false);
                }
                else
                {
                    sr.sprite = null;
                }
            }

            if (www.error == null || www.error.Length == 0)
            {
                Texture2D texture = www.textureNonReadable;
                texture.wrapMode = TextureWrapMode.Clamp;
                if (sr)
                {
                    sr.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.one * 0.5f, 100.0f, 0, SpriteMeshType.FullRect);
                }
                // The texture is named after url, and the caller owns it through callBack.
                texture.name = url;
                if (callBack != null)
                {
                    callBack(texture);
                }
            }
            else
            {
                if (callBack != null)
                {
                    callBack(null);
                }
            }
        }
        www.Dispose();
    }

    /// <summary>
    /// Does the same download as LoadSpriteAndReplace without touching any renderer. callBack
    /// receives a clamped, non-readable texture named after url, or null on error.
    /// </summary>
    protected IEnumerator LoadTexture(string url, System.Action<Texture2D> callBack = null)
    {
        WWW www = new WWW(FileUtil.streamingAssetPath + url);
        yield return www;
        if (www.isDone)
        {

            if (www.error == null || www.error.Length == 0)
            {
                Texture2D texture = www.textureNonReadable;
                texture.wrapMode = TextureWrapMode.Clamp;
                texture.name = url;
                if (callBack != null)
                {
                    callBack(texture);
                }
            }
            else
            {
                if (callBack != null)
                {
                    callBack(null);
                }
            }
        }
        www.Dispose();
    }

    /// <summary>
    /// 当移动到侧边栏节点时
    /// </summary>
    /// <param name="tool"></param>
    public void OnHoverSidebarNode(CollisionTriggerTool tool)
    {
        // The tool and dragging are turned off while the tween runs and restored in OnComplete.
        tool.enabled = false;
        tool.SetDragEnable(false);
        var seq = DOTween.Sequence();
        var side = tool.currentCollider.transform;
        // The drag target visits the first four children of the hit sidebar collider in order, 0.4
        // s each, 1.6 s in all. With fewer than four children the sequence is empty and completes
        // at once.
        if (side.childCount >= 4)
        {
            seq.Append(tool.drager.dragTarget.DOMove((side.GetChild(0)).position, 0.4f))
            .Append(tool.drager.dragTarget.DOMove((side.GetChild(1)).position, 0.4f))
            .Append(tool.drager.dragTarget.DOMove((side.GetChild(2)).position, 0.4f))
            .Append(tool.drager.dragTarget.DOMove((side.GetChild(3)).position, 0.4f));
        }
        seq.Play();

        // BlockLayer2 is shown for the length of the animation and removed when it completes.
        BlockLayer.Show("BlockLayer2");

        seq.OnComplete(delegate
        {

            OnHoverSidebarNodeHandler(tool);

            // Removing before adding keeps at most one SidebarToolBack subscription, however often
            // the sidebar is hovered.
            tool.drager.OnTweenOverAction -= this.SidebarToolBack;
            tool.drager.OnTweenOverAction += this.SidebarToolBack;
            tool.drager.BackPosition();

            tool.SetDragEnable(true);
            tool.enabled = true;

            BlockLayer.Remove();
        });
    }



    /// <summary>
    /// One-shot handler that unsubscribes itself before calling OnSidebarToolBack, so the hook runs
    /// once per hover.
    /// </summary>
    private void SidebarToolBack(UGUIDrag drager)
    {
        drager.OnTweenOverAction -= this.SidebarToolBack;
        OnSidebarToolBack(drager);
    }

    /// <summary>
    /// 返回快捷侧边
    /// </summary>
    /// <param name="tool"></param>
    protected virtual void OnHoverSidebarNodeHandler(CollisionTriggerTool tool)
    {

    }

    /// <summary>
    /// 拖拽侧边栏回到原来的位置后
    /// </summary>
    protected virtual void OnSidebarToolBack(UGUIDrag drager)
    {

    }

}
