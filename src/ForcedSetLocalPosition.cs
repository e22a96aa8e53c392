/*
 * Pins the object to the local pose captured at Start and reapplies it every physics step. The
 * pose is captured again on disable only while the stored position is still zero.
 */
using UnityEngine;

public class ForcedSetLocalPosition : MonoBehaviour {

    private Vector3 pos = Vector3.zero;
    private Quaternion rot;
	// Use this for initialization
	void Start () {
	    if (pos == Vector3.zero)
	    {
	        pos = transform.localPosition;
	        rot = transform.localRotation;
	    }
	}

    private void OnDisable()
    {
        Start();
    }

    void FixedUpdate ()
    {
        transform.localPosition = pos;
        transform.localRotation = rot;
    }
}
