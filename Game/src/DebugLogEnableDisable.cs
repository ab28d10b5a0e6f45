/*
 * Both the enable and disable handlers are empty, so this component does nothing.
 */
using UnityEngine;

public class DebugLogEnableDisable : MonoBehaviour {

    void OnEnable()
    {
    }

    void OnDisable()
    {
    }
}
