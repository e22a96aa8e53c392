/*
 * Shows a short message by sliding a text element and its panel onto the screen with LeanTween,
 * then sliding them off in opposite directions.
 */
using UnityEngine;
using UnityEngine.UI;

public class EventQuestUI : MonoBehaviour
{
    [SerializeField] private Text _textUI;
    [SerializeField] private GameObject _panelUI;

    public static EventQuestUI Instance;

    public Text TextUI
    {
        get => _textUI;
        set => _textUI = value;
    }

    private void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        _textUI.text = "Text UI";
    }

    public void ShowTextUI(string currentText)
    {
        TextUI.text = currentText;
        LeanTween.moveX(TextUI.GetComponent<RectTransform>(), 0, .2f);
        // The exit tweens start after a three-second delay, so each message holds for about three
        // seconds after its 0.2-second slide-in.
        LeanTween.moveX(TextUI.GetComponent<RectTransform>(), 1020, .2f).setDelay(3);
        LeanTween.moveX(_panelUI.GetComponent<RectTransform>(), 0, .2f);
        LeanTween.moveX(_panelUI.GetComponent<RectTransform>(), -1020, .2f).setDelay(3);
    }
}
