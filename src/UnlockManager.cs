/*
 * Tracks player progress and purchase unlocks, keeping all state in Unity PlayerPrefs through a
 * single lazily created instance. Level progress uses the "CurrentLv" and "UnlockMapLevel" keys,
 * and purchases use 0/1 flags keyed by the full_version, all_content and all_level strings. Every
 * lock query checks the purchase flags first and falls back to a per-item record. Video-locked
 * icons and tools store the unlock time in ticks under their own id and stay unlocked for 24
 * hours.
 */
using System;
using UnityEngine;

public class UnlockManager
{
    //当前解锁了几关
    public static int currentLv = 1;

    private static UnlockManager m_instance;

    /// <summary>
    /// Created on first access; every caller then shares this one object.
    /// </summary>
    public static UnlockManager instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new UnlockManager();
            }
            return m_instance;
        }
    }

    public const string Level1 = "SceneLevel1";
    public const string Level2 = "SceneLevel2";
    public const string Level3 = "SceneLevel3";
    public const string Level4 = "SceneLevel4";
    public const string Level5 = "SceneLevel5";
    public const string Level6 = "SceneLevel6";
    public const string Level7 = "SceneLevel7";

    //解锁完整版id
    public static string full_version = "full_version";
    //解锁全部内容id
    public static string all_content = "all_content";
    //解锁全部关卡id
    public static string all_level = "all_level";
    //解锁去除广告
    public static string no_ads = "no_ads";
    //游戏链接
    public static string downloadLink = "http://";

    public void Init()
    {
        currentLv = PlayerPrefs.GetInt("CurrentLv", 1);
    }

    public void SaveCurrentlv()
    {
        PlayerPrefs.SetInt("CurrentLv", currentLv);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Returns 1 when nothing has been stored, so the first map level is always open.
    /// </summary>
    public int GetUnlockMapLevel()
    {
        //unlock first level default
        return PlayerPrefs.GetInt("UnlockMapLevel", 1);
    }

    /// <summary>
    /// Only ever raises the stored level: with 3 stored, passing 2 writes nothing while passing 5
    /// stores 5.
    /// </summary>
    public void SetMapLevel(int value)
    {
        if (GetUnlockMapLevel() < value)
        {
            PlayerPrefs.SetInt("UnlockMapLevel", value);
            PlayerPrefs.Save();
        }
    }

    //resetGame
    public void ResetMapLevel()
    {
        PlayerPrefs.SetInt("UnlockMapLevel", 1);
        PlayerPrefs.SetInt("CurrentLv", 1);
        PlayerPrefs.Save();

        currentLv = 1;
    }



    /// <summary>
    /// 是否解锁完整版
    /// </summary>
    /// <returns></returns>
    public bool GetUnlockFullVersion()
    {
        if (PlayerPrefs.GetInt(UnlockManager.full_version, 0) == 1)
        {
            return true;
        }

        if (PlayerPrefs.GetInt(UnlockManager.all_content, 0) == 1 && PlayerPrefs.GetInt(UnlockManager.all_level, 0) == 1)
        {
            if (PluginManager.Instance.IsAdRemovedByIAP)
            {
                return true;
            }

            return false;

        }

        return false;
    }

    /// <summary>
    /// 保存解锁完整版
    /// </summary>
    public void SaveUnlockFullVersion()
    {
        PlayerPrefs.SetInt(UnlockManager.full_version, 1);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// 是否解锁全部内容
    /// </summary>
    /// <returns></returns>
    public bool GetUnlockAllContent()
    {
        if (PlayerPrefs.GetInt(UnlockManager.full_version, 0) == 1)
        {
            return true;
        }

        if (PlayerPrefs.GetInt(UnlockManager.all_content, 0) == 1)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// 保存解锁全部内容
    /// </summary>
    public void SaveUnlockAllContent()
    {
        PlayerPrefs.SetInt(UnlockManager.all_content, 1);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// 是否解锁全部关卡
    /// </summary>
    /// <returns></returns>
    public bool GetUnlockAllLevel()
    {
        if (PlayerPrefs.GetInt(UnlockManager.full_version, 0) == 1)
        {
            return true;
        }

        if (PlayerPrefs.GetInt(UnlockManager.all_level, 0) == 1)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// 保存解锁全部关卡
    /// </summary>
    public void SaveUnlockAllLevel()
    {
        PlayerPrefs.SetInt(UnlockManager.all_level, 1);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// 地图界面，某个物品是否已经被解锁
    /// </summary>
    public bool GetMapSceneUnlockStatus(string id)
    {
        if (GetUnlockFullVersion())
        {
            return true;
        }

        if (GetUnlockAllLevel())
        {
            return true;
        }

        return PlayerPrefs.GetInt(id, 0) > 0;
    }

    /// <summary>
    /// 地图界面，某个物品被解锁
    /// </summary>
    /// <param name="id">Identifier.</param>
    public void SaveMapSceneUnlocked(string id)
    {
        PlayerPrefs.SetInt(id, 1);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// 道具界面，某个图标是否已经被解锁
    /// </summary>
    public bool GetSideIconUnlockStatus(ToolIconButton icon)
    {
        if(PlayerPrefs.GetInt(full_version,0)==1)
        {
            return true;
        }

        if(icon.iapShopType==IapPopUp.IapShopType.Full_Decora && PlayerPrefs.GetInt(all_content,0)==1)
        {
            return true;
        }

        if(icon.iapShopType==IapPopUp.IapShopType.Full_Level && PlayerPrefs.GetInt(all_level,0)==1)
        {
            return true;
        }


        if (icon.lockType==ToolIconButton.LockType.Video && !string.IsNullOrEmpty(icon.id) && PlayerPrefs.HasKey(icon.id))
        {
            // long.Parse throws if the stored string is not a whole number.
            long now = long.Parse(PlayerPrefs.GetString(icon.id));

            // Ticks are 100 ns units, so multiplying by 1e-7 gives seconds: a gap of
            // 432,000,000,000 ticks is 43,200 s, which is 12 hours, so the icon stays unlocked.
            float diff = (float)((DateTime.Now.Ticks - now) * 1e-7);

            //diff 秒
            float hours = diff / 3600;

            //是否小于24小时
            if (hours < 24)
            {
                return true;
            }
        }

        return false;
    }


    /// <summary>
    /// 道具界面，某个图标被解锁
    /// </summary>
    public void SaveSideIconUnlock(ToolIconButton icon)
    {
        if (!string.IsNullOrEmpty(icon.id))
        {
            PlayerPrefs.SetString(icon.id, DateTime.Now.Ticks.ToString());
            PlayerPrefs.Save();
        }
    }


    /// <summary>
    /// Writes the same tick timestamp as the icon and tool savers, for callers that have only an
    /// id.
    /// </summary>
    public void SaveById(string id)
    {
        if (!string.IsNullOrEmpty(id))
        {
            PlayerPrefs.SetString(id, DateTime.Now.Ticks.ToString());
            PlayerPrefs.Save();
        }
    }





    //道具状态


    /// <summary>
    /// 某个道具是否已经被解锁
    /// </summary>
    public bool GetToolUnlockStatus(BaseTool icon)
    {
        if (PlayerPrefs.GetInt(full_version, 0) == 1)
        {
            return true;
        }

        if (PlayerPrefs.GetInt(all_level, 0) == 1)
        {
            return true;
        }

        if (icon.lockType == BaseTool.LockType.Video && !string.IsNullOrEmpty(icon.id) && PlayerPrefs.HasKey(icon.id))
        {
            long now = long.Parse(PlayerPrefs.GetString(icon.id));

            float diff = (float)((DateTime.Now.Ticks - now) * 1e-7);

            //diff 秒
            float hours = diff / 3600;

            //是否小于24小时
            if (hours < 24)
            {
                return true;
            }
        }

        return false;
    }


    /// <summary>
    /// 某个道具被解锁
    /// </summary>
    public void SaveToolUnlock(BaseTool icon)
    {
        if (!string.IsNullOrEmpty(icon.id))
        {
            PlayerPrefs.SetString(icon.id, DateTime.Now.Ticks.ToString());
            PlayerPrefs.Save();
        }
    }






    /// <summary>
    /// 保存拿去评价
    /// </summary>
    public void SaveRateused()
    {
        PlayerPrefs.SetInt("rate_us", 1);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// 是否用过评价
    /// </summary>
    /// <returns></returns>
    public bool GetRateused()
    {
        return PlayerPrefs.GetInt("rate_us", 0) == 1;
    }


    /// <summary>
    /// Reads the stored count and stores one more: a stored 4 becomes 5, and an absent key becomes
    /// 1.
    /// </summary>
    public void SaveLvCompleteCount()
    {
        PlayerPrefs.SetInt("lv_complete_count", GetLvCompleteCount() + 1);
        PlayerPrefs.Save();
    }

    public void ResetLvCompleteCount()
    {
        PlayerPrefs.SetInt("lv_complete_count", 0);
        PlayerPrefs.Save();
    }

    public int GetLvCompleteCount()
    {
        return PlayerPrefs.GetInt("lv_complete_count", 0);
    }
}
