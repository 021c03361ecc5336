// Stands in for the publisher SDK's ModuleManager: the game reports each module (scene) it enters, saying whether
// ads are allowed there. Offline no ad is ready, so it only records the calls.
using System.Collections.Generic;
using UnityEngine;

public class ModuleManager
{
    static ModuleManager instance;

    static ModuleManager()
    {
        Host.OnReset += () => instance = null;
    }

    public static ModuleManager Instance
    {
        get
        {
            if (instance == null)
                instance = new ModuleManager();
            return instance;
        }
    }

    public readonly List<(string module, bool showAd)> entered = new List<(string module, bool showAd)>();

    public void EnterModule(string moduleName, bool showAd = true)
    {
        entered.Add((moduleName, showAd));
    }
}
