using UnityEngine;

public class LoadScene : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
        // Adds build index 2 to the open scenes without unloading the current one.
        Application.LoadLevelAdditive(2);
    }

    // Update is called once per frame
    void Update()
    {

    }
}
