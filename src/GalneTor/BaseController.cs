/*
 * Unity MonoBehaviour whose Start and Update callbacks are left empty.
 */
using UnityEngine;

namespace GalneTor
{
    public class BaseController : MonoBehaviour
    {
        void Start()
        {

        }

        void Update()
        {

        }
    }
}
