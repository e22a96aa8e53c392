using UnityEngine;
using UnityEngine.UI;

// A map icon placed at its Target's x/z times mapScale; hidden while it has no target.
public class MiniMapMark : MonoBehaviour
{
    public Transform Target;
    public float mapScale = 1f;

    Image image;

    public Image Image
    {
        get
        {
            if (!image)
                image = GetComponent<Image>();
            return image;
        }
    }

    public void SetColor(Color color)
    {
        Image.color = color;
    }

    void LateUpdate()
    {
        bool show = Target;
        Image.enabled = show;
        if (show)
            GetComponent<RectTransform>().anchoredPosition = new Vector2(Target.position.x, Target.position.z) * mapScale;
    }
}
