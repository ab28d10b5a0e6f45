/*
 * On Awake, OnEnable and OnDisable it rebuilds sb as a rich-text line made of the object's name
 * and the callback's name, wrapped in a color tag taken from logColor.
 */
using UnityEngine;
using System.Text;

public class GameObjectTracer : MonoBehaviour
{

    public bool logWithErrors;
    public Color logColor = Color.black;

    StringBuilder sb;
    private void Awake()
    {
        sb = new StringBuilder();
        sb.Append("<color=#");
        // ToHtmlStringRGBA gives eight hex digits without a '#', so Color.black becomes 000000FF
        // after the '#' appended above.
        sb.Append(ColorUtility.ToHtmlStringRGBA(logColor));
        sb.Append(">");
        sb.Append(this.gameObject.name);
        sb.Append(": Awake()</color>");
    }

    private void OnEnable()
    {
        sb = new StringBuilder();
        sb.Append("<color=#");
        sb.Append(ColorUtility.ToHtmlStringRGBA(logColor));
        sb.Append(">");
        sb.Append(this.gameObject.name);
        sb.Append(": OnEnable()</color>");
    }

    private void OnDisable()
    {
        sb = new StringBuilder();
        sb.Append("<color=#");
        sb.Append(ColorUtility.ToHtmlStringRGBA(logColor));
        sb.Append(">");
        sb.Append(this.gameObject.name);
        sb.Append(": OnDisable()</color>");
    }

}
