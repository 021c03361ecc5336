/*
 * Shows one side of a vote between two models: a model, a vote button and a percentage badge. Vote
 * clicks are forwarded to OnClickVoteHandler with this item as the argument. ShowItem shrinks all
 * three, waits for the model to finish updating its random target, then scales in the model and
 * the vote button, which then pulses. The badge appears only when Percent is set.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using GalneTor;

public class MatchPKItem : MonoBehaviour
{
    public ActionKit kitPercent;
    public Text textLabel;
    public ActionKit kitModel;
    public ActionKit kitVote;

    public Action<MatchPKItem> OnClickVoteHandler;

    private MatchPKModel pkModel;
    private float mPercent = 0f;
    private bool mIsLeft = true;

    /// <summary>
    /// Mirrors the badge: x is -122 on the left and 122 on the right, with y 279 in both cases.
    /// </summary>
    public bool IsLeft
    {
        get { 
            return mIsLeft; 
        }
        set { 
            mIsLeft = value;
            if (mIsLeft) {
                kitPercent.transform.localPosition = new Vector3(-122f, 279f);
            } else {
                kitPercent.transform.localPosition = new Vector3(122f, 279f);
            }
        }
    }

    /// <summary>
    /// Each set rewrites the label, so 45 shows "45%", and replays the badge's scale-in.
    /// </summary>
    public float Percent
    {
        get { 
            return mPercent; 
        }
        set { 
            mPercent = value;
            textLabel.text = mPercent.ToString() + "%";
            kitPercent.ScaleIn();
        }
    }

	private void Start()
	{
        // ShowItem relies on this model from the first child of kitModel, so it must run after
        // Start.
        pkModel = kitModel.transform.GetChild(0).GetComponent<MatchPKModel>();
	}

    public void ShowItem()
    {
        kitVote.transform.localScale = Vector3.zero;
        kitModel.transform.localScale = Vector3.zero;
        kitPercent.transform.localScale = Vector3.zero;

        StartCoroutine(OnShowItem());
    }

    IEnumerator OnShowItem()
    {
        yield return new WaitForSeconds(0f);

        //更新随机目标
        pkModel.UpdateRandomTarget();
        // Checks every frame until the model reports that its update is finished.
        yield return new WaitUntil(() => pkModel.CheckFinishUpdate());
        yield return new WaitForSeconds(0.25f);

        // The pulse between scales 1 and 1.1 starts only after the scale-in completes.
        kitVote.ScaleIn(0f, ()=>{
            kitVote.ScaleLoop(1f, 1.1f, 0.5f, 0.5f);
        });

        kitModel.ScaleIn();
    }

    public void HideItem()
    { 
        StartCoroutine(OnHideItem());
    }

    IEnumerator OnHideItem()
    {
        yield return new WaitForSeconds(0f);

        kitVote.ScaleOut();
        kitModel.ScaleOut();
        yield return new WaitForSeconds(kitModel.duration);
    }

    public void OnClickVote()
    {
        if (null != OnClickVoteHandler) {
            OnClickVoteHandler.Invoke(this);
        }
    }
}
