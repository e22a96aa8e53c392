/*
 * Editor context-menu tools that rescale child transforms and collider sizes by the ratio newScale
 * / lastScale.
 */
using UnityEngine;


public class ApllayChildsAfterChangeScaleModels : MonoBehaviour
{
	public float newScale=1f;
	public float lastScale=1f;

	
    [ContextMenu("Applay Transform")]
	void Applay ()
	{

		// GetComponentsInChildren also returns this transform, hence the skip below. With
		// lastScale 1 and newScale 2, each child offset doubles, and lastScale is not updated, so
		// each run applies the ratio again.
		Transform[] child=transform.GetComponentsInChildren<Transform>();

        foreach (var item in child)
        {
			if(item!=transform)
				item.localPosition*=newScale/lastScale;
		}

    }

	[ContextMenu("Box Clolliders")]
	void ApplayBoxClolliders ()
	{

		BoxCollider[] child=transform.GetComponentsInChildren<BoxCollider>();

		foreach (var item in child)
		{
			item.size*=newScale/lastScale;
		}

	}


	[ContextMenu("Whell Clolliders")]
	void ApplayWhellClolliders ()
	{

		WheelCollider[] child=transform.GetComponentsInChildren<WheelCollider>();

		foreach (var item in child)
		{
			item.radius*=newScale/lastScale;
		}

	}
		
}
