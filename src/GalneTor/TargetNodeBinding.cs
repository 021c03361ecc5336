using UnityEngine;

namespace GalneTor {

    /// <summary>
    /// <!--This script name is [TargetNodeBinding]. Supports UGUI, 3D or serialization.-->
    /// <para>Bind the parent node to show the sprites which are independent of it. </para>
    /// <para>Auto bingding the parent's index to update the sprites refer to "imageForamt".</para>
    /// <para> Like the clother of ladies....</para> 
    /// </summary>
    [System.Serializable]
    public class TargetNodeBinding : MonoBehaviour {
        
        public string imageFormat;
        private string _url;

        public void UpdateIndex(int index) {
            // An empty format leaves the sprite and visibility as they were.
            if (string.IsNullOrEmpty(imageFormat)) {
                return;
            }

            string url = string.Format(imageFormat, index);         //get the url
            _url = url;
            AssetKit.Instance.StartCoroutine(AssetKit.LoadSpriteAsync(url, newSprite => {
                // Only the most recently requested url is applied; older loads finishing late are
                // ignored.
                if (this == null || url != _url) {       //destroyed, or a later index is loading
                    return;
                }
                // The load runs on AssetKit's coroutine host, so it still completes while this
                // object is inactive and can show it again.
                if (null == newSprite) {
                    this.gameObject.SetActive(false);
                } else {
                    SpriteRenderer sr = this.GetComponent<SpriteRenderer>();
                    var img = this.GetComponent<UnityEngine.UI.Image>();

                    if (null != sr) {      //3D object
                        sr.sprite = newSprite;
                    } else if (null != img) {  //UGUI
                        img.sprite = newSprite;
                    } else {       //the paint
                        RenderTexturePainter paint = this.GetComponent<RenderTexturePainter>();
                        if (null != paint) {
                            if(paint.paintType == RenderTexturePainter.PaintType.DrawSprite) {
                                paint.sourceTexture = newSprite.texture;
                            } else if(paint.paintType == RenderTexturePainter.PaintType.DrawLine || paint.paintType == RenderTexturePainter.PaintType.DrawColorfulLine) {
                                paint.maskTexture = newSprite.texture;
                            }
                        }
                    }
                    this.gameObject.SetActive(true);
                    Debug.Log("[Binding] update:" + url);
                }
            }));
        }
    }  
}
