/*
 * Keeps the attached collider switched on by setting its enabled flag to true every frame.
 */
using UnityEngine;

public class ColliderEnablerKostil : MonoBehaviour 
{
	private Collider _collider;

	// Use this for initialization
	void Start () 
	{
		_collider = GetComponent<Collider>();
	}

	void Update () 
	{
		_collider.enabled = true;
	}
}
