/*
 * Shows a sprite chosen by an integer index, either on this object's own SpriteRenderer or UGUI
 * Image, or on clones of a template added as children. UpdateIndex records the index and formats
 * imageFormat with it into a URL. It then starts an asynchronous load through AssetKit, whose
 * callback assigns the sprite, sets visibility, clears the updating flag and raises
 * OnUpdatedState. Bound TargetNodeBinding components get the same index as soon as the load
 * starts, and KeepInfo writes the index and active state into ModelInfo. ResetState returns to
 * defaultIndex and defaultShow and removes tagged clones.
 */
using UnityEngine;

namespace GalneTor {

    /// <summary>
    /// <!--This script name is [TargetNode]. Supports UGUI, 3D or serialization-->
    /// <para>Just add the script to any target GameObject, then you could dynamic to change the sprite.</para>
    /// <para>You also could apply this script with [TargetNodeBinding] script. </para>
    /// <listheader>
    /// <item>Supports the transition of subnodes. </item>
    /// <item>Supports UGUI, 3D UI or Serialization objects. </item>
    /// <item>Could call [UpdateIndex(int)] function to update the index and generate sprite. </item>
    /// </listheader>
    /// </summary>
    [System.Serializable]
    public class TargetNode : MonoBehaviour {
        
        public string iconFormat;

        /// <summary>
        /// Composite format string whose {0} receives the index to build the sprite URL; when null
        /// or empty, SetSprite loads nothing and only clears the updating flag.
        /// </summary>
        public string imageFormat;

        /// <summary>
        /// When set, each loaded sprite goes on a fresh clone of this object parented here, so
        /// clones pile up instead of replacing one another; when null, the sprite goes on this
        /// object's own renderer or Image.
        /// </summary>
        [Space]
        public GameObject template;

        /// <summary>
        /// Makes RemoveSubNode destroy only the last tagged clone per call instead of all of them,
        /// and makes ResetState reset visibility only when no children remain.
        /// </summary>
        public bool removeSubNodeOneByOne;

        /// <summary>
        /// ModelInfo keys under which KeepInfo stores the current index and the active state;
        /// ITEMKEY.NONE skips that write.
        /// </summary>
        [Space]
        public ModelInfo.ITEMKEY keyIndex;
        public ModelInfo.ITEMKEY keyShow;

        /// <summary>
        /// When true, UpdateIndex routes to SetScratch instead of SetSprite.
        /// </summary>
        [Space]
        public bool isScratch;

        #region Constant
        public const int INDEX_RESET = 1024;
        /// <summary>
        /// SetSprite refuses a new clone only when the child count is above this, so with 20
        /// children one more is still added and with 21 the call returns.
        /// </summary>
        private const int SUB_NODE_MAX_COUNT = 20;  //the sub node is not to much
        /// <summary>
        /// Put on every clone and checked by RemoveSubNode, so children without it survive resets;
        /// Unity requires the tag to exist in the project's tag list.
        /// </summary>
        private const string SUB_TARGET_NODE = "SUB_TARGET_NODE";
        #endregion

        #region Private fields
        /// <summary>
        /// Set from defaultIndex in Awake and from ResetState; exposed as curIndex.
        /// </summary>
        private int _index;
        /// <summary>
        /// Set by ResetState so the next load callback applies defaultShow instead of forcing the
        /// node visible; each callback clears it.
        /// </summary>
        private bool _resetting;
        /// <summary>
        /// True from UpdateIndex until the load callback runs or SetSprite returns early; exposed
        /// as isUpdating.
        /// </summary>
        private bool _updating;
        /// <summary>
        /// URL of the latest request; without a template, a callback whose URL differs is stale and
        /// is dropped.
        /// </summary>
        private string _url;
        #endregion

        #region Public filelds
        /// <summary>
        /// Each one receives the same index from SetSprite right after the load starts, so the
        /// array must not be null once SetSprite passes its early returns.
        /// </summary>
        public TargetNodeBinding[] bindingNodes;
        public int defaultIndex = 1;
        public bool defaultShow = true;
        [Space]
        public int startIndex = 1;      //Start of node    
        #endregion

        #region Events    
        /// <summary>
        /// OnResetState is raised at the end of ResetState, OnUpdatedState from the load callback
        /// after sprite and visibility are applied.
        /// </summary>
        [Space]
        [SerializeField]
        protected UnityEngine.Events.UnityEvent m_OnResetState = new UnityEngine.Events.UnityEvent();
        [SerializeField]
        protected UnityEngine.Events.UnityEvent m_OnUpdatedSprite = new UnityEngine.Events.UnityEvent();
        #endregion

        #region Properties
        /// <summary>
        /// <para>Call ResetState() function to reset when the state changed.</para>
        /// </summary>
        public UnityEngine.Events.UnityEvent OnResetState {
            get { return m_OnResetState;}
        }

        /// <summary>
        /// <para>Need call "UpdateIndex(int)" function and need do something after updatd</para>
        /// </summary>
        public UnityEngine.Events.UnityEvent OnUpdatedState {
            get {return m_OnUpdatedSprite;}
        }

        public bool isUpdating {
            get { return _updating;}
        }

        public int curIndex {
            get { return _index;}
        }
        #endregion

        #region MonoBehaviour
        /// <summary>
        /// Only sets the index, so curIndex reports defaultIndex even before any UpdateIndex;
        /// nothing is loaded here.
        /// </summary>
        private void Awake() {
            _index = defaultIndex;
            _resetting = false;
        }
        #endregion

        #region Inner function
        /// <summary>
        /// Because UpdateIndex calls this right after starting an asynchronous load, the stored
        /// show flag is the state before the callback changes visibility.
        /// </summary>
        private void KeepInfo() {
            Debug.LogFormat("[{0}]\t UpdateIndex : {1}", name, _index);
            if (ModelInfo.ITEMKEY.NONE != keyIndex) {
                ModelInfo.Instance.SetInfo(keyIndex, _index);
                Debug.LogWarningFormat("[{0}]\t KeepIndex : {1}", name, _index);
            }

            if (ModelInfo.ITEMKEY.NONE != keyShow) {
                ModelInfo.Instance.SetInfo(keyShow, gameObject.activeSelf);
                Debug.LogWarningFormat("[{0}]\t KeepShow : {1}", name, gameObject.activeSelf);
            }
        }

        /// <summary>
        /// With imageFormat "icons/hat_{0}" and index 3, the URL requested is "icons/hat_3".
        /// </summary>
        private void SetSprite(int index) {
            if (string.IsNullOrEmpty(imageFormat)) {
                _updating = false;
                return;
            }

            // Only limits clone creation; without a template the child count does not matter.
            if (null != template && transform.childCount > SUB_NODE_MAX_COUNT) {    //subnode
                Debug.LogWarning("Too many sub node!");
                _updating = false;
                return;
            }
            /*****************************************************************************************************
            //load the sprite async
            *****************************************************************************************************/
            string url = string.Format(imageFormat, index);         //get the url
            // Stored before the load starts so a later request overwrites it and earlier callbacks
            // can tell they are stale.
            _url = url;
            AssetKit.Instance.StartCoroutine(AssetKit.LoadSpriteAsync(url, sprite => {
                // this == null uses Unity's overloaded equality, which is true once the component
                // is destroyed. With a template the staleness check is skipped, so every completed
                // load adds its own clone.
                if (this == null || (null == template && url != _url)) {     //destroyed, or a later index is loading
                    return;
                }
                Debug.LogFormat("[{0}]\t UpdateImage : {1}", this.name, url);
                SpriteRenderer sr = null;
                UnityEngine.UI.Image img = null;
                if (null != template) {      //clone the template
                    // The clone sits at this node's local origin with unit scale, and its world
                    // rotation is identity rather than the parent's.
                    GameObject clone = GameObject.Instantiate(template);
                    clone.tag = SUB_TARGET_NODE;
                    clone.transform.SetParent(this.transform);
                    clone.transform.localPosition = Vector3.zero;
                    clone.transform.rotation = Quaternion.identity;
                    clone.transform.localScale = Vector3.one;

                    // A clone with a SpriteRenderer is treated as 3D; otherwise its Image is used,
                    // and any UGUIDrag on it drags relative to this node.
                    sr = clone.GetComponent<SpriteRenderer>();      //SpriteRenderer.//3D UI
                    if (null == sr) {
                        img = clone.GetComponent<UnityEngine.UI.Image>();   // UGUI.Sprite
                        UGUIDrag drag = clone.GetComponent<UGUIDrag>();
                        if (drag) {
                            drag.dragingParentNode = this.transform;
                        }
                    }
                } else {    //the sub node always rely on self node
                    sr = this.GetComponent<SpriteRenderer>();  //Sprites
                }

                // A null sprite hides this node; a loaded one goes on the clone's renderer or
                // Image, falling back to this object's Image when neither is found.
                if(null != sprite) {
                    if (null == sr) {
                        if (null == img) {
                            img = this.GetComponent<UnityEngine.UI.Image>();       //UGUI
                        } 

                        if(img) {
                            img.sprite = sprite;
                            // Resizes the Image to the sprite's pixel size, so layout follows the
                            // loaded art.
                            img.SetNativeSize();
                        }
                    } else {
                        sr.sprite = sprite;
                    }

                    if(this._resetting) {       //ignore the parents node's state
                        this.UpdateShow(defaultShow);
                    } else {
                        this.UpdateShow(true);
                    }
                } else {
                    this.UpdateShow(false);     //set the node none
                }

                // Both flags are cleared only here or in SetSprite's early returns, so isUpdating
                // stays true while a load is pending.
                this._resetting = false;
                this._updating = false;
                this.OnUpdatedState.Invoke();       //dispatch event
            }));

            /*****************************************************************************************************
            //Handle the binding node
            *****************************************************************************************************/
            foreach(TargetNodeBinding item in bindingNodes) {
                // Bindings start their own loads now, alongside this node's load, so they may
                // finish in either order.
                item.UpdateIndex(index);
            }
        }

        private void SetScratch(int index) {
        }
        #endregion

        #region Public function
        /// <summary>
        /// Index and busy flag are set before dispatching, so curIndex and isUpdating already
        /// reflect the request when KeepInfo runs at the end.
        /// </summary>
        public void UpdateIndex(int index) {
            _index = index;         //reset the index
            _updating = true;           //start to update
            if (isScratch) {
                SetScratch(index);
            } else {
                SetSprite(index);
            }
            this.KeepInfo();
        }

        /// <summary>
        /// The AssetKit coroutine runs on AssetKit's instance, so deactivating this object does not
        /// stop a pending load.
        /// </summary>
        public void UpdateShow(bool visible) {
            if (this.gameObject.activeSelf != visible) {
                this.gameObject.SetActive(visible);
            }
        }

        /// <summary>
        /// Walks children from last to first so each destruction leaves the indices still to be
        /// visited unchanged; DestroyImmediate removes the child at once.
        /// </summary>
        private void RemoveSubNode() {
            for (int i = transform.childCount - 1; i >= 0; i--) {
                Transform clone = transform.GetChild(i);

                if(clone.tag == SUB_TARGET_NODE) {
                    GameObject.DestroyImmediate(transform.GetChild(i).gameObject, false);
                    if (removeSubNodeOneByOne) {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Without a template, the reset goes through UpdateIndex, and the reload callback
        /// reapplies defaultShow because _resetting is set. With a template no load starts: the
        /// index is stored and only clones are removed.
        /// </summary>
        public void ResetState() {
            _resetting = true;


            if (null == template) {
                UpdateShow(defaultShow);
                UpdateIndex(defaultIndex);
            } else {
                _resetting = false;
                _index = defaultIndex;
                this.KeepInfo();

                if (!removeSubNodeOneByOne) {
                    UpdateShow(defaultShow);
                } else {
                    // Checked before RemoveSubNode runs, so a node still holding clones keeps its
                    // visibility even if this call removes the last one.
                    if (this.transform.childCount == 0) {
                        UpdateShow(defaultShow);
                    }
                }
            }

            // Runs in both branches, so tagged children are removed even when no template is set.
            RemoveSubNode();
            OnResetState.Invoke();
            Debug.LogFormat("[{0}] reset state.",gameObject.name);
        }
        #endregion
    }
}
