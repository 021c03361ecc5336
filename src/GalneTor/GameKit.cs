/*
 * Holds shared settings for the game: a studio name prefix, two page addresses, an editor check
 * and a set of static DEBUG switches. Most switches default to false and can be read or set from
 * anywhere; only the background-music switch depends on the platform.
 */
using UnityEngine;

namespace GalneTor
{
    public class GameKit
    {
        public static string STUDIONAME = "vampirestory1.0_";
        public const string URL_FACEBOOK = "https://social.example/pages/studio-page";
        public const string URL_PRIVACYPOLICY = "http://studio.example/privacy/";

        /// <summary>
        /// True only when the player runs on the Windows or macOS editor platform; every other
        /// platform gives false.
        /// </summary>
        public static bool isEdior
        {
            get
            {
                var isUNITY_EDITOR = false;
                if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
                {
                    isUNITY_EDITOR = true;
                }
                return isUNITY_EDITOR;
            }
        }

        public class DEBUG
        {
            public static bool NOT_REAL_VIDEO = false;
            public static bool NO_LOCK = false;
            public static bool TOOL_NO_LOCK = false;
            public static bool UNLOCK_MAP_LEVEL = false;
            public static bool BUILD_RAW_APK = false;
            public static bool NO_STORY_BOARD = false;
            public static bool NO_STORY = false;
            public static bool NO_PRE_DONE_TOOL = false;
            /// <summary>
            /// Evaluated once, when DEBUG is first used, so background music is off only when
            /// running in one of those two editors.
            /// </summary>
            public static bool NO_BG_MUSIC = true && isEdior;
        }
    }
}
