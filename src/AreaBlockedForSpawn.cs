/*
 * Marks an invisible box region where spawning is refused. Its renderer is destroyed at start, and
 * its transform stays in the shared blocked-areas list only while the component is enabled.
 */
using UnityEngine;
using CharacterAIBehaviour.OnFixedUpdate;

public class AreaBlockedForSpawn : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
        if (GetComponent<Renderer>())
        {
            Destroy(GetComponent<Renderer>());
        }
    }

    private void OnEnable()
    {
        StaticDrivingByRoadsPathBuilder.AreasBlockedForSpawn.Add(transform);
        Debug.Log("Add");
    }
    private void OnDisable()
    {
        StaticDrivingByRoadsPathBuilder.AreasBlockedForSpawn.Remove(transform);
        Debug.Log("Remove");
    }
}
