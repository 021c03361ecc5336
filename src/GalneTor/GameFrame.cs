/*
 * Holds serialized game metadata: public Unity fields plus private enum selections. FramePrivacy
 * turns a FrameStudio choice into a privacy string.
 */
using UnityEngine;

namespace GalneTor
{
    public class FramePrivacy
    {
        public FrameStudio studio
        {
            // Only NORMEREL_STUDIOS_DEV sets privacy here. Other studios leave it unchanged.
            set
            {
                _studio = value;
                switch (_studio)
                {
                    case FrameStudio.NORMEREL_STUDIOS_DEV:
                        privacy = string.Empty;
                        break;
                }
            }
        }

        /// <summary>
        /// Each read re-applies the studio check. For other studios, it returns privacy as stored,
        /// which is null unless set.
        /// </summary>
        public string value
        {
            get
            {
                switch (_studio)
                {
                    case FrameStudio.NORMEREL_STUDIOS_DEV:
                        privacy = string.Empty;
                        break;
                }

                return privacy;
            }
        }

        private FrameStudio _studio;
        private string privacy;

    }

    [System.Serializable]
    public class GameFrame
    {
        public string Studio;
        public string Privacy;
        public string Facebook;

        [HideInInspector]
        public string Name { get { return null; } }
        public string Version { get { return null; } }

        /// <summary>
        /// SerializeField lets Unity save these private enum fields and show them in the Inspector.
        /// </summary>
        [SerializeField]
        private FrameName _name;
        [SerializeField]
        private FrameVersion _version;
        [SerializeField]
        private FrameStudio _studio;

        private FramePrivacy privacy;
        private FrameFaceBook facebook;
    }
}
