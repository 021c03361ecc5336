/*
 * Declares an empty SceneName class deriving from Singleton<SceneName> with a private constructor.
 */
using UnityEngine;

namespace GalneTor
{
    public class SceneName : Singleton<SceneName> {
		
        private SceneName()
        {
        }
    }
}
