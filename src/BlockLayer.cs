/*
 * Builds full-screen layers on the object tagged Canvas. Show puts up one input-blocking layer
 * from a Resources prefab and keeps it in current, and Remove destroys that layer after a delay.
 * TransitionFade makes a separate colour layer that fades in over 0.3 s, runs onCovered, fades out
 * over 0.3 s and is then destroyed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// 屏蔽输入的全屏层，同时只有一个
/// </summary>
public class BlockLayer : MonoBehaviour
{
	static BlockLayer current;

	public static void Show (string prefabName)
	{
		if (current) {
			// Calling Show while a layer exists keeps that layer and cancels a pending Remove, and
			// prefabName goes unused. For example, Remove(1f) followed within a second by Show
			// leaves the layer up.
			current.CancelInvoke ();
		} else {
			current = Cover (Resources.Load<GameObject> (prefabName), prefabName).AddComponent<BlockLayer> ();
		}
	}

	public static void Remove (float delay = 0f)
	{
		if (current) {
			current.Invoke ("Hide", delay);
		}
	}

	/// <summary>
	/// 全屏颜色渐入，完全遮住时回调，再渐出
	/// </summary>
	public static void TransitionFade (Color color, Action onCovered)
	{
		Image panel = Cover (null, "TransitionFade").GetComponent<Image> ();
		panel.color = new Color (color.r, color.g, color.b, 0f);
		DOTween.Sequence ().Append (panel.DOFade (1f, 0.3f)).AppendCallback (() => onCovered ())
			.Append (panel.DOFade (0f, 0.3f)).OnComplete (() => Destroy (panel.gameObject));
	}

	static GameObject Cover (GameObject prefab, string name)
	{
		Transform canvas = GameObject.FindGameObjectWithTag ("Canvas").transform;
		if (prefab) {
			return Instantiate (prefab, canvas);
		}
		RectTransform rt = new GameObject (name, typeof (RectTransform), typeof (Image)).GetComponent<RectTransform> ();
		rt.SetParent (canvas, false);
		rt.anchorMin = Vector2.zero;
		rt.anchorMax = Vector2.one;
		rt.sizeDelta = Vector2.zero;
		rt.GetComponent<Image> ().color = Color.clear;
		return rt.gameObject;
	}

	void Hide ()
	{
		current = null;
		Destroy (gameObject);
	}
}
