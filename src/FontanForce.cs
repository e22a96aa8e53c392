/*
 * At start, snaps onto ground up to 1 unit below; then, every physics step, gives an upward
 * impulse of 1000 to the root Rigidbody of whatever sits within 2 units above.
 */
using UnityEngine;

public class FontanForce : MonoBehaviour {

	// Use this for initialization
	void Start () {
        RaycastHit hit;

        if (Physics.Raycast(transform.position, Vector3.down, out hit, 1))
        {
            transform.position = hit.point;
        }
	}
	
	void FixedUpdate ()
	{
	    RaycastHit hit;

	    if (Physics.Raycast(transform.position, Vector3.up, out hit, 2))
	    {
	        if (hit.collider.transform.root.GetComponent<Rigidbody>())
	        {
	            hit.collider.transform.root.GetComponent<Rigidbody>().AddForceAtPosition(Vector3.up * 1000, hit.point, ForceMode.Impulse);    
	        }
	    }
    }
}
