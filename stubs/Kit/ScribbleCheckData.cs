// Stands in for the helper library's ScribbleCheckData: an asset listing the check points of a scribble/foam zone
// (local to the zone's container) and the grid spacing they were laid out with.
using System.Collections.Generic;
using UnityEngine;

public class ScribbleCheckData : ScriptableObject
{
    public List<Vector2> checkPoints = new List<Vector2>();
    public Vector2 gridSize;
}
