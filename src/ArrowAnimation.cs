/*
 * Floats an arrow above a target. Each Update places this object at the target plus height, while
 * its first child bobs between two local heights and spins. The arrow hides while the target is
 * inactive, and destroys itself once the target is destroyed or the arrow is disabled.
 */
using UnityEngine;

public class ArrowAnimation : MonoBehaviour
{
	public Transform targetGoal;

	bool verticalDirection;

	public float speedVertical = 1.0f;
	public float distanceVertical = 10.0f;

	float targetUpPosition;
	float targetDownPosition;

	Transform m_transformTaget;

	public Vector3 deltaRotate;

	public float height=2.4f;

	Transform m_transform;
	MeshRenderer m_meshRenderer;		

	void OnDisable()
	{
		Destroy(gameObject);

	}


	void Awake()
	{
		
		// The first child is the part that bobs and rotates; the root only follows the target.
		m_transformTaget = transform.GetChild(0);
		m_transform = transform;
		m_meshRenderer=GetComponentInChildren<MeshRenderer>();

	}
		

	void Start()
	{
			Vector3 verticalPositionArrow=m_transformTaget.localPosition;
			targetUpPosition = verticalPositionArrow.y + distanceVertical;
			targetDownPosition = verticalPositionArrow.y - distanceVertical;

	}


	void Update ()
	{
		if (!targetGoal)
		{
			Destroy (gameObject);
			return;
		}

		m_meshRenderer.enabled= targetGoal.gameObject.activeInHierarchy;
		if(!m_meshRenderer.enabled)
			return;
		
		
		m_transform.position = targetGoal.position + Vector3.up*height;

		// Motion starts downward because verticalDirection defaults to false, and the spin
		// direction flips with the travel direction.
		if (verticalDirection) {

			Vector3 verticalPositionLocal=m_transformTaget.localPosition;
			verticalPositionLocal.y = Mathf.MoveTowards (verticalPositionLocal.y, targetUpPosition, Time.deltaTime * speedVertical);

			m_transformTaget.localPosition = verticalPositionLocal;

			if (verticalPositionLocal.y >= targetUpPosition) {
				verticalDirection = false;
			}

			m_transformTaget.Rotate (deltaRotate * Time.deltaTime); 

		} else {
			Vector3 verticalPositionLocal=m_transformTaget.localPosition;

			verticalPositionLocal.y = Mathf.MoveTowards (verticalPositionLocal.y, targetDownPosition, Time.deltaTime * speedVertical);

			m_transformTaget.localPosition = verticalPositionLocal;

			if (verticalPositionLocal.y <= targetDownPosition) {
				verticalDirection = true;
			}

			m_transformTaget.Rotate (-deltaRotate * Time.deltaTime);
		}
	}



	public void UpdateNewArrowPosition(Transform target, float height)
	{
		this.height=height;

		targetGoal = target;
		// Bounds come from the child's current local y, so at y 0 with distanceVertical 10 it bobs
		// between -10 and 10. Awake must already have run, and Instantiate ensures that before
		// this call.
		Vector3 verticalPositionArrow=m_transformTaget.localPosition;
		targetUpPosition = verticalPositionArrow.y + distanceVertical;
		targetDownPosition = verticalPositionArrow.y - distanceVertical;

	}
}
