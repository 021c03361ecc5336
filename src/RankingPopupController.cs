/*
 * Once shown, places the model layer and then each PK item on the popup, half a second apart. Two
 * seconds later it closes and reports success or failure to MatchPKManager's story controller,
 * based on how many items show a Percent above 50.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RankingPopupController : BasePopUp
{
    public Transform layerModel;
    public List<MatchPKItem> listPKItem;

    protected override void OnShow()
    {
        base.OnShow();
        StartCoroutine(ShowRanking());
    }

    /// <summary>
    /// 展示排名，过半数得票超过50%即成功
    /// </summary>
    IEnumerator ShowRanking()
    {
        layerModel.SetParent(transform, false);
        layerModel.localPosition = Vector3.zero;

        int win = 0;
        for (int i = 0; i < listPKItem.Count; i++)
        {
            listPKItem[i].transform.SetParent(transform, false);
            // Items sit 200 apart, centred on x = 0 and 300 below the centre; three items go to x
            // = -200, 0 and 200.
            listPKItem[i].transform.localPosition = new Vector3((i - (listPKItem.Count - 1) * 0.5f) * 200f, -300f);
            if (listPKItem[i].Percent > 50)
            {
                win++;
            }
            yield return new WaitForSeconds(0.5f);
        }
        yield return new WaitForSeconds(2f);

        Close();
        // Success needs a strict majority: 2 wins of 4 fail, 3 of 4 succeed, and an empty list
        // fails. Close only starts the closing tween, so the report still runs.
        if (win * 2 > listPKItem.Count)
        {
            MatchPKManager.Instance.storyController.OnRankingSuccess();
        }
        else
        {
            MatchPKManager.Instance.storyController.OnRankingFail();
        }
    }
}
