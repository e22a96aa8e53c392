using UnityEngine;

// Where and how big a notification shows.
public class UINotificationParameters
{
    public Vector2 position;
    public Vector2 size;

    public static readonly UINotificationParameters TopSmall = new UINotificationParameters
    {
        position = new Vector2(0, 300),
        size = new Vector2(400, 80)
    };
}
