/*
 * Waypoint node of a directed graph that also runs in the editor. list_otm holds the outgoing
 * links, and GetNext picks one at random or returns this node when there are none, so a dead end
 * keeps a follower in place. In edit mode, gizmos draw each node as a cube and each link as a
 * green line with a blue cube three units before its end to show direction.
 */
using System.Collections.Generic;
using UnityEngine;


[ExecuteInEditMode]
public class CarWayPoint : MonoBehaviour {

    public enum Mark
    {
        none,
        upper,
        down,
        left,
        right,
    }

    public Mark mark;

    public List<CarWayPoint> list_otm = new List<CarWayPoint>(); 
    public List<CarWayPoint> _previousWaypoints = new List<CarWayPoint>();


    [ContextMenu("Clone")]
    private void CloneWaypoint()
    {
        var clone = Instantiate(this, transform.position, transform.rotation); // Instantiate new waypoint

        // The copy starts with this waypoint's links, so they must be removed for it to become the
        // new end of the chain.
        clone.list_otm.Clear(); //Empty waypoint's OTMs

        list_otm.Add(clone); // Add its new waypoint as an OTM.
        
        clone.transform.SetParent(transform.parent); // Set it not as a child.

        clone.gameObject.name = "Waypoint";
    }

    void OnDrawGizmos()
    {
        if (Application.isPlaying) return;

        Gizmos.color = new Color(1, 1, 1, .5f);
        Gizmos.DrawCube(transform.position, Vector3.one * 5);
        if (list_otm.Count > 0)
        {
            for (int i = 0; i < list_otm.Count; i++)
            {
                // отрисовка линии если клонируешь точку
                if (list_otm[i] == null) continue;

                Gizmos.color = Color.green;

                Vector3 from = transform.position + Vector3.up;
                Vector3 to = list_otm[i].transform.position + Vector3.up;

                Gizmos.DrawLine(from, to);

                Gizmos.color = Color.blue;

                Vector3 diff = to - from;
                float diffMag = diff.magnitude;
                Vector3 direction = diff/diffMag;

                Gizmos.DrawCube(to - direction * 3, Vector3.one);
            }
        }
    }

    public CarWayPoint GetNext()
    {
        if (list_otm == null)return this;
        if (list_otm.Count <= 0) return this;

        return list_otm[Random.Range(0, list_otm.Count)];
    }
}
