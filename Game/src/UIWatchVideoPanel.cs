/*
 * Holds only the States enum, which names the panel's loading, reward and negative states.
 */
using UnityEngine;

public class UIWatchVideoPanel : MonoBehaviour
{
    public enum States
    {
        LOADING,
        REWARD,
        NEGATIVE
    }
}
