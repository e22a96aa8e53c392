using UnityEngine;
using UnityEngine.UI;

// Message window with an OK button; a plain window is made in code when the scene has none.
public class AlertWindow : MonoBehaviour
{
    static AlertWindow instance;

    public Text text;
    public Button okButton;


    void Awake()
    {
        instance = this;
    }

    public static void Show(string key)
    {
        if (!instance)
        {
            var go = new GameObject("AlertWindow", typeof(RectTransform));
            instance = go.AddComponent<AlertWindow>();
            instance.text = DialogWindow.AddText(go.transform, "Text", "");
            instance.okButton = DialogWindow.AddButton(go.transform, "OK");
        }
        instance.text.text = XLocalization.Get(key);
        DialogWindow.Listen(instance.okButton, instance.Close);
        instance.gameObject.SetActive(true);
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
}
