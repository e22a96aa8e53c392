/*
 * Attaches an arrow to this NPC at start and removes it on destroy.
 */
using UnityEngine;

public class TargetArrowNPC : MonoBehaviour
{
	public JoinArrow.ColorArrow type;

    GameObject _arrow;

	void Start ()
	{
		_arrow = JoinArrow.TargetArrowNPC (gameObject, type);
	}

	void OnDestroy ()
	{
		Destroy(_arrow);
	}
}
