/*
 * Asks MiniMapMarksController for a minimap mark on enable and returns it on disable. When the
 * mark arrives through SetMark, it targets this transform, and its color and scale are set from
 * Color and Scale every frame.
 */
using UnityEngine;

// Shows its object on the minimap with Color and Scale while enabled.
public class IndicateObjOnMap : MonoBehaviour
{
    public Color Color = Color.green;
    public Vector3 Scale = Vector3.one * 0.5f;

    MiniMapMark mark;

    void OnEnable()
    {
        MiniMapMarksController.RequestMark(SetMark);
    }

    void OnDisable()
    {
        MiniMapMarksController.ReturnMark(mark);
        mark = null;
    }

    void SetMark(MiniMapMark m)
    {
        mark = m;
        mark.Target = transform;
        // Applies color and scale at once instead of waiting for the next frame.
        Update();
    }

    void Update()
    {
        // Update does nothing until SetMark has delivered a mark.
        if (!mark)
            return;
        mark.SetColor(Color);
        mark.transform.localScale = Scale;
    }
}
