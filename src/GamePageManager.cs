/*
 * Base behaviour for game pages. Start subscribes to ad events, registers this page as the static
 * instance, hides retained objects, activates the particle objects and begins preloading. When
 * preloading completes, it subscribes to unlock messages, runs the subclass Init, and removes the
 * loading screen before calling OnLoadingRemoved. The page also plays positioned particles with
 * sounds, spaces out random hint sounds through one lazily added AudioSource, and shows a scene
 * lock prompt. OnDestroy undoes the subscriptions.
 */
using UnityEngine;
using System;
using System.Collections.Generic; using GalneTor;

/// <summary>
/// 游戏页面管理逻辑
/// </summary>
public abstract class GamePageManager : BasePageManager
{
	[Header ("Particles")]
	public ParticleSystem levelfinishParticle;
	public ParticleSystem togetherParticle;
	public ParticleSystem quanpingParticle;
	public ParticleSystem quanpingsmallParticle;
	/// <summary>
	/// Assigned in Start; PlayParticle reads it, so it needs a page to have started first.
	/// </summary>
	public static GamePageManager gamePageInstance;

	[Space]
	[HideInInspector]
	public bool STEP_1;
	[Space]
	[HideInInspector]
	public bool STEP_2;
	[Space]
	[HideInInspector]
	public bool STEP_3;
	[Space]
	[HideInInspector]
	public bool STEP_4;
	[Space]
	[HideInInspector]
	public bool STEP_5;

	/// <summary>
	/// 初始化
	/// </summary>
	protected abstract void Init ();

	protected abstract void OnLoadingRemoved ();

	protected virtual void Start ()
	{
		// Both handlers are removed again in OnDestroy.
		PluginManager.Instance.OnAdsShowHandler += this.OnAdsShowHandler;
		PluginManager.Instance.OnAdsRemoveHandler += this.OnAdsRemoveHandler;
		GamePageManager.gamePageInstance = this;
		// Entries whose value is null are skipped.
		foreach (var item in GalneTor.GameData.Instance.Retains) {
			if (item.Value != null) {
				item.Value.SetActive (false);
			}
		}
		this.SetParticleActive ();
		this.StartPreLoad ();
	}

	private void SetParticleActive ()
	{
		if (levelfinishParticle) {
			levelfinishParticle.gameObject.SetActive (true);
		}
		if (togetherParticle) {
			togetherParticle.gameObject.SetActive (true);
		}
		if (quanpingParticle) {
			quanpingParticle.gameObject.SetActive (true);
		}
		if (quanpingsmallParticle) {
			quanpingsmallParticle.gameObject.SetActive (true);
		}
	}

	/// <summary>
	/// Picks the particle and a default sound by type. An effect argument overrides that sound, so
	/// QUANPING with a null effect plays "UI/magic".
	/// </summary>
	public static void PlayParticle (EGameParticle eType, Vector3 postion, string effect = null)
	{
		ParticleSystem ps = null;
		string soundEffect = null;
		switch (eType)
		{
			case EGameParticle.LEVELFINISH:
			ps = gamePageInstance.levelfinishParticle;
			soundEffect = "UI/MagicWand";
			break;
			case EGameParticle.QUANPING:
			ps = gamePageInstance.quanpingParticle;
			soundEffect = "UI/magic";
			break;
			case EGameParticle.QUANPINGSMALL:
			ps = gamePageInstance.quanpingsmallParticle;
			soundEffect = "UI/theStarsFlash";
			break;
			case EGameParticle.TOGETHER:
			ps = gamePageInstance.togetherParticle;
			soundEffect = "UI/shiny";
			break;
		}
		// An unmatched type, or an unassigned particle, returns here without playing any sound.
		if (null == ps) {
			return;
		}
		if (string.IsNullOrEmpty (effect)) {
			effect = soundEffect;
		}
		ps.transform.position = postion;
		ps.Play ();
		if (!string.IsNullOrEmpty (effect)) {
			AudioManager.Instance.PlaySoundEffect (effect, 1f);
		}
	}

	void OnAdsShowHandler (AdType at)
	{
		if (at == AdType.Popup) {
			// Game time is frozen only while a popup ad is showing.
			Time.timeScale = 0f;
		}
	}

	void OnAdsRemoveHandler (AdType at)
	{
		if (at == AdType.Popup) {
			// Restores the time scale to 1 rather than to any earlier value.
			Time.timeScale = 1f;
		}
	}

	protected override void PreLoadComplete ()
	{
		base.PreLoadComplete ();
		// Registered only after preloading completes; OnDestroy removes them.
		Messenger.AddListener (GameManager.EVENT_UNLOCK_CONTENT, OnUnlockContents);
		Messenger.AddListener (GameManager.EVENT_UNLOCK_LEVEL, OnUnlockLevels);
		this.Init ();
		this.RemoveLoading ();
	}

	protected void RemoveLoading ()
	{
		if (Loading.current) {
			// OnLoadingRemoved runs after the loading screen reports its removal, or at once if
			// there is no loading screen.
			Loading.current.OnRemoved += delegate(Loading loading) {
				this.OnLoadingRemoved ();
			};
			Loading.current.Remove ();
		} else {
			this.OnLoadingRemoved ();
		}
	}

	protected virtual void OnUnlockContents ()
	{
	}

	protected virtual void OnUnlockLevels ()
	{
	}

	private AudioSource m_soundAudio;

    /// <summary>
    /// On first use, adds a single AudioSource to this object that neither loops nor plays on
    /// awake.
    /// </summary>
    private AudioSource soundAudio
	{
		get
		{
			if (!m_soundAudio)
			{
				m_soundAudio = this.gameObject.AddComponent<AudioSource>();
				m_soundAudio.loop = false;
				m_soundAudio.playOnAwake = false;
			}
			return m_soundAudio;
		}
	}

	protected string[] sounds = new string[] {
        "common 1", "common 2", "common 3", "common 4", "common 5", "common 6", "common 7", "common 8","common 9"
    };

    /// <summary>
    /// Replaces the list but keeps m_soundIndex, so the first pick only avoids that index value.
    /// </summary>
    public void SetSounds(string[] snd)
    {
        this.sounds = snd;
    }

    /// <summary>
    /// 随机播放声音开始位置
    /// </summary>
    int m_soundIndex = -1;

    /// <summary>
    /// 随机播放声音计次
    /// </summary>
    protected int randCount = 3;
    /// <summary>
    /// Starting at 3, the first PlayRandomSound call goes to 4, wraps to 0 and plays. The next
    /// calls go to 1 and 2 and stay silent, and the one after that plays again.
    /// </summary>
    int m_randCount = 3;
    /// <summary>
    /// 初始化声音播放计次
    /// </summary>
    public void ResetSoundRandCount()
    {
        // Setting the counter to randCount makes the next PlayRandomSound call play.
        this.m_randCount = this.randCount;
    }

    /// <summary>
    /// 播放随机的提示音乐
    /// </summary>
    public void PlayRandomSound()
    {
        m_randCount++;
        if (m_randCount >= this.randCount)
        {
			m_randCount = 0;
        }

        if (m_randCount == 0)
        {

            // Redraws until the index differs from the last one, so a clip never repeats back to
            // back. A list of at most one clip accepts any index.
            while (true)
            {
                int newIndex = UnityEngine.Random.Range(0, this.sounds.Length);
                if (m_soundIndex != newIndex || this.sounds.Length <= 1)
                {
                    m_soundIndex = newIndex;
                    break;
                }
            }
            AudioClip clip = Resources.Load<AudioClip>(this.sounds[m_soundIndex]);
            soundAudio.PlayOneShot(clip, 1f);
        }
    }

    /// <summary>
    /// 立即播放随机提示音乐
    /// </summary>
    public void PlayRandomSoundImmediately()
    {
        // Advancing the shared counter brings the next PlayRandomSound play closer.
        this.m_randCount++;

        while (true)
        {
            int newIndex = UnityEngine.Random.Range(0, this.sounds.Length);
            if (m_soundIndex != newIndex || this.sounds.Length <= 1)
            {
                m_soundIndex = newIndex;
                break;
            }
        }
        AudioClip clip = Resources.Load<AudioClip>(this.sounds[m_soundIndex]);
        soundAudio.PlayOneShot(clip, 1f);
    }

    /// <summary>
    /// 播放音乐
    /// </summary>
    /// <param name="path"></param>
    public void PlayAudio(string path, bool addRandomCount=true)
    {
		// When addRandomCount is true, this sound counts toward the spacing between random hints.
		if (addRandomCount) {
			m_randCount++;
		}
        AudioClip clip = Resources.Load<AudioClip>(path);
        soundAudio.PlayOneShot(clip, 1f);
    }
	public void StopSound() {
		this.soundAudio.Stop ();
	}

    /// <summary>
    /// When the scene is locked, shows the lock prefab and passes it the callback; otherwise runs
    /// the callback immediately.
    /// </summary>
    public void ShowSceneLock(string sceneId, System.Action onLockRemoved)
    {
        bool status = UnlockManager.instance.GetMapSceneUnlockStatus(sceneId);
        if (!status)
        {
            //锁住
            Transform prefab = Resources.Load<Transform>("SceneLocked");
            Transform go = GameObject.Instantiate<Transform>(prefab);
            ScenLockedController lockCtr = go.GetComponent<ScenLockedController>();
            lockCtr.unlockId = sceneId;
            lockCtr.removed = onLockRemoved;
            // Parents the prefab under the object tagged Canvas, puts it on top, and resets its
            // scale and position.
            Transform ui = GameObject.FindGameObjectWithTag("Canvas").transform;
            go.SetParent(ui);
            go.SetAsLastSibling();
            go.localScale = UnityEngine.Vector3.one;
            go.localPosition = UnityEngine.Vector3.zero;
            // The controller is enabled only after its id and callback have been set.
            lockCtr.enabled = true;
        }
        else
        {
            if (onLockRemoved != null)
                onLockRemoved();
        }
    }

    protected override void OnDestroy()
    {
        Messenger.RemoveListener(GameManager.EVENT_UNLOCK_CONTENT, OnUnlockContents);
        Messenger.RemoveListener(GameManager.EVENT_UNLOCK_LEVEL, OnUnlockLevels);
        PluginManager.Instance.OnAdsShowHandler -= OnAdsShowHandler;
        PluginManager.Instance.OnAdsRemoveHandler -= OnAdsRemoveHandler;
        base.OnDestroy();
    }
}
