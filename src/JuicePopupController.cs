/*
 * Runs a juice-mixing popup in which the player drags tools onto the big cup in a fixed order:
 * every bottle first, then the spoon, then the ice. Each hover handler turns off the dragged tool,
 * plays a DOTween sequence behind a BlockLayer and, when it completes, sends the tool back or
 * enables the next one. The shared counter count records how many itemSelecteds slots are filled,
 * and BottleToolBack reads it to enable the spoon after the last pour. The big cup's tint is the
 * average colour of the filled slots, and cupBig.color is passed to DinnerManager before the popup
 * closes.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;

public class JuicePopupController : BasePopUp
{
    [Space]
    public JuiceBottle[] itemSelecteds;
    public JuiceBottle cupBig;
    public JuiceBottle cupSmall;
    public RectTransform spoon;
    public RectTransform spoon_in;
    public CollisionTriggerTool ice;

    public Transform posTogether;
    /// <summary>
    /// Number of bottles poured so far, which is also the index of the next itemSelecteds slot to
    /// fill; once it equals itemSelecteds.Length, further pours are ignored.
    /// </summary>
    int count = 0;

    protected override IEnumerator Start()
    {
        yield return base.Start();
    }

    protected override void OnUnlockContents()
    {
    }

    protected override void OnStart()
    {
        base.OnStart();
    }

    protected override void OnShow()
    {
        base.OnShow();
        StartCoroutine(Init());
    }

    IEnumerator Init()
    {
        // Waits until the end of the current frame, so the tip starts after the popup's first
        // frame has rendered.
        yield return new WaitForEndOfFrame();

        ShowHandTip();
    }

    /// <summary>
    /// 提示拿饮料瓶
    /// </summary>
    public void ShowHandTip()
    {
        if (itemHandTip)
        {
            itemHandTip.gameObject.SetActive(true);
            itemHandTip.anchoredPosition = new Vector2(-36, 140);
            // Moves the tip from (-36, 140) to (20, -150) over 1.6 s and loops without end;
            // nothing in this method hides it again.
            itemHandTip.DOAnchorPos(new Vector2(20, -150), 1.6f).SetLoops(-1);
        }
    }

    /// <summary>
    /// 饮料瓶子鼠标拖动顶层的大杯子触发事件
    /// </summary>
    /// <param name="tool"></param>
    public void OnHoverBottleAndBigCup(CollisionTriggerTool tool)
    {
        // With three slots, count 3 is greater than 2, so a fourth drop returns here before the
        // tool is disabled.
        if (count > itemSelecteds.Length - 1)
        {
            return;
        }

        // The bottle stays non-draggable and unresponsive while it animates; the particle callback
        // below turns both back on.
        tool.enabled = false;
        tool.SetDragEnable(false);

        Sequence seq = DOTween.Sequence();

        var container = tool.currentCollider.transform;
        // The bottle visits the first four children in order at 0.4 s each, 1.6 s in total; with
        // fewer than four children the sequence has no tweens.
        if (container.childCount >= 4)
        {
            seq.Append(tool.drager.dragTarget.DOMove(container.GetChild(0).position, 0.4f));
            seq.Append(tool.drager.dragTarget.DOMove(container.GetChild(1).position, 0.4f));
            seq.Append(tool.drager.dragTarget.DOMove(container.GetChild(2).position, 0.4f));
            seq.Append(tool.drager.dragTarget.DOMove(container.GetChild(3).position, 0.4f));
        }

        seq.Play();

        // Input stays blocked until the OnShowParticleWater callback removes this layer.
        BlockLayer.Show("BlockLayer2");
        seq.OnComplete(() =>
        {
            // 把杯子里倒出果汁
            var juiceBottle = tool.GetComponent<JuiceBottle>();
            // Copies the bottle's colour and bottle data into the next free slot before count
            // advances, so UpdateBigCupColor already counts this slot.
            var item = itemSelecteds[count];
            item.gameObject.SetActive(true);
            item.color = juiceBottle.color;
            item.bottle = juiceBottle.bottle;
            count++;

            // 杯子有弹动效果
            Vector3 pos = cupBig.transform.position;
            pos.x += -0.5f;
            pos.y += 1.45f;
            // Lifts the bottle to a point 0.5 left of and 1.45 above the big cup, then retints the
            // cup.
            tool.drager.dragTarget.transform.DOMove(pos, 0.2f).OnComplete(() =>
            {
                UpdateBigCupColor();
            });

            // 大杯子冒泡泡
            juiceBottle.OnShowParticleWater(() =>
            {
                // Removing before adding keeps only one BottleToolBack subscription, even if this
                // handler has run before.
                tool.drager.OnTweenOverAction -= BottleToolBack;
                tool.drager.OnTweenOverAction += BottleToolBack;
                tool.drager.BackPosition();
                tool.SetDragEnable(true);
                tool.enabled = true;
                BlockLayer.Remove();
                GamePageManager.PlayParticle(EGameParticle.TOGETHER, posTogether.position, "UI/shiny");
            });
        });
    }

    /// <summary>
    /// Averages the RGB of the active slots: red (1,0,0) and yellow (1,1,0) give (1,0.5,0). Alpha
    /// stays 1 from Color.white, and with no active slot the cup tweens to white over 2 s.
    /// </summary>
    void UpdateBigCupColor()
    {
        Color color = Color.white;
        float r = 0;
        float g = 0;
        float b = 0;
        int totalCount = 0;
        for (int i = 0; i < itemSelecteds.Length; i++)
        {
            var item = itemSelecteds[i];
            if (item.gameObject.activeSelf)
            {
                totalCount++;
                r += item.color.r;
                g += item.color.g;
                b += item.color.b;
            }
        }
        if (totalCount != 0)
        {
            color.r = r / totalCount;
            color.g = g / totalCount;
            color.b = b / totalCount;
        }
        cupBig.itemBottle.DOColor(color, 2);
    }

    void BottleToolBack(UGUIDrag drager)
    {
        // Unsubscribes so this runs once per return trip; the spoon step begins only after the
        // last bottle has come back.
        drager.OnTweenOverAction -= BottleToolBack;
        if (count > itemSelecteds.Length - 1)
        {
            OnSelectedJuiceDone();
        }
    }

    public void OnSelectedJuiceDone()
    {
        // 开始拿小勺
        spoon.GetComponent<CollisionTriggerTool>().enabled = true;
        spoon.GetComponent<UGUIDrag>().enabled = true;

        // The spoon bounces with jump power 20, one jump every 0.5 s, with no loop limit, to draw
        // attention.
        spoon.DOJumpAnchorPos(spoon.localPosition, 20, 1, 0.5f).SetLoops(-1);
    }

    public void OnHoverSpoonAndBigCug(CollisionTriggerTool tool)
    {
        var audio = "effect/mixing";
        tool.enabled = false;
        tool.SetDragEnable(false);

        Sequence seq = DOTween.Sequence();

        var container = tool.currentCollider.transform;

        seq.AppendCallback(() =>
        {
            // Restores the spoon's default parent and sibling index before it moves.
            tool.drager.SetDefaultParent();
            tool.drager.SetDefaultIndex();
        });
        seq.Append(tool.drager.GetComponent<RectTransform>().DOMove(spoon_in.position, 1f));
        // Join makes the rotation run alongside the 1 s move to spoon_in instead of after it.
        seq.Join(tool.drager.GetComponent<RectTransform>().DORotate(spoon_in.localEulerAngles, 1f));

        seq.AppendCallback(() =>
        {
            AudioManager.Instance.PlayMusic(audio);
        });
        // Two laps through four children at 0.2 s per step give 1.6 s of stirring while the mixing
        // audio plays; the audio stops in the next callback.
        if (container.childCount >= 4)
        {
            seq.Append(tool.drager.dragTarget.DOMove(container.GetChild(0).position, 0.2f));
            seq.Append(tool.drager.dragTarget.DOMove(container.GetChild(1).position, 0.2f));
            seq.Append(tool.drager.dragTarget.DOMove(container.GetChild(2).position, 0.2f));
            seq.Append(tool.drager.dragTarget.DOMove(container.GetChild(3).position, 0.2f));

            seq.Append(tool.drager.dragTarget.DOMove(container.GetChild(0).position, 0.2f));
            seq.Append(tool.drager.dragTarget.DOMove(container.GetChild(1).position, 0.2f));
            seq.Append(tool.drager.dragTarget.DOMove(container.GetChild(2).position, 0.2f));
            seq.Append(tool.drager.dragTarget.DOMove(container.GetChild(3).position, 0.2f));
        }
        seq.AppendCallback(() =>
        {
            AudioManager.Instance.StopMusicByPath(audio);
        });

        // Raises the spoon by (50, 300) over 0.5 s before BackPosition returns it.
        seq.Append(tool.drager.dragTarget.DOAnchorPos(tool.drager.dragTarget.anchoredPosition + new Vector2(50, 300), 0.5f));

        seq.Play();

        BlockLayer.Show("BlockLayer2");
        seq.OnComplete(() =>
        {
            // The same single-subscription pattern; SpoonToolBack enables the ice only after the
            // spoon has returned.
            tool.drager.OnTweenOverAction -= SpoonToolBack;
            tool.drager.OnTweenOverAction += SpoonToolBack;
            tool.drager.BackPosition();
            BlockLayer.Remove();
            GamePageManager.PlayParticle(EGameParticle.TOGETHER, posTogether.position, null);
        });
    }

    public void SpoonToolBack(UGUIDrag drager)
    {
        drager.OnTweenOverAction -= SpoonToolBack;
        // 开始拿冰块
        ice.enabled = true;
        ice.GetComponent<UGUIDrag>().enabled = true;

        TipsIceToBigCug();
    }

    /// <summary>
    /// 提示拿冰块放到大杯子里
    /// </summary>
    void TipsIceToBigCug()
    {
        AudioManager.Instance.PlaySoundEffect("lv2/5", 1f, 0f);
        if (itemHandTip)
        {
            itemHandTip.gameObject.SetActive(true);
            itemHandTip.position = ice.transform.position;
            itemHandTip.DOAnchorPos(new Vector2(20, -100), 1.6f).SetLoops(-1);
        }
    }

    public void OnHoverIceAndBigCug(CollisionTriggerTool tool)
    {
        tool.enabled = false;
        tool.SetDragEnable(false);

        Sequence seq = DOTween.Sequence();

        var container = tool.currentCollider.transform;

        // No tweens are appended, so the completion callback holds the whole ice animation.
        seq.Play();

        // Nothing in this method removes the block; OnFinishJuice removes it after the ice settles
        // and its two waits.
        BlockLayer.Show("BlockLayer2");
        seq.OnComplete(() =>
        {
            AudioManager.Instance.PlaySoundEffect("effect/ice_drop", 1f, 0f);

            Vector2 pos = new Vector2(20, 110);
            var target = tool.drager.dragTarget.GetComponent<RectTransform>();
            // Reparenting to the big cup makes the jump target (20, 110) and the sink to y = -60
            // relative to the cup.
            target.transform.SetParent(cupBig.transform);
            target.DOJumpAnchorPos(pos, 50, 1, 0.5f).SetEase(Ease.Linear).OnComplete(() =>
            {
                target.DOAnchorPosY(-60, 0.8f).OnComplete(() =>
                {
                    GamePageManager.PlayParticle(EGameParticle.TOGETHER, cupBig.transform.position, "UI/shiny");
                    StartCoroutine(OnFinishJuice());
                });

                // 浸入大杯子中
                Color _myColor = target.GetComponent<Image>().color;
                // Fades the ice to about half opacity over 0.5 s, at the same time as the 0.8 s
                // sink.
                _myColor.a = 0.5019608f;
                target.GetComponent<Image>().DOColor(_myColor, 0.5f);
            });
        });
    }

    /// <summary>
    /// After 1 s plays the full-screen particle, then waits 2 s more, unblocks input, reports
    /// cupBig.color and closes the popup.
    /// </summary>
    IEnumerator OnFinishJuice()
    {
        yield return new WaitForSeconds(1);

        GamePageManager.PlayParticle(EGameParticle.QUANPING, Vector3.zero, null);

        yield return new WaitForSeconds(2);

        BlockLayer.Remove();

        DinnerManager.Instance.viewController.GuoZhiTiaoPeiDone(cupBig.color);

        Close();
    }
}
