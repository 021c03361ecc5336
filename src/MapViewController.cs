/*
 * Drives a level-select map. On wake it greys out and disables level nodes above the saved unlock
 * level, enables those below, and parks a marker sign on the current level. Init marks the current
 * node and, if shared game data holds a newly unlocked map number, consumes it and keeps that node
 * grey so ShowAnim can reveal it with a particle and sound after scaling the nodes in one by one.
 * Clicking a node walks the sign along the road to it, saves that level as current, and zooms the
 * container before loading its scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using GalneTor;

public class MapViewController : MonoBehaviour
{
    private MapManager SceneManager;

    public Transform container;
    public Transform roadLvs;

    public Sprite mapStatusGray;
    public Sprite mapStatusUnlocked;
    public Sprite mapStatusCurrent;
    public Sprite mapStatusClick;
    public Transform sign;
    private bool m_HaveUnlockMap=false;
    private int m_CurrentUnlockMap=0;

    private int m_CurrentLv = 0;
    private int m_NextLv = 0;
    private List<Transform> m_PathNodes = new List<Transform>();

    private float durationTime = 0f;
    private int touchCount = 0;
    private float lvItemScale = 1f;

    void Awake()
    {
        SceneManager = MapManager.Instance;
        InitRoadLvs();
    }

    private void InitRoadLvs()
    {
        // A count of unlocked levels: with 3, child indices 0 to 2 are enabled and index 3 onward
        // is greyed and unclickable.
        int unlocklv = UnlockManager.instance.GetUnlockMapLevel();

        for (int i = 0; i < roadLvs.childCount; ++i)
        {
            Transform lv = roadLvs.GetChild(i);
            // Every node starts at zero scale so ShowAnim can grow it into view.
            lv.localScale = Vector3.zero;
            if (i >= unlocklv)
            {
                Transform number = lv.GetChild(0);
                number.GetComponent<SpriteRenderer>().color = new Color(57f/255f, 88f/255f, 148f/255f);
                lv.GetComponent<SpriteRenderer>().sprite = mapStatusGray;
                lv.GetComponent<Collider2D>().enabled = false;
            }
        }

        // Restores unlocked nodes explicitly, which matters when this runs again from the reset
        // path after nodes were greyed.
        for (int i = 0; i < unlocklv; i++){
            Transform lv = roadLvs.GetChild(i);
            lv.GetChild(0).GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f);
            lv.GetComponent<SpriteRenderer>().sprite = mapStatusUnlocked;
            lv.GetComponent<Collider2D>().enabled = true;
        }
       
        sign.localScale = Vector3.zero;
        m_CurrentLv = UnlockManager.currentLv;
        // Level numbers are 1-based and map to child index level minus one, so currentLv must be
        // at least 1.
        sign.position = roadLvs.GetChild(m_CurrentLv - 1).position;
    }

    public void Init()
    {
        roadLvs.GetChild(UnlockManager.currentLv - 1).GetComponent<SpriteRenderer>().sprite = mapStatusCurrent;
        if (GameData.SharedData.ContainsKey("UnlockedMap"))
        {
            m_CurrentUnlockMap = (int)GameData.SharedData["UnlockedMap"];
            // Removing the key means the unlock reveal plays only on the first Init after it was
            // set.
            GameData.SharedData.Remove("UnlockedMap");
            m_HaveUnlockMap = true;

            // Held grey and unclickable until ShowAnim turns it back on.
            Transform nextMap = roadLvs.GetChild(m_CurrentUnlockMap - 1);
            nextMap.GetComponent<SpriteRenderer>().sprite = mapStatusGray;
            nextMap.GetComponent<Collider2D>().enabled = false;
        }
    }
       
    public IEnumerator ShowAnim()
    {
        for (int i = 0; i < roadLvs.childCount; ++i)
        {
            Transform lv = roadLvs.GetChild(i);
            lv.DOScale(lvItemScale, 0.5f).SetEase(Ease.OutBack);

            AudioManager.Instance.PlaySoundEffect("effect/map_level");
            // With a 0.1 s stagger, five nodes start their pops over 0.4 s.
            yield return new WaitForSeconds(0.1f);
        }

        if (m_HaveUnlockMap == true)
        {
            // Cleared so a later ShowAnim, such as after a reset, does not replay the reveal.
            m_HaveUnlockMap = false;
            Transform nextMap = roadLvs.GetChild(m_CurrentUnlockMap - 1);
            nextMap.GetComponent<SpriteRenderer>().sprite = mapStatusUnlocked;
            nextMap.GetComponent<Collider2D>().enabled = true;
            SceneManager.togetherParticle.transform.position = nextMap.GetChild(0).position;
            SceneManager.togetherParticle.Play();

            AudioManager.Instance.PlaySoundEffect("UI/shiny");
        }

        AudioManager.Instance.PlaySoundEffect("UI/show");
        sign.DOScale(lvItemScale, 0.4f).SetEase(Ease.OutBack);
    }

    void OnClick(SpriteLayerInputManager.TouchEvent evt)
    {
        BlockLayer.Show("BlockLayer2");
        AudioManager.Instance.PlaySoundEffect("UI/hd_fx_sys_itemplus");

        // The node name is one leading character followed by the level number, so a trailing 3
        // gives level 3. A non-numeric suffix throws.
        m_NextLv = int.Parse(evt.pointerOnObject.name.Substring(1));

        SceneManager.togetherParticle.transform.position = evt.pointerOnObject.transform.GetChild(0).position;
        SceneManager.togetherParticle.Play();

        Sequence sequence = DOTween.Sequence();
        Vector3 scale = new Vector3(lvItemScale, lvItemScale, 1);
        float num = 0.13f;
        float time = 0.5f;
        // Squash and stretch: at scale 1 the node goes to 1.13 by 0.87 for 0.125 s, then to 0.87
        // by 1.13 for 0.125 s, then back to 1 by 1 over about 0.167 s.
        sequence.Append(evt.pointerOnObject.transform.DOScale(new Vector3(scale.x + num, scale.y - num, 1f), time / 4));
        sequence.Append(evt.pointerOnObject.transform.DOScale(new Vector3(scale.x - num, scale.y + num, 1f), time / 4));
        sequence.Append(evt.pointerOnObject.transform.DOScale(new Vector3(scale.x, scale.y, 1f), time / 3));
        sequence.Play();

        // Clicking the current level loads it at once, with no sign movement.
        if (m_NextLv == m_CurrentLv)
        {
            roadLvs.GetChild(m_NextLv - 1).GetComponent<SpriteRenderer>().sprite = mapStatusClick;
            LoadNextLv();
        }
        else
        {
            // The path includes both ends. From level 2 to 5 it takes indices 1 to 4, giving
            // levels 2, 3, 4, 5. From 5 to 2 the same list is reversed so the sign walks 5, 4, 3,
            // 2.
            int start = Mathf.Min(m_CurrentLv, m_NextLv);
            int end = Mathf.Max(m_CurrentLv, m_NextLv);
            m_PathNodes.Clear();
            for (int i = start - 1; i < end; ++i)
            {
                Transform item = roadLvs.GetChild(i);
                m_PathNodes.Add(item);
            }

            if (m_NextLv < m_CurrentLv)
                m_PathNodes.Reverse();

            roadLvs.GetChild(m_CurrentLv - 1).GetComponent<SpriteRenderer>().sprite = mapStatusUnlocked;
            StartCoroutine(Move());
        }
    }

    /// <summary>
    /// Pops one node, moves the sign there over 0.5 s, then starts itself again. Four nodes take
    /// about 2 s. Once the list is empty it commits the new current level and loads it.
    /// </summary>
    IEnumerator Move()
    {
        if (m_PathNodes.Count > 0)
        {
            Transform node = m_PathNodes[0];
            m_PathNodes.RemoveAt(0);

            // Stops any tween still running on the sign, such as its ShowAnim scale, before the
            // move starts.
            sign.DOKill();
            yield return sign.DOMove(node.position, 0.5f).SetEase(Ease.Linear).WaitForCompletion();
            StartCoroutine(Move());
        }
        else
        {
            m_CurrentLv = m_NextLv;
            roadLvs.GetChild(m_NextLv - 1).GetComponent<SpriteRenderer>().sprite = mapStatusClick;
            LoadNextLv();
        }
    }

    void LoadNextLv()
    {
        // Any level number outside 2 to 7 falls back to the first scene.
        string lv = "SceneLevel1";

        if(m_NextLv == 2)
            lv = "SceneLevel2";
        else if(m_NextLv == 3)
            lv = "SceneLevel3";
        else if(m_NextLv == 4)
            lv = "SceneLevel4";
        else if(m_NextLv == 5)
            lv = "SceneLevel5";
        else if(m_NextLv == 6)
            lv = "SceneLevel6";
        else if(m_NextLv == 7)
            lv = "SceneLevel7";

        // The new current level is saved before the load, so returning to the map places the sign
        // there.
        UnlockManager.currentLv = m_NextLv;
        UnlockManager.instance.SaveCurrentlv();

        // Loading starts only after the 1.5 s container zoom completes.
        container.DOScale(1.2f, 1.5f).OnComplete(() =>
        {
            Loading loading = Loading.Create(lv, 1f);
            loading.delay = 0.2f;
        });
    }

    public void OnClickResetMenuItem()
    {
        // Unlock state is reset first so that InitRoadLvs and Init rebuild the nodes from the
        // reset values, and ShowAnim replays the entry animation.
        UnlockManager.instance.ResetMapLevel();
        UnlockManager.instance.SaveCurrentlv();
        UnlockManager.instance.ResetLvCompleteCount();
        InitRoadLvs();
        Init();
        StartCoroutine(ShowAnim());
        GameData.Instance.RemoveAllObject(true);
    }

    /// <summary>
    /// for test
    /// </summary>
    public void UnLockAllLevelItem()
    {
        // Unlocks as many levels as there are nodes, and sets each node straight to full scale
        // because no ShowAnim follows.
        UnlockManager.instance.SetMapLevel(roadLvs.childCount);
        for (int i = 0; i < roadLvs.childCount; ++i)
        {
            Transform lv = roadLvs.GetChild(i);
            lv.localScale = Vector3.one;
            lv.GetChild(0).GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f);
            lv.GetComponent<SpriteRenderer>().sprite = mapStatusUnlocked;
            lv.GetComponent<Collider2D>().enabled = true;
        }
    }

    public void DebugUnLockMap()
    {
        if (GameKit.DEBUG.UNLOCK_MAP_LEVEL == false)
            return;

        // A durationTime below 0.1 means no tap window is open, so this tap only opens one.
        if (durationTime < 0.1f)
            durationTime = Time.realtimeSinceStartup;
        else 
        {
            ++touchCount;
            Debug.Log("count :" + touchCount + "," + Time.realtimeSinceStartup);
            // Counts taps after the opening one. The eleventh counted tap within 5 s unlocks
            // everything and restarts the window. A tap arriving after 5 s restarts the window
            // instead.
            if (touchCount > 10 && Time.realtimeSinceStartup - durationTime < 5f)
            {
                durationTime = Time.realtimeSinceStartup;
                touchCount = 0;

                UnLockAllLevelItem();
            }
            else if(Time.realtimeSinceStartup - durationTime > 5f)
            {
                durationTime = Time.realtimeSinceStartup;
                touchCount = 0;
            }

        }
    }

}
