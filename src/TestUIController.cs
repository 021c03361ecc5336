/*
 * Test UI controller with empty enter, exit and done hooks. Each Unity message method prints its
 * own name, so the console shows when the engine calls it. Update, LateUpdate, FixedUpdate and
 * OnGUI print repeatedly while it is active.
 */
using UnityEngine;
using GalneTor;
using DG.Tweening;
using UnityEngine.UI;

public class TestUIController : MonoBehaviour
{
    public MenuKit menuKit;

    public void OnEnter()
    {

    }

    public void OnExit()
    {

    }


    public void OnSceneDone()
    {

    }

    void Awake()
    {
        print("Awake");
    }

    void Start()
    {
        print("Start");
    }

    void OnEnable()
    {
        print("OnEnable");
    }

    void Update()
    {
        print("Update");
    }

    void LateUpdate()
    {
        print("LateUpdate");
    }

    void FixedUpdate()
    {
        print("FixedUpdate");
    }

    void OnGUI()
    {
        print("OnGUI");
    }

    void OnDisable()
    {
        print("OnDisable");
    }

    void OnDestroy()
    {
        print("OnDestroy");
    }

    /// <summary>
    /// Unity calls Reset only in the editor, when the component is added or reset.
    /// </summary>
    void Reset()
    {
        print("Reset");
    }
}
