/*
 * Hides the five step marks, adds a book sprite to the preload list and sets it as the background,
 * then pops in the marks whose STEP flags are set on the game page. Each shown mark scales from
 * zero with a pencil sound, and the marks are staggered so they appear one after another.
 */
using DG.Tweening;
using Leguar.TotalJSON;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GalneTor;
using static BasePageManager;

public class CheckListPopup : BasePopUp
{
    public Image bg;
    [Header("完成")]
    public Image step1;
    public Image step2;
    public Image step3;
    public Image step4;
    public Image step5;

    /// <summary>
    /// Not an iterator itself: it runs straight through, then hands back the base class's
    /// enumerator.
    /// </summary>
    protected override IEnumerator Start()
    {
        // Zero scale keeps every mark invisible until OnShow tweens it to 1; missing marks are
        // skipped.
        if (step1)
        {
            step1.transform.localScale = Vector3.zero;
        }
        if (step2)
        {
            step2.transform.localScale = Vector3.zero;
        }
        if (step3)
        {
            step3.transform.localScale = Vector3.zero;
        }
        if (step4)
        {
            step4.transform.localScale = Vector3.zero;
        }
        if (step5)
        {
            step5.transform.localScale = Vector3.zero;
        }

        // Arrays can't grow, so the list copy lets the sprite be appended before the array is
        // replaced, ahead of base.Start.
        List<Asset> textureList = new List<Asset>(preLoadTextures);
        var pic = new Asset
        {
            path = "comm/openBook.png",
            type = AssetType.Sprite,
            meshType = SpriteMeshType.FullRect,
            pivot = Vector2.one * 0.5f
        };
        textureList.Add(pic);
        preLoadTextures = textureList.ToArray();

        return base.Start();
    }

    protected override void OnStart()
    {
        base.OnStart();
        // The key must match the path added in Start.
        bg.sprite = loadedSprite["comm/openBook.png"];
        
    }

    protected override void OnShow()
    {
        base.OnShow();
        
        // Counts the marks shown so far, which sets the delay. For example, with only STEP_2 and
        // STEP_3 set, step2 starts at 0 s and step3 at 0.15 s.
        int step = 0;
        var time = 0.25F;
        var time2 = 0.15F;

        if (GamePageManager.gamePageInstance.STEP_1)
        {
            AudioManager.Instance.PlaySoundEffect("UI/pencil", 1f, 0f);
            step1.transform.DOScale(1, time).SetEase(Ease.OutBack);
            step++;
        }
        if (GamePageManager.gamePageInstance.STEP_2)
        {
            AudioManager.Instance.PlaySoundEffect("UI/pencil", 1, time2 * step);
            step2.transform.DOScale(1, time).SetEase(Ease.OutBack).SetDelay(time2 * step);
            step++;
        }
        if (GamePageManager.gamePageInstance.STEP_3)
        {
            AudioManager.Instance.PlaySoundEffect("UI/pencil", 1, time2 * step);
            step3.transform.DOScale(1, time).SetEase(Ease.OutBack).SetDelay(time2 * step);
            step++;
        }
        if (GamePageManager.gamePageInstance.STEP_4)
        {
            AudioManager.Instance.PlaySoundEffect("UI/pencil", 1, time2 * step);
            step4.transform.DOScale(1, time).SetEase(Ease.OutBack).SetDelay(time2 * step);
            step++;
        }
        if (GamePageManager.gamePageInstance.STEP_5)
        {
            AudioManager.Instance.PlaySoundEffect("UI/pencil", 1, time2 * step);
            step5.transform.DOScale(1, time).SetEase(Ease.OutBack).SetDelay(time2 * step);
        }

    }
}
