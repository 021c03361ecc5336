/*
 * Runs a five-match voting game in which each match spawns a left and a right item, waits for a
 * vote, then gives both sides complementary random percentages. StartMatchPK resets the state
 * through OnNextPlay, and OnNextMatch spawns the pair. Each item's vote event reaches OnClickVote,
 * which stores a clone of the voted item in listPKItem and starts OnMatchPK. OnMatchLogic then
 * scores the match, lights that match's toggle and either spawns the next pair or, after the fifth
 * match, sets matchDone so the manager is told. The static playIndex counts plays and picks the
 * scoring rule.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GalneTor;

public class MatchPKLayer : MonoBehaviour
{
    public Transform panelLeft;
    public Transform panelRight;

    public Toggle itemFinish;
    public Toggle[] itemPass;

    /// <summary>
    /// Static, so it is shared by every instance and keeps counting across plays; play 1 and play 2
    /// use biased scoring, and any later play uses uniform scoring.
    /// </summary>
    private static int playIndex = 0;
    private bool matchDone;
    private int matchIndex;

    private MatchPKItem itemLeft;
    private MatchPKItem itemRight;

    public List<MatchPKItem> listPKItem = new List<MatchPKItem>();

    void Start()
    {
        
    }

    public void StartMatchPK()
    {
        StartCoroutine(OnStartMatchPK());
    }

    IEnumerator OnStartMatchPK()
    {
        // A zero-second wait makes the reset run on a later frame instead of inside the caller.
        yield return new WaitForSeconds(0f);

        OnNextPlay();
    }

    private void OnNextPlay()
    {
        playIndex++;
        itemFinish.isOn = false;

        for (int i = 0; i < itemPass.Length; i++)
        {
            ToggleItem(i, false);
        }
        
        listPKItem.Clear();
        // Starts at 0 so that OnNextMatch raises it to 1, and OnMatchLogic then lights
        // itemPass[matchIndex - 1], which is itemPass[0] for the first match.
        matchIndex = 0;
        matchDone = false;

        OnNextMatch();
    }

    private void OnNextMatch()
    {
        matchIndex++;
        ShowNextMatchPanel();
    }

    private void ToggleItem(int index, bool isOn = true)
    {
        // Indices past the end of itemPass are ignored, so there can be fewer toggles than
        // matches.
        if (index > itemPass.Length - 1) {
            return;
        }

        itemPass[index].isOn = isOn;
    }

    private void ShowNextMatchPanel()
    {
        // The previous pair is destroyed before the new pair is made, so each panel holds one
        // item.
        if (null != itemLeft) {
            GameObject.DestroyImmediate(itemLeft.gameObject);
        }
        if (null != itemRight) {
            GameObject.DestroyImmediate(itemRight.gameObject);
        }

        itemLeft = CreateMatchItem(true);
        itemRight = CreateMatchItem(false);
    }

    private MatchPKItem CreateMatchItem(bool isLeft)
    {
        Transform temp = Instantiate(Resources.Load<Transform>("MatchPKItem"));
        MatchPKItem item = temp.GetComponent<MatchPKItem>();
        item.ShowItem();
        item.IsLeft = isLeft;

        if (isLeft)
        {
            temp.SetParent(panelLeft);
        }
        else {
            temp.SetParent(panelRight);
        }

        // SetParent keeps the world position by default, so the local transform is reset to sit
        // the item at the panel origin.
        temp.localPosition = Vector3.zero;
        temp.localScale = Vector3.one;
        temp.localEulerAngles = Vector3.zero;

        item.OnClickVoteHandler += OnClickVote;

        return item;
    }

    IEnumerator OnMatchLogic()
    {
        yield return new WaitForSeconds(0f);

        ToggleItem(matchIndex - 1, true);

        OnPlayLogic();

        yield return new WaitForSeconds(1.5f);

        // After the fifth match the finish toggle and particle play, and matchDone is set only
        // after a further 1.5 s wait; earlier matches spawn the next pair instead.
        if (matchIndex == 5)
        {
            itemFinish.isOn = true;
            GamePageManager.PlayParticle(EGameParticle.QUANPINGSMALL, itemFinish.transform.position);
            yield return new WaitForSeconds(1.5f);
            matchDone = true;
        }
        else {
            OnNextMatch();
        }
    }

    private void OnPlayLogic()
    {
        // listPKItem already holds the clone just voted for. In play 1, once two entries are above
        // 50, the result comes from Random.Range(30, 50), which gives 30..49, so the voted side
        // loses.
        if (playIndex == 1)
        { 
            int countAbove50 = 0;
            foreach (MatchPKItem item in listPKItem)
            {
                if (item.Percent > 50)
                {
                    countAbove50 += 1;
                }
            }

            int result = 0;

            if (countAbove50 < 2)
            {
                // The integer Random.Range excludes its maximum, so this gives 30..69, and 50 is
                // moved to 51 so the match cannot tie.
                result = Random.Range(30, 70);
                if (result == 50)
                {
                    result = 51;
                }
            }
            else {
                result = Random.Range(30, 50);
            }

            MatchPKItem lastItem = listPKItem[listPKItem.Count - 1];
            // The result is saved on the stored clone so that later matches count it.
            lastItem.Percent = result;

            // The voted side gets the result and the other side gets the rest; for example, a vote
            // for the right side with a result of 62 gives left 38 and right 62.
            if (lastItem.IsLeft)
            {
                itemLeft.Percent = result;
                itemRight.Percent = 100 - result;
            }
            else {
                itemLeft.Percent = 100 - result;
                itemRight.Percent = result;
            }
        }
        else if (playIndex == 2)
        {
            int countAtMost50 = 0;
            foreach (MatchPKItem item in listPKItem)
            {
                if (item.Percent <= 50)
                {
                    countAtMost50 += 1;
                }
            }

            int result = 0;

            if (countAtMost50 < 2)
            {
                result = Random.Range(30, 70);
                if (result == 50)
                {
                    result = 51;
                }
            }
            else {
                // In play 2, once two entries are at or below 50, this gives 50..69, and a result
                // of 50 is a tie that plays no particle.
                result = Random.Range(50, 70);
            }

            MatchPKItem lastItem = listPKItem[listPKItem.Count - 1];
            lastItem.Percent = result;

            if (lastItem.IsLeft)
            {
                itemLeft.Percent = result;
                itemRight.Percent = 100 - result;
            }
            else {
                itemLeft.Percent = 100 - result;
                itemRight.Percent = result;
            }
        }
        else {
            int result = Random.Range(30, 70);

            MatchPKItem lastItem = listPKItem[listPKItem.Count - 1];
            lastItem.Percent = result;

            if (lastItem.IsLeft)
            {
                itemLeft.Percent = result;
                itemRight.Percent = 100 - result;
            }
            else {
                itemLeft.Percent = 100 - result;
                itemRight.Percent = result;
            }
        }

        MatchPKItem lastPKItem = listPKItem[listPKItem.Count - 1];
        // The particle plays on the voted side's on-screen item only when the voted side got more
        // than 50.
        if (lastPKItem.Percent > 50)
        {
            Vector3 pos = lastPKItem.IsLeft ? itemLeft.transform.position : itemRight.transform.position;
            GamePageManager.PlayParticle(EGameParticle.QUANPINGSMALL, pos);
        }
    }

    private void OnClickVote(MatchPKItem item)
    {
        // A clone is stored rather than the on-screen item, because ShowNextMatchPanel destroys
        // the on-screen items at the next match.
        GameObject obj = GameData.Instance.CloneObject(item.gameObject, ModelInfo.CLONE_MATCHPK_MODEL, false);
        MatchPKItem modelItem = obj.GetComponent<MatchPKItem>();
        modelItem.IsLeft = item.IsLeft;
        listPKItem.Add(modelItem);
        GameData.Instance.RemoveObject(ModelInfo.CLONE_MATCHPK_MODEL, false);

        // Stops the vote animation on both items and restores a scale of 1, so neither item stays
        // at a mid-animation size.
        itemLeft.kitVote.KillAction();
        itemRight.kitVote.KillAction();
        itemLeft.kitVote.transform.localScale = Vector3.one;
        itemRight.kitVote.transform.localScale = Vector3.one;

        StartCoroutine(OnMatchPK());
    }

    IEnumerator OnMatchPK()
    {
        yield return new WaitForSeconds(0f);

        // The block layer stays up for the whole scoring coroutine, including its waits.
        BlockLayer.Show("BlockLayer2");

        yield return StartCoroutine(OnMatchLogic());

        BlockLayer.Remove();

        // The manager is notified only after the fifth match; for the earlier matches this does
        // nothing.
        OnMatchPKDone();
    }

    private void OnMatchPKDone()
    {
        if (matchDone)
        {
            MatchPKManager.Instance.uiController.OnMatchPKDone();
        }
    }
}
