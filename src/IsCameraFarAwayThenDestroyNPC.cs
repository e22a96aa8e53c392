using UnityEngine;

// Removes its NPC once the main camera is far from it.
public class IsCameraFarAwayThenDestroyNPC : MonoBehaviour
{
    public float distance = 50f;

    void Update()
    {
        Camera cam = Camera.main;
        if (cam && (cam.transform.position - transform.position).sqrMagnitude > distance * distance)
            Destroy(gameObject);
    }
}
