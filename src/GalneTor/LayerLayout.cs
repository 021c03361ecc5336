/*
 * Declares LayerLayout as an empty class with no fields or methods.
 */
using UnityEngine;


namespace GalneTor
{
    public class LayerLayout
    {
	}
}
