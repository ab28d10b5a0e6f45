/*
 * Receives touch messages as "x:y" strings, parses both floats and forwards down and up events to
 * nativePlayerInputsTest; a payload whose parts fail to parse is dropped, and move events are
 * ignored.
 */
using UnityEngine;

public class CallNativeCode : MonoBehaviour
{
    public NativePlayerInputsTest nativePlayerInputsTest;

    long prev = 0;

    public void ReceiveDownEvent(string dataReceived)
    {
        string[] data = dataReceived.Split(":"[0]);

        float f1, f2;
        if (float.TryParse(data[0], out f1) && float.TryParse(data[1], out f2))
        {
            // Flips y about the screen height, e.g. y 100 on a 1920-pixel-high screen becomes
            // 1820.
            f2 = Screen.height - f2;
            nativePlayerInputsTest.StartTouch(f1, f2);
        }
    }

    public void ReceiveMoveEvent(string dataReceived)
    {
    }

    public void ReceiveUpEvent(string dataReceived)
    {
        string[] data = dataReceived.Split(":"[0]);

        float f1, f2;
        if (float.TryParse(data[0], out f1) && float.TryParse(data[1], out f2))
        {
            f2 = Screen.height - f2;
            nativePlayerInputsTest.EndTouch(f1, f2);
        }
    }
}
