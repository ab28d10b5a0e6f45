using UnityEngine;

/// <summary>
/// Which environment (development or production) the outside services talk to, chosen by the
/// build.
/// </summary>
public class ServicesEnvironments : MonoBehaviour
{
    public enum Environment
    {
        DEV,
        PROD
    }

    public static ServicesEnvironments Instance { get; private set; }

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public Environment GetEnvironment()
    {
        return PluginsUtils.IsDevelopmentBuild() ? Environment.DEV : Environment.PROD;
    }

    public bool IsProduction()
    {
        return GetEnvironment() == Environment.PROD;
    }
}
