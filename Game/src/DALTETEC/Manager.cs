using UnityEngine;

public class Manager<T> : MonoBehaviour where T : Manager<T>
{
    private static T instance;

    /// <summary>The manager; a subclass whose own Awake hides this one's is found in the scene.</summary>
    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<T>();
            }
            return instance;
        }
        private set { instance = value; }
    }

    public static T Get()
    {
        return Instance;
    }

    /// <summary>The manager, added on a new object of its own when there is none yet.</summary>
    public static T GetOrCreate()
    {
        if (Instance == null)
        {
            GameObject holder = new GameObject(typeof(T).Name);
            holder.AddComponent<T>();
        }
        return Instance;
    }

    protected virtual void Awake()
    {
        Instance = (T)this;
    }

    protected virtual void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }
}
