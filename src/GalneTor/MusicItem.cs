/*
 * Ties a Toggle to the saved "audio" preference, where 1 (the default) means sound on and a toggle
 * that is on means muted. Changing it plays a click, saves 0 or 1 and sets the global listener
 * volume to match.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GalneTor
{
    // 主界面音乐按钮
    [RequireComponent(typeof(Toggle))]
    public class MusicItem : MonoBehaviour
    {
        void Start()
        {
            int isOn = PlayerPrefs.GetInt("audio", 1);
            GetComponent<Toggle>().isOn = isOn == 0 ? true : false;

            GetComponent<Toggle>().onValueChanged.AddListener(OnAudioChange);
        }

        void OnAudioChange(bool flag)
        {
			AudioManager.Instance.PlaySoundEffect("UI/button_common", 1f, 0f); 

            GetComponent<Toggle>().isOn = flag;
            PlayerPrefs.SetInt("audio", flag ? 0 : 1);
            AudioListener.volume = flag ? 0 : 1;
            PlayerPrefs.Save();
        }
    }
}
