/*
 * Keeps one notification panel: ShowNotification fills the shared instance with icon, message,
 * timeout and click action, building a bare panel on a canvas if no live instance exists, and
 * activates it; Update hides it once the time runs out, and a click hides it before running the
 * action.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

// A notification that hides after some seconds; clicking it calls onClick.
// A plain one is made in code, on the scene's canvas, when the scene has none.
public class UINotification : MonoBehaviour
{
    /// <summary>
    /// The last instance to awake; every call reuses it, so a new notification replaces one still
    /// showing.
    /// </summary>
    static UINotification instance;

    public Image icon;
    public Text text;
    public Button button;

    float timeLeft;
    bool realtime;
    Action onClick;


    void Awake()
    {
        instance = this;
    }

    // realtime: seconds count in unscaled time (shown while the game is paused).
    public static void ShowNotification(Sprite sprite, string message, float seconds, bool realtime, Action onClick, UINotificationParameters parameters)
    {
        // Unity's bool check is false for a destroyed instance too, so a fresh panel is built
        // then.
        if (!instance)
        {
            var go = new GameObject("UINotification", typeof(RectTransform));
            var canvas = FindObjectOfType<Canvas>();
            if (!canvas)
                canvas = new GameObject("Canvas", typeof(RectTransform), typeof(GraphicRaycaster)).AddComponent<Canvas>();
            go.transform.SetParent(canvas.transform, false);
            instance = go.AddComponent<UINotification>();
            instance.button = go.AddComponent<Button>();
            var iconGo = new GameObject("Icon", typeof(RectTransform));
            iconGo.transform.SetParent(go.transform, false);
            instance.icon = iconGo.AddComponent<Image>();
            instance.text = DialogWindow.AddText(go.transform, "Text", "");
        }
        UINotification n = instance;
        if (n.icon)
        {
            n.icon.sprite = sprite;
            n.icon.enabled = sprite != null;
        }
        n.text.text = message;
        // Example: seconds 3 with realtime true hides after 3 unscaled seconds, even while
        // timeScale is 0.
        n.timeLeft = seconds;
        n.realtime = realtime;
        n.onClick = onClick;
        var rt = n.transform as RectTransform;
        if (rt != null && parameters != null)
        {
            rt.anchoredPosition = parameters.position;
            rt.sizeDelta = parameters.size;
        }
        DialogWindow.Listen(n.button, n.Click);
        n.gameObject.SetActive(true);
    }

    void Update()
    {
        timeLeft -= realtime ? Time.unscaledDeltaTime : Time.deltaTime;
        if (timeLeft <= 0)
            gameObject.SetActive(false);
    }

    void Click()
    {
        Action a = onClick;
        // Hiding comes before the action, so an action that calls ShowNotification keeps its new
        // panel visible.
        gameObject.SetActive(false);
        if (a != null)
            a();
    }
}
