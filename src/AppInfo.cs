/*
 * Instance creates an AppInfo if the scene has none. Setting Pause sets Time.timeScale to 0, and
 * clearing it sets Time.timeScale back to 1.
 */
using UnityEngine;

// Application state; Pause stops game time and lifts it.
public class AppInfo : MonoBehaviour
{
    static AppInfo instance;
    bool pause;


    public static AppInfo Instance
    {
        get
        {
            if (!instance)
                instance = new GameObject("AppInfo").AddComponent<AppInfo>();
            return instance;
        }
    }

    void Awake()
    {
        instance = this;
    }

    public bool Pause
    {
        get { return pause; }
        set
        {
            pause = value;
            Time.timeScale = value ? 0 : 1;
        }
    }
}
