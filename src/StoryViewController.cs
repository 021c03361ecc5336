/*
 * Plays a four-page narrated story and then loads the map scene. OnEnter starts a chain of page
 * coroutines. Each one shows its page through ShowPage, animates a Spine character or ActionKits,
 * types captions with matching narration audio, then starts the next page. A separate timer
 * reveals the skip button after 3 seconds. pageIndex, page, player and curEffectPath are shared by
 * the chain, StopPage and OnClickSkip, which aborts the current page and jumps to the next.
 * OnStoryDone stores a finished flag, and on later runs that flag enables skipping.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GalneTor;
using DG.Tweening;
using UnityEngine.UI;
using Spine.Unity;

public class StoryViewController : BaseView
{
    private StoryManager Manager;

    [Space]
    public GameObject[] pages;
    public SkeletonAnimation[] players;

    public LabelKit label;
    public GameObject labelPanel;

    public Image btnSkip;

    public ActionKit kitPlayer;
    public ActionKit kitAmanda;

    /// <summary>
    /// Stays -1 until the first page starts. OnClickSkip reads it to choose the next page, so -1
    /// falls to the default case and a skip does nothing.
    /// </summary>
    private int pageIndex = -1;
    private GameObject page;
    private SkeletonAnimation player;

    /// <summary>
    /// Makes OnStoryDone load the next scene only once, even if both the normal flow and a skip
    /// reach it.
    /// </summary>
    bool done = false;

    bool canShowSkip = false;

    private const string FINISHSTORY = "FINISHSTORY";

    /// <summary>
    /// The narration path last passed to PlayEffect, kept so StopPage can stop exactly that track
    /// when a page is skipped.
    /// </summary>
    string curEffectPath = null;

    private void Start()
    {
        Manager = StoryManager.Instance;

        // Skipping is allowed once the unlocked map level is above 1, or when the story was
        // finished before (OnStoryDone stores 1 under this key).
        if (UnlockManager.instance.GetUnlockMapLevel() > 1)
            canShowSkip = true;
        else
        {
            if (GameData.SharedData.ContainsKey(FINISHSTORY))
                {
                    int value = (int)GameData.SharedData[FINISHSTORY];
                    canShowSkip = value == 1 ? true : false;
                }
        }
   

        // Hidden until ShowSkip runs; ShowSkip keeps it hidden if skipping is not allowed.
        btnSkip.gameObject.SetActive(false);
    }

    public void OnEnter()
    {
        StartCoroutine(StartStory());
    }

    public void OnExit()
    {

    }

    /// <summary>
    /// Hides the previously shown page. An index at or past pages.Length only hides that page and
    /// leaves page and player unchanged. players needs an entry for every page index.
    /// </summary>
    void ShowPage(int index)
    {
        if (null != page)
            page.SetActive(false);

        if (index < pages.Length)
        {
            page = pages[index];
            page.SetActive(true);

            player = players[index];

            label.Clear();
        }

    }

    IEnumerator StartStory()
    {
        yield return new WaitForEndOfFrame();

        // The page chain and the skip timer run side by side as separate coroutines.
        StartCoroutine(ShowPageFirst());

        StartCoroutine(StartShowSkip());
    }

    void PlayEffect(string effect)
    {
        curEffectPath = effect;
        AudioManager.Instance.PlayMusic(effect);
    }

    IEnumerator ShowPageFirst()
    {
        pageIndex = 0;
        ShowPage(pageIndex);

        // The slide is split into halves: with an action duration of 1 s, the intro animation
        // starts at 0.5 s and the caption panel opens at 1 s.
        var action = player.GetComponent<ActionKit>();
        action.MoveIn(0);
        yield return new WaitForSeconds(action.duration / 2);

        player.state.SetAnimation(0, "01", false);
        // When the one-shot intro animation completes, the handler switches track 0 to a looping
        // animation.
        player.state.Complete += delegate(Spine.TrackEntry entry)
        {
            player.state.SetAnimation(0, "2", true);
        };

        yield return new WaitForSeconds(action.duration / 2);

        labelPanel.SetActive(true);

        //text 1
        PlayEffect("story/1");
        label.DOText("It’s Riley’s senior year in highschool.", 2f);
        yield return new WaitForSeconds(label.duration);

        yield return new WaitForSeconds(1f);

        labelPanel.SetActive(false);

        // Slides the character out and waits its full duration before the next page replaces the
        // view.
        action.MoveOut(0);
        yield return new WaitForSeconds(action.duration);

        // Each page starts the next one only at its very end, so just one page coroutine runs at a
        // time.
        StartCoroutine(ShowPageSecond());
    }

    IEnumerator ShowPageSecond()
    {
        pageIndex = 1;
        ShowPage(pageIndex);

        yield return new WaitForSeconds(0.5f);

        // A TimeScale of 0.8 plays this page's animation at 80% speed.
        player.state.TimeScale = 0.8f;
        player.state.SetAnimation(0, "animation", false);
        player.state.Complete += delegate(Spine.TrackEntry entry)
        {
        };

        yield return new WaitForSeconds(1f);

        labelPanel.SetActive(true);

        yield return new WaitForSeconds(0.5f);

        //text 1
        PlayEffect("story/2");
        label.DOText("During summer vacation, she got an intern job at Teen Vogue,", 3);
        yield return new WaitForSeconds(label.duration);

        //text 2
        PlayEffect("story/3");
        label.DOText("which is a huge thing for her since it’s always been her dream to work in the fashion industry.", 4);
        yield return new WaitForSeconds(label.duration);

        yield return new WaitForSeconds(1f);

        StartCoroutine(ShowPageThird());
    }

    IEnumerator ShowPageThird()
    {
        pageIndex = 2;
        ShowPage(pageIndex);

        yield return new WaitForSeconds(0.5f);

        labelPanel.SetActive(true);

        yield return new WaitForSeconds(1f);

        // Both ActionKits slide in at once while the captions start typing.
        kitPlayer.MoveIn(0);
        kitAmanda.MoveIn(0);

        //text 1
        PlayEffect("story/4");
        label.DOText("She worked hard and got recognized by the chief editor of the magazine,", 4);
        yield return new WaitForSeconds(label.duration);

        //text 2
        PlayEffect("story/5");
        label.DOText("the bag she designed even got chosen to be in the magazine.", 3);
        yield return new WaitForSeconds(label.duration);

        yield return new WaitForSeconds(1f);

        StartCoroutine(ShowPageFourth());
    }

    IEnumerator ShowPageFourth()
    {
        pageIndex = 3;
        ShowPage(pageIndex);

        yield return new WaitForEndOfFrame();

        yield return new WaitForSeconds(0.5f);

        labelPanel.SetActive(true);

        //text 1
        PlayEffect("story/6");
        label.DOText("Her hard work got her the invitation to the fashion party,", 3);
        yield return new WaitForSeconds(label.duration);

        //text 2
        PlayEffect("story/7");
        label.DOText("where she meets a handsome designer assistant Farkle, and he asked Riley out!", 5);
        yield return new WaitForSeconds(label.duration);

        yield return new WaitForSeconds(1f);

        // The last page ends the story rather than starting another page.
        StartCoroutine(OnStoryDone());
    }

    IEnumerator StartShowSkip()
    {
        yield return new WaitForSeconds(3f);

        ShowSkip();
    }

    /// <summary>
    /// Scales the button up from zero over 0.5 s with clicks disabled. Then it pulses between scale
    /// 1 and 1.2 forever, with clicks enabled, so a click cannot land mid-appearance.
    /// </summary>
    void ShowSkip()
    {
        if (canShowSkip == false)
            return;

        btnSkip.gameObject.SetActive(true);

        btnSkip.DOKill();
        btnSkip.raycastTarget = false;
        btnSkip.transform.localScale = Vector3.zero;
        btnSkip.transform.DOScale(1f, 0.5f).SetEase(Ease.Linear).OnComplete(() =>
        {
            btnSkip.transform.DOScale(1.2f, 0.5f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo); ;
            btnSkip.raycastTarget = true;
        });
    }

    /// <summary>
    /// Kills the label's typing tween, hides the caption panel and stops the current narration,
    /// leaving no half-typed text or overlapping audio.
    /// </summary>
    void StopPage()
    {
        label.DOKill();
        labelPanel.SetActive(false);

        if (string.IsNullOrEmpty(curEffectPath) == false)
        {
            AudioManager.Instance.StopMusicByPath(curEffectPath);
            curEffectPath = null;
        }
    }

    public void OnClickSkip()
    {
        // Stops the running page chain before starting the next page, so two pages never run
        // together. The button's pulse is a tween and keeps going.
        StopAllCoroutines();
        StopPage();

        // A skip always moves one page forward; on page 3 it ends the story.
        switch (pageIndex)
        {
            case 0:
                StartCoroutine(ShowPageSecond());
                break;
            case 1:
                StartCoroutine(ShowPageThird());
                break;
            case 2:
                StartCoroutine(ShowPageFourth());
                break;
            case 3:
                StartCoroutine(OnStoryDone());
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Called when story done
    /// </summary>
    /// <returns></returns>
    IEnumerator OnStoryDone()
    {
        // Skip and the normal flow can both arrive here; the done flag lets only the first
        // continue.
        if (done)
            yield break;

        done = true;
        yield return new WaitForEndOfFrame();

        // Sets the flag that lets Start allow skipping on later visits.
        GameData.SharedData[FINISHSTORY] = 1;
        string nextScene = "SceneMap";
        float delay = 0f;
        Loading.Create(nextScene, delay);
    }
}
