/*
 * Switches scenes through an object kept across loads. Create makes it and records it as current,
 * and Start waits delay plus the given wait, then loads the scene. Remove, called later, waits
 * nextDelay, clears current, raises OnRemoved and destroys the object.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// 切换场景的加载层：盖住屏幕，加载场景，保留到新场景的页面管理器预加载完成后调用 Remove
/// </summary>
public class Loading : MonoBehaviour
{
	public static Loading current { get; private set; }

	public event Action<Loading> OnRemoved;

	/// <summary>
	/// 是否是启动场景的加载
	/// </summary>
	public bool isLaunchLoading;

	/// <summary>
	/// 盖住屏幕前的等待
	/// </summary>
	public float delay;

	/// <summary>
	/// 新场景里移除前的等待
	/// </summary>
	public float nextDelay;

	private string m_sceneName;
	private float m_wait;

	public static Loading Create(string sceneName, float wait = 0f)
	{
		Loading load = new GameObject("Loading").AddComponent<Loading>();
		load.m_sceneName = sceneName;
		load.m_wait = wait;
		DontDestroyOnLoad(load.gameObject);
		current = load;
		return load;
	}

	IEnumerator Start()
	{
		yield return new WaitForSeconds(delay + m_wait);
		SceneManager.LoadScene(m_sceneName);
	}

	public void Remove()
	{
		StartCoroutine(RemoveLater());
	}

	IEnumerator RemoveLater()
	{
		yield return new WaitForSeconds(nextDelay);
		// A Loading created since then stays current.
		if (current == this) {
			current = null;
		}
		if (OnRemoved != null) {
			OnRemoved(this);
		}
		Destroy(gameObject);
	}
}
