// What the player's on-screen buttons may offer now; CarDetecting sets it every frame.
public class PlayerState
{
    private static PlayerState _instance;

    public static PlayerState Instance
    {
        get { return _instance ?? (_instance = new PlayerState()); }
    }

    public bool isCarEnterBtnActive;
    public bool isPickUpObjectBtnActive;
}
