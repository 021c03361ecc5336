/*
 * Holds target nodes and preload entries. Awake reuses sprites already cached in
 * BasePageManager.loadedSprite, UpdateRandomTarget gives every node a random index, and
 * CheckFinishUpdate reports when no node is still updating.
 */
using UnityEngine;
using GalneTor;

public class MatchPKModel : MonoBehaviour {
    public TargetNode[] targets;
    public PreloadKit[] preloads;

    [HideInInspector]
    public const int TARGET_COUNT = 6;
  
    void Awake ()
    {
        foreach (var item in preloads) {
            if (BasePageManager.loadedSprite.ContainsKey(item.assetInfo.path)) {
                item.loadSprite = BasePageManager.loadedSprite[item.assetInfo.path];
            }
        }
       
    }

    // Update is called once per frame
    void Update () {
	
	}

	public void UpdateRandomTarget()
    {
        foreach(TargetNode node in targets)
        {
            // The int overload excludes 100, so this gives 1–99. Mod 6 gives 0–5, and 0 becomes 6:
            // for example, 42 gives 0 then 6, and 13 gives 1. The result is always 1 to
            // TARGET_COUNT.
            int index = Random.Range(1, 100);
            index %= TARGET_COUNT;
            if (index == 0) index = TARGET_COUNT;
            node.UpdateIndex(index);
        }
    }

    public bool CheckFinishUpdate()
    {
        // Stays true when no node is updating, including when targets is empty.
        bool done = true;
        foreach(TargetNode node in targets)
        {
            if(node.isUpdating)
            {
                done = false;
                break;
            }
        }
        return done;
    }
}
