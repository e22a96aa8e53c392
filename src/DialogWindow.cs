/*
 * Shows one shared yes/no dialog. Show sets the text, stores the callbacks and opens the window,
 * first building a bare window with a text and two buttons when no instance exists. Yes and No
 * take their callback, clear both callbacks and hide the window, then invoke it, so a callback can
 * call Show again without its new callbacks being wiped. AlertWindow builds its own window with
 * the same static helpers.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

// Yes/No dialog; a plain window is made in code when the scene has none.
public class DialogWindow : MonoBehaviour
{
    static DialogWindow instance;

    public Text text;
    public Button yesButton;
    public Button noButton;

    Action onYes;
    Action onNo;


    void Awake()
    {
        instance = this;
    }

    public static void Show(string message, Action onYes, Action onNo = null)
    {
        if (!instance)
        {
            var go = new GameObject("DialogWindow", typeof(RectTransform));
            instance = go.AddComponent<DialogWindow>();
            instance.text = AddText(go.transform, "Text", "");
            instance.yesButton = AddButton(go.transform, "Yes");
            instance.noButton = AddButton(go.transform, "No");
        }
        DialogWindow w = instance;
        w.text.text = message;
        w.onYes = onYes;
        w.onNo = onNo;
        // Listen removes the handler before adding it, so repeated Show calls leave each button
        // with one listener rather than a growing stack.
        Listen(w.yesButton, w.Yes);
        Listen(w.noButton, w.No);
        w.gameObject.SetActive(true);
    }

    public void Yes()
    {
        Action a = onYes;
        Close();
        // onNo defaults to null, and then No only closes the window.
        if (a != null)
            a();
    }

    public void No()
    {
        Action a = onNo;
        Close();
        if (a != null)
            a();
    }

    void Close()
    {
        onYes = onNo = null;
        gameObject.SetActive(false);
    }

    // Plain UI parts for the windows made in code.
    internal static Text AddText(Transform parent, string name, string value)
    {
        // The part is parented with its local values kept; no Canvas or layout is added here.
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        Text t = go.AddComponent<Text>();
        t.text = value;
        return t;
    }

    internal static Button AddButton(Transform parent, string label)
    {
        var go = new GameObject(label, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        go.AddComponent<Image>();
        AddText(go.transform, "Text", label);
        return go.AddComponent<Button>();
    }

    internal static void Listen(Button button, UnityEngine.Events.UnityAction action)
    {
        button.onClick.RemoveListener(action);
        button.onClick.AddListener(action);
    }
}
