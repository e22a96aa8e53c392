using UnityEngine;

public class Gidrant : MonoBehaviour {

    public Transform fontan;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	    // Once the joint is gone, the fountain is spawned and only this component is removed, so
	    // it spawns just once.
	    if (GetComponent<FixedJoint>() == null)
	    {
	        Instantiate(fontan, transform.position, fontan.rotation);
            Destroy(this);
	    }
	}
}
