/*
 * Sets the first child Image to startColor, waits initialDelay seconds, then lowers its alpha
 * toward 0 by Time.deltaTime / fadeDuration each frame. The object is destroyed once alpha is at
 * or below 0.05.
 */
using UnityEngine;
using UnityEngine.UI;

public class Fade : MonoBehaviour {
    public Color startColor;
    public float fadeDuration = 1;
    public float initialDelay = 3;
    float timeLeft = 0.5f;
    private Image image;
    Color defaultColor;

    // Use this for initialization
    void Start () {
        image = GetComponentInChildren<Image>();
        timeLeft = fadeDuration;
        image.color = startColor;
        defaultColor = image.color;
    }

    // Update is called once per frame
    void Update () {
        if(initialDelay > 0)
        {
            initialDelay -= Time.deltaTime;
            return;
        }
        // With alpha 1 and fadeDuration 1, alpha falls by 1 per second, so it reaches 0.05 about
        // 0.95 s after the delay ends.
        if (defaultColor.a > 0.05f)
        {
            defaultColor.a = Mathf.MoveTowards(defaultColor.a, 0, Time.deltaTime / fadeDuration);
            image.color = defaultColor;
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
