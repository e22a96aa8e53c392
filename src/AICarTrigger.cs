/*
 * Every physics step tests a sphere of the given radius, centred five units ahead of the object,
 * against the layers in mask and stores in Detect whether anything overlapped; the editor draws
 * that same sphere in green.
 */
using UnityEngine;

public class AICarTrigger : MonoBehaviour {
	
	[SerializeField ]
	public float radius=3;
	[SerializeField]
	[Range(0f,100f)]
	public float stoppingChance; //Chance to stop when someone got into trigger

	bool _detect;
	public LayerMask mask;

	public bool Detect { get { return _detect; } set { _detect = value; } }
	
	void FixedUpdate()
    {
		_detect = Check();
	}

    void OnDrawGizmos()
    {
		Gizmos.color = Color.green;
		Gizmos.DrawWireSphere(transform.position + transform.forward * 5, radius);
    }

    bool Check()
    {
        Collider[] hit = Physics.OverlapSphere(transform.position + transform.forward * 5, radius, mask.value);
        if (hit.Length > 0)
        {
            
            return true;
        }
        return false;
    }
}
