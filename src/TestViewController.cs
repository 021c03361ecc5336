/*
 * Test view controller for a scene. Start caches the TestManager references and hooks Spine
 * logging. Keys A and B layer animations on extra tracks. OnClick and LateUpdate together paint
 * mouse strokes into a RenderTexturePainter. StartViewAnim types four captions in turn with audio.
 * OnDotweenPath drops a named marker under pathHeart at the path object's current position.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Spine.Unity;
using UnityEngine.UI;

public class TestViewController : BaseView
{
    private TestManager Manager = null;
    private TestUIController uiController = null;
    private TestViewController viewController = null;

    [Space]
    public RenderTexturePainter painter;

    public DOTweenPath path;
    public UnityEngine.UI.Text texView;
    public Transform pathHeart;

    #region MOVE TEST
    //-------------MOVE TESTS------------
    [Space]
    [Header("MOVE TEST")]
    public Image picture;
    public GameObject head;

    [Space]
    public SkeletonAnimation anim;
    //----------------------------------
    #endregion

    bool isDrawing = false;

    /// <summary>
    /// Running Start as a coroutine lets it set the animations, wait for the end of the frame, and
    /// only then subscribe the Start and Complete logging handlers.
    /// </summary>
    IEnumerator Start()
    {
        Manager = TestManager.Instance;
        uiController = Manager.uiController;
        viewController = Manager.viewController;

        anim.state.SetAnimation(0, "huxidonghua", true);
        anim.AnimationName = "1";
        yield return new WaitForEndOfFrame();

     
        // These handlers log every animation start and completion on any track of this skeleton.
        anim.state.Start += delegate(Spine.TrackEntry trackEntry){ Debug.Log(string.Format("track {0} started a new animation.", trackEntry.trackIndex)); };
        anim.state.Complete += delegate(Spine.TrackEntry trackEntry){ Debug.LogFormat("track {0} An animation ended!", trackEntry.trackIndex); };
    }

    public void OnEnter()
    {
        // Tweens the picture's world position to the head object's position over 1 second.
        picture.rectTransform.DOMove(head.transform.position, 1f);
    }

    public void OnExit()
    {

    }

    void Update()
    {

        // A and B play the same animation once on tracks 1 and 2, layered above the looping track
        // 0.
        if (Input.GetKeyDown(KeyCode.A))
        {
            anim.state.SetAnimation(1, "0", false);
        }


        if (Input.GetKeyDown(KeyCode.B))
        {
            anim.state.SetAnimation(2, "0", false);
        }
    }

    /// <summary>
    /// While the left button is held after OnClick, each frame paints at the mouse position. On the
    /// release frame GetMouseButton is false, so the else branch clears the flag and calls EndDraw.
    /// </summary>
    void LateUpdate()
    {
        if(Input.GetMouseButton(0)&&isDrawing)
        {
             Debug.Log("aaaaaaa");
            painter.Drawing(Input.mousePosition);
        }
        else if(Input.GetMouseButtonUp(0))
        { 
            isDrawing = false;
            painter.EndDraw();
            Debug.Log("bbbbb");
        }
    }

    /// <summary>
    /// Starts a stroke and paints its first point at once; LateUpdate continues it.
    /// </summary>
    public void OnClick()
    {
        isDrawing = true;
         Debug.Log("aaaaaaa" + Input.mousePosition);
        painter.Drawing(Input.mousePosition);
    }

    /// <summary>
    /// Clears the flag without calling EndDraw; releasing the mouse in LateUpdate calls EndDraw.
    /// </summary>
    public void OnEnd()
    {
        isDrawing = false;
        Debug.Log("bbbbb" + Input.mousePosition);
    }


    public void StartStepIn()
    {
        StartCoroutine(StartViewAnim());
    }

    /// <summary>
    /// After 3 s it shows four captions. For each one it starts the typing audio, plays that line's
    /// clip, types the text over 2.2 s, and stops the typing audio when the tween completes. It
    /// then pauses 0.5 s. Total: 3 + 4 × (2.2 + 0.5) = 13.8 s.
    /// </summary>
    IEnumerator StartViewAnim()
    {
        yield return new WaitForSeconds(3.0f);

        texView.text = string.Empty;

        texView.DOKill();

        string textEffect = "UI/Type";

        string content = "Will Riley go out with Farkle?";
        float duration = 2.2f;
        string effect = "lv7/1";
        AudioManager.Instance.PlayMusic(textEffect, 0.5f, true);
        AudioManager.Instance.PlaySoundEffect (effect);
        // WaitForCompletion suspends the coroutine until the typing tween finishes.
        yield return texView.DOText(content, duration).OnComplete (()=>{ 
            AudioManager.Instance.StopMusicByPath(textEffect);
        }).WaitForCompletion ();

        yield return new WaitForSeconds (0.5f);
        // Kills any tween left on the text before the next caption clears it.
        texView.DOKill ();

        texView.text = string.Empty;

        content = "What will happen between Riley & Lucas?";
        duration = 2.2f;
        effect = "lv7/2";
        AudioManager.Instance.PlayMusic(textEffect, 0.5f, true);
        AudioManager.Instance.PlaySoundEffect (effect);
        yield return texView.DOText(content, duration).OnComplete (()=>{ 
             AudioManager.Instance.StopMusicByPath(textEffect);
        }).WaitForCompletion (); 
        yield return new WaitForSeconds (0.5f);
        texView.DOKill ();

        texView.text = string.Empty;

        content = "Will Riley’s internship go well?";
        duration = 2.2f;
        effect = "lv7/3";
        AudioManager.Instance.PlayMusic(textEffect, 0.5f, true);
        AudioManager.Instance.PlaySoundEffect (effect);
        yield return texView.DOText(content, duration).OnComplete (()=>{ 
             AudioManager.Instance.StopMusicByPath(textEffect);
        }).WaitForCompletion (); 
        yield return new WaitForSeconds (0.5f);
        texView.DOKill ();

        texView.text = string.Empty;

        content = "Stay tuned to our next app.";
        duration = 2.2f;
        effect = "lv7/4";
        AudioManager.Instance.PlayMusic(textEffect, 0.5f, true);
        AudioManager.Instance.PlaySoundEffect (effect);
        yield return  texView.DOText(content, duration).OnComplete (()=>{ 
             AudioManager.Instance.StopMusicByPath(textEffect);
        }).WaitForCompletion (); 
        yield return new WaitForSeconds (0.5f);
        texView.DOKill ();
        yield return 0;
    }

    /// <summary>
    /// Counter used to name markers h1, h2 and so on; it only increases.
    /// </summary>
    int index = 0;

    public void OnDotweenPath()
    {
        ++index;
        // Before parenting, the object is at the root, so its local values are world values.
        GameObject gameObj = new GameObject("h" + index);
        gameObj.transform.position = path.transform.position;
        gameObj.transform.localRotation = Quaternion.identity;
        gameObj.transform.localScale = Vector3.one;

        // SetParent with one argument keeps the world position, so the marker stays where the path
        // object was at the call.
        gameObj.transform.SetParent(pathHeart);

        Debug.Log("aaaaa , " + path.transform.position + path.transform.localPosition);

    }
}
