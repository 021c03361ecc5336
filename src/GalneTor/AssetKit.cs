/*
 * Loads sprites and textures, either synchronously from Resources or asynchronously with WWW from
 * a url prefixed by FileUtil.streamingAssetPath, and finds assets by name in loaded arrays. The
 * async loaders are coroutines that the caller must run. Each one yields until the request
 * finishes, builds a clamp-wrapped texture named after the url, passes the result (or null on
 * error) to the callback and then disposes the request.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GalneTor
{
    public class AssetKit : MonoBehaviour
    {
        static AssetKit m_instance;
        /// <summary>
        /// On first access this creates a GameObject named [AssetKit]. AddComponent runs Awake at
        /// once, and Awake records the new component as the instance.
        /// </summary>
        public static AssetKit Instance
        {
            get
            {
                if (m_instance == null)
                {
                    GameObject go = new GameObject("[AssetKit]");
                    return go.AddComponent<AssetKit>();
                }
                return m_instance;
            }
        }

        void Awake()
        {
            // A second AssetKit destroys its whole GameObject, so the first instance is kept.
            if (m_instance != null)
            {
                Destroy(this.gameObject);
                return;
            }
            m_instance = this;
        }

        public static Sprite[] LoadSprites(string atlasPath)
        {
            return Resources.LoadAll<Sprite>(atlasPath);
        }

        /// <summary>
        /// Linear search that returns the first sprite whose name matches exactly, or null when the
        /// array is null or nothing matches.
        /// </summary>
        public static Sprite GetSprite(Sprite[] sprites, string name)
        {
            if (sprites == null) return null;
            foreach (Sprite item in sprites)
            {
                if (item.name == name)
                {
                    return item;
                }
            }
            return null;
        }

        public static Texture2D[] LoadTextures(string atlasPath)
        {
            // LoadAll with a type returns an Object array, so the cast is needed to give a typed
            // array.
            return Resources.LoadAll(atlasPath, typeof(Texture2D)).Cast<Texture2D>().ToArray();
        }

        public static Texture2D GetTexture(Texture2D[] textures, string name)
        {
            if (textures == null) return null;
            foreach (Texture2D item in textures)
            {
                if (item.name == name)
                {
                    return item;
                }
            }
            return null;
        }

        public static IEnumerator LoadSpriteAsync(string url, System.Action<Sprite> callBack = null)
        {
            WWW www = new WWW(FileUtil.streamingAssetPath + url);
            yield return www;
            if (www.isDone)
            {
                Sprite mySprite = null;
                if (www.error == null || www.error.Length == 0)
                {
                    Texture2D texture = www.textureNonReadable;
                    texture.wrapMode = TextureWrapMode.Clamp;
                    // Pivot at the centre and 100 pixels per unit; the sprite covers the whole
                    // texture.
                    mySprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.one *0.5f, 100);
                    texture.name = url;
                }
                else
                {
                    Debug.LogWarningFormat("Load Error: [{0}]", url);
                }
                if (null != callBack)
                {
                    callBack(mySprite);
                }
            }
            www.Dispose();
        }

        public static IEnumerator LoadSpriteAndReplace(string url, SpriteRenderer sr, System.Action<Texture2D> callBack = null)
        {
            WWW www = new WWW(FileUtil.streamingAssetPath + url);
            yield return www;
            if (www.isDone)
            {
                if (sr)
                {
                    // Before replacing, an unpacked sprite and its texture are destroyed so they
                    // do not linger; packed or texture-less sprites are only detached. This
                    // happens even when the download failed, which leaves the renderer empty.
                    if (sr.sprite && !sr.sprite.packed && sr.sprite.texture)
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
                        // Without a renderer the texture is still built and passed to the
                        // callback.
                        sr.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.one * 0.5f, 100);
                    }
                    texture.name = url;
                    if (null != callBack)
                    {
                        callBack(texture);
                    }
                }
                else
                {
                    if (null != callBack)
                    {
                        callBack(null);
                    }
                }
            }
            www.Dispose();
        }

        public static IEnumerator LoadTextureAsync(string url, System.Action<Texture2D> callBack = null)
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
                    if (null != callBack)
                    {
                        callBack(texture);
                    }
                }
                else
                {
                    print(www.error + "[" + url + "]");
                    if (null != callBack)
                    {
                        callBack(null);
                    }
                }
            }
            www.Dispose();
        }
    }
}
