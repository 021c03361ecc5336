/*
 * Holds string names for unlock, popup and progress events, and a lazily created single
 * GameManager reached through Instance.
 */
using UnityEngine;
using System.Xml; using GalneTor;

public class GameManager
{

    public const string EVENT_UNLOCK_CONTENT = "event_unlock_content";
    public const string EVENT_UNLOCK_LEVEL = "event_unlock_level";
    public const string EVENT_POPUP = "event_popup";
    public const string EVENT_UIEVENT_SET_PROGRESS = "EVENT_UIEVENT_SET_PROGRESS";

    private static GameManager m_Instance;

    /// <summary>
    /// The first access creates the instance; later ones return that same object.
    /// </summary>
    public static GameManager Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new GameManager();
            }
            return m_Instance;
        }
    }


}
