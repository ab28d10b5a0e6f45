/*
 * Declares an empty MonoBehaviour component that holds no fields and defines no behaviour.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIInputBlocker : MonoBehaviour {
}
