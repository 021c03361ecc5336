/*
 * Shows this object only while GameKit.isEdior is true, checked once in Awake.
 */
using UnityEngine;

namespace GalneTor
{
    [ExecuteInEditMode]
    public class BannerKit : MonoBehaviour
    {
        // Use this for initialization
        void Awake()
        {
            gameObject.SetActive(GameKit.isEdior);
        }
    }
}
