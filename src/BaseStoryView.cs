/*
 * Base class for a story view that plays a fixed chain of steps, FIRST to LAST, as coroutines and
 * can pause on a two-answer question. StartAnim runs OnPreStartAnim, waits one frame end, then
 * dispatches on nextStep. Each step starts its OnStartAnim coroutine, whose default calls the
 * matching FinishAnim; that advances nextStep and starts OnFinishAnim, whose default starts the
 * next step. After LAST, nextStep becomes MAX and FinishStory runs. ShowQuestion, OnClickAnswer
 * and SetAnswerAnimable share the choice and choiceIndex fields to wait for a click and learn
 * which answer was picked.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GalneTor;

public abstract class BaseStoryView : BaseView
{
    public abstract void OnEnter();
    public abstract void OnExit();

    [System.Serializable]
    public enum EStoryStep
    {
        NONE = 0,
        FIRST = 1,
        SECOND = 2,
        THIRD = 3,
        FOURTH = 4,
        LAST = 5,
        MAX = 6,
    }

    [Space]
    public EStoryStep nextStep;

    [Space]
    public GameObject storyPanel;

    [Space]
    public ActionKit kitTitle;
    public ActionKit kitQA;
    public ActionKit kitQB;
    public ActionKit kitHandTips;

    /// <summary>
    /// Added to kitQA's world position in ShowQuestion, so by default the hand tip sits 1.5 units
    /// to the right of answer A.
    /// </summary>
    protected Vector2 offsetHandTips = new Vector2(1.5f, 0f);

    protected string 
        text, 
        effect;
    protected float duration;

    /// <summary>
    /// Outside isEdior the serialized nextStep is reset to FIRST, so an inspector value only takes
    /// effect when isEdior is true; the panel also starts hidden.
    /// </summary>
    protected virtual void Awake() 
    {
        if (!GameKit.isEdior)
        {
            nextStep = EStoryStep.FIRST;
        }

        if (null != storyPanel) {
            storyPanel.SetActive(false);
        }
    }

    public virtual void Init()
    {

    }


    /// <summary>
    /// NONE and MAX both go straight to FinishStory, and any other value resumes the chain mid-way:
    /// starting at THIRD runs THIRD, FOURTH and LAST, then finishes.
    /// </summary>
    protected IEnumerator StartAnim()
    {
        yield return StartCoroutine(OnPreStartAnim());
        yield return new WaitForEndOfFrame();

        switch (nextStep)
        {
            case EStoryStep.NONE: FinishStory(); break;
            case EStoryStep.FIRST: StartAnimFirst(); break;
            case EStoryStep.SECOND: StartAnimSecond(); break;
            case EStoryStep.THIRD: StartAnimThird(); break;
            case EStoryStep.FOURTH: StartAnimFourth(); break;
            case EStoryStep.LAST: StartAnimLast(); break;
            case EStoryStep.MAX: FinishStory(); break;
        }
    }

    /// <summary>
    /// Does nothing when kitHandTips is unassigned; otherwise activates it before starting its
    /// ScaleLoop.
    /// </summary>
    protected void ScaleHandTips()
    {
        if (null == kitHandTips)
            return;
        kitHandTips.SetActive(true);
        kitHandTips.ScaleLoop(1f, 1.5f, 0.5f, 0.8f);
    }

    /// <summary>
    /// True while the answers are locked; set by SetAnswerAnimable and polled by ShowQuestion's
    /// WaitUntil, so a click releases that wait.
    /// </summary>
    private bool choice;
    /// <summary>
    /// 1 for answer A, 2 for answer B, and reset to 0 once ShowQuestion has played the answer's
    /// effect.
    /// </summary>
    private int choiceIndex;
    /// <summary>
    /// The choice guard ignores a second click. Locking the answers sets choice to true, which
    /// releases ShowQuestion. Any index other than 1 is treated as B. The picked answer is tinted
    /// yellow, the other is reset to white and moved out. The callback runs during the click,
    /// before ShowQuestion resumes past its wait.
    /// </summary>
    private void OnClickAnswer(int index, System.Action<int> callback)
    {
        if (choice)
            return;

        SetAnswerAnimable(false, null);
        
        if (null != kitHandTips)
            kitHandTips.SetActive(false);

        if (null != kitTitle && kitTitle.gameObject.activeSelf)
            kitTitle.ScaleOut(0, null);

        Color32 yellow = Singleton<Helper>.GetInstance().HexToColor("FFDB4FFF");
        if (1 == index)
        {
            kitQA.GetComponent<Image>().color = yellow;
            kitQB.GetComponent<Image>().color = new Color(1, 1, 1, 1);
            kitQB.MoveOut(0, null);
        }
        else
        {
            kitQB.GetComponent<Image>().color = yellow;
            kitQA.GetComponent<Image>().color = new Color(1, 1, 1, 1);
            kitQA.MoveOut(0, null);
        }
        choiceIndex = index;

        if (null != callback)
            callback(choiceIndex);
    }

    /// <summary>
    /// Both kitQA and kitQB must carry a UITouch. Listeners are cleared first so repeated questions
    /// do not stack handlers, and with enable false no click handler remains.
    /// </summary>
    private void SetAnswerAnimable(bool enable, System.Action<int> callback)
    {
        choice = !enable;
        UITouch answerA = kitQA.GetComponent<UITouch>();
        UITouch answerB = kitQB.GetComponent<UITouch>();

        answerA.animable = enable;
        answerB.animable = enable;

        answerA.onTouchClick.RemoveAllListeners();
        answerB.onTouchClick.RemoveAllListeners();

        if (enable)
        {
            answerA.onTouchClick.AddListener(() => { OnClickAnswer(1, callback); });
            answerB.onTouchClick.AddListener(() => { OnClickAnswer(2, callback); });
        }
    }

    /// <summary>
    /// kitQA and kitQB each need a LabelKit on their first child. The title is shown only when
    /// kitTitle is set and textTitle is not empty. A moves in, B follows 0.25 s later, and the
    /// extra wait makes the total since A started equal kitQA.duration: with 0.8, it waits 0.25 +
    /// 0.25 + 0.3.
    /// </summary>
    protected IEnumerator ShowQuestion(
        string textTitle,
        string textA,
        string textB,
        string effectA,
        string effectB,
        float durationA,
        float durationB,
        System.Action<int> callback)
    {
        SetAnswerAnimable(true, callback);

        LabelKit ta = kitQA.transform.GetChild(0).GetComponent<LabelKit>();
        LabelKit tb = kitQB.transform.GetChild(0).GetComponent<LabelKit>();

        ta.text = textA;
        tb.text = textB;

        if (null != kitTitle && !string.IsNullOrEmpty(textTitle))
        {
            LabelKit title = kitTitle.transform.GetChild(0).GetComponent<LabelKit>();
            title.text = textTitle;
            kitTitle.ScaleIn(0, null);
            yield return new WaitForSeconds(kitTitle.duration);
            kitTitle.ScaleLoop(1f, 1.05f, 0.5f, 0.5f);
        }
        kitQA.MoveIn(0, null);
        yield return new WaitForSeconds(0.25f);
        kitQB.MoveIn(0, null);
        yield return new WaitForSeconds(0.25f);

        float t = kitQA.duration - 0.5f;
        if (t > 0)
        {
            yield return new WaitForSeconds(t);
        }

        if (null != kitHandTips)
        {
            Vector3 pos = kitQA.transform.position;
            pos.x += offsetHandTips.x;
            pos.y += offsetHandTips.y;

            kitHandTips.transform.position = pos;
            ScaleHandTips();
        }

        // Resumes only after OnClickAnswer has locked the answers.
        yield return new WaitUntil(() => { return choice; });

        yield return new WaitForSeconds(0.1f);

        // Plays the chosen answer's effect and waits its duration before moving that answer out;
        // the other answer was already moved out on click.
        if (choiceIndex == 1)
        {
            AudioManager.Instance.PlaySoundEffect(effectA, 1f, 0f);
            yield return new WaitForSeconds(durationA);
            kitQA.MoveOut(0, null);
        }
        else
        {
            AudioManager.Instance.PlaySoundEffect(effectB, 1f, 0f);
            yield return new WaitForSeconds(durationB);
            kitQB.MoveOut(0, null);
        }
        choiceIndex = 0;
        kitQA.GetComponent<Image>().color = new Color(1, 1, 1, 1);
        kitQB.GetComponent<Image>().color = new Color(1, 1, 1, 1);

        yield return new WaitForSeconds(0.5f);
    }

    /// <summary>
    /// Default waits zero seconds; an override runs before StartAnim dispatches on nextStep.
    /// </summary>
    protected virtual IEnumerator OnPreStartAnim() { yield return new WaitForSeconds(0f); }
  
    private void StartAnimFirst() { StartCoroutine(OnStartAnimFirst()); }
    /// <summary>
    /// An override must end by calling FinishAnimFirst, or nextStep never advances and the chain
    /// stops here.
    /// </summary>
    protected virtual IEnumerator OnStartAnimFirst()
    {
        Debug.Log("ON START: " + nextStep);
        yield return new WaitForSeconds(0f);
        FinishAnimFirst();
    }

    /// <summary>
    /// nextStep is advanced before OnFinishAnimFirst starts, so that coroutine logs nextStep - 1 to
    /// name the step just finished.
    /// </summary>
    protected void FinishAnimFirst() {
        Debug.Log("FINISH: " + nextStep);
        nextStep = EStoryStep.SECOND;
        StartCoroutine(OnFinishAnimFirst());
    }

    /// <summary>
    /// StartAnimSecond is private, so an override can continue by yielding the base coroutine or by
    /// running StartAnim, which dispatches on the SECOND already stored in nextStep.
    /// </summary>
    protected virtual IEnumerator OnFinishAnimFirst() {
        Debug.Log("ON FINISH: " + (nextStep - 1));
        yield return new WaitForSeconds(0f);
        StartAnimSecond();
    }


    private void StartAnimSecond() { StartCoroutine(OnStartAnimSecond()); }
    protected virtual IEnumerator OnStartAnimSecond() {
        Debug.Log("ON START: " + nextStep);
        yield return new WaitForSeconds(0f);
        FinishAnimSecond();
    }

    /// <summary>
    /// Same pattern as FinishAnimFirst, moving SECOND to THIRD.
    /// </summary>
    protected void FinishAnimSecond() {
        Debug.Log("FINISH: " + nextStep);
        nextStep = EStoryStep.THIRD;
        StartCoroutine(OnFinishAnimSecond());
    }

    protected virtual IEnumerator OnFinishAnimSecond() {
        Debug.Log("ON FINISH: " + (nextStep - 1));
        yield return new WaitForSeconds(0f);
        StartAnimThird();
    }


    private void StartAnimThird() { StartCoroutine(OnStartAnimThird()); }
    protected virtual IEnumerator OnStartAnimThird() {
        Debug.Log("ON START: " + nextStep);
        yield return new WaitForSeconds(0f);
        FinishAnimThird();
    }

    /// <summary>
    /// Same pattern, moving THIRD to FOURTH.
    /// </summary>
    protected void FinishAnimThird() {
        Debug.Log("FINISH: " + nextStep);
        nextStep = EStoryStep.FOURTH;
        StartCoroutine(OnFinishAnimThird());
    }

    protected virtual IEnumerator OnFinishAnimThird() {
        Debug.Log("ON FINISH: " + (nextStep - 1));
        yield return new WaitForSeconds(0f);
        StartAnimFourth();
    }


    private void StartAnimFourth() { StartCoroutine(OnStartAnimFourth()); }
    protected virtual IEnumerator OnStartAnimFourth() {
        Debug.Log("ON START: " + nextStep);

        yield return new WaitForSeconds(0f);
        FinishAnimFourth();
    }

    /// <summary>
    /// Same pattern, moving FOURTH to LAST.
    /// </summary>
    protected void FinishAnimFourth() {
        Debug.Log("FINISH: " + nextStep);
        nextStep = EStoryStep.LAST;
        StartCoroutine(OnFinishAnimFourth());
    }

    protected virtual IEnumerator OnFinishAnimFourth() {
        Debug.Log("ON FINISH: " + (nextStep - 1));
        yield return new WaitForSeconds(0f);
        StartAnimLast();
    }


    private void StartAnimLast() { StartCoroutine(OnStartAnimLast()); }
    protected virtual IEnumerator OnStartAnimLast() {
        Debug.Log("ON START: " + nextStep);
        yield return new WaitForSeconds(0f);
        FinishAnimLast();
    }

    /// <summary>
    /// Setting MAX means any later StartAnim goes directly to FinishStory.
    /// </summary>
    protected void FinishAnimLast() {
        Debug.Log("FINISH: " + nextStep);
        nextStep = EStoryStep.MAX;
        StartCoroutine(OnFinishAnimLast());
    }

    protected virtual IEnumerator OnFinishAnimLast() {
        Debug.Log("ON FINISH: " + (nextStep - 1));
        yield return new WaitForSeconds(0f);
        FinishStory();
    }


    /// <summary>
    /// Reached from NONE, from MAX, or after the last step; it leaves nextStep as it is.
    /// </summary>
    protected void FinishStory() {
        Debug.Log("NEXT START STEP: " + nextStep);
        StartCoroutine(OnFinishStory());
    }

    /// <summary>
    /// Default only logs; subclasses override it to act when the story ends.
    /// </summary>
    protected virtual IEnumerator OnFinishStory() {
        Debug.Log("ON FINISH STORY : nextStep = [" + nextStep + "]");
        yield return new WaitForSeconds(0f);
    }
}
