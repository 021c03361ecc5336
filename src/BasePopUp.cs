/*
 * Show instantiates a Resources prefab under the object tagged Canvas. Start preloads, calls
 * OnStart, grows the popup from half size to full in 0.3 s and calls OnShow. Close calls OnClose,
 * shrinks the popup to nothing in 0.2 s, fires onCloseEvent and destroys it. While the popup
 * lives, the unlock-content message unlocks each ToolIconButton under it.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;

/// <summary>
/// 弹窗基类：预加载 -> OnStart -> 打开动画 -> OnShow；Close -> OnClose -> 关闭动画 -> onCloseEvent -> 销毁
/// </summary>
public class BasePopUp : BaseView
{
	public UnityEvent onCloseEvent = new UnityEvent ();

	[SerializeField]
	protected RectTransform itemHandTip;

	protected Transform scaleCenter;

	public static T Show<T> (string prefabName, Transform scaleCenter = null) where T : BasePopUp
	{
		T popup = Instantiate (Resources.Load<T> (prefabName), GameObject.FindGameObjectWithTag ("Canvas").transform);
		popup.transform.localScale = Vector3.one;
		popup.transform.localPosition = Vector3.zero;
		popup.scaleCenter = scaleCenter;
		return popup;
	}

	protected virtual IEnumerator Start ()
	{
		Messenger.AddListener (GameManager.EVENT_UNLOCK_CONTENT, OnUnlockContents);
		StartPreLoad ();
		yield return new WaitUntil (() => isPreloaded);
		OnStart ();
		// enabled stays false during the opening tween, and Close sets it false again, so handlers
		// that test it ignore presses while the popup animates. The coroutine itself keeps
		// running.
		enabled = false;
		transform.localScale = Vector3.one * 0.5f;
		yield return transform.DOScale (1f, 0.3f).SetEase (Ease.OutBack).WaitForCompletion ();
		enabled = true;
		OnShow ();
	}

	public virtual void Close ()
	{
		enabled = false;
		OnClose ();
		transform.DOScale (0f, 0.2f).SetEase (Ease.InBack).OnComplete (delegate {
			onCloseEvent.Invoke ();
			Destroy (gameObject);
		});
	}

	protected virtual void OnStart ()
	{
	}

	protected virtual void OnShow ()
	{
	}

	protected virtual void OnClose ()
	{
	}

	protected override void OnDestroy ()
	{
		Messenger.RemoveListener (GameManager.EVENT_UNLOCK_CONTENT, OnUnlockContents);
		base.OnDestroy ();
	}

	protected virtual void OnUnlockContents ()
	{
		UnlockToolIcons (transform);
	}

	protected void UnlockToolIcons (Transform root)
	{
		foreach (ToolIconButton icon in root.GetComponentsInChildren<ToolIconButton> (true)) {
			// Passing false removes each icon's lock image without saving the unlock.
			icon.Unlock (false);
		}
	}

	protected IEnumerator LoadSpriteAndReplace (string url, Image img, Action<Texture2D> callBack = null)
	{
		return LoadTexture (url, delegate (Texture2D texture) {
			if (img) {
				// The sprite spans the whole texture with a centred pivot, and the image takes the
				// texture's native size. A null texture clears the sprite, and callBack gets the
				// texture either way.
				img.sprite = texture ? Sprite.Create (texture, new Rect (0, 0, texture.width, texture.height), Vector2.one * 0.5f) : null;
				if (texture) {
					img.SetNativeSize ();
				}
			}
			if (callBack != null) {
				callBack (texture);
			}
		});
	}
}
