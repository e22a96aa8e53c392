/*
 * Bends a humanoid's spine and shoulders toward an aim direction. The constructor caches the
 * bones, and each ManualUpdate call nudges two running offsets and rotates the bones by them in
 * world space, about the character's up and right axes. A zero vector resets both offsets and
 * rotates nothing.
 */
using UnityEngine;

public class ThirdPersonalAimController  {

	private Transform _boneSpine;
	private Transform _boneLeftShoulder;
	private Transform _boneRightShoulder;

	private Transform _transform;

	private float _curSpineAngleOffset;
	private float _curShouldersAngleOffset;

	public ThirdPersonalAimController(Animator animator, Transform thisTrans)
	{
		_boneSpine = animator.GetBoneTransform(HumanBodyBones.Spine);
		_boneLeftShoulder = animator.GetBoneTransform(HumanBodyBones.LeftShoulder);
		_boneRightShoulder = animator.GetBoneTransform(HumanBodyBones.RightShoulder);

		_transform = thisTrans;
	}

	public void ManualUpdate(Vector3 pointRelativeFireSpot)
	{
		if (pointRelativeFireSpot == Vector3.zero)
		{
			_curSpineAngleOffset = 0f;
			_curShouldersAngleOffset = 0f;
			return;
		}

		pointRelativeFireSpot.Normalize();

		// Each call changes an offset by at most 10. For example, with (0.6, 0.8, 0) the spine
		// offset gains 6 within ±40, and the shoulder offset loses 8 but is held to 10–30, so from
		// 0 it becomes 10.
		_curSpineAngleOffset += pointRelativeFireSpot.x * 10f;
		_curSpineAngleOffset = Mathf.Clamp(_curSpineAngleOffset, -40f, 40f);
		_boneSpine.Rotate(_transform.up, _curSpineAngleOffset, Space.World);

		_curShouldersAngleOffset -= pointRelativeFireSpot.y * 10f;
		_curShouldersAngleOffset = Mathf.Clamp(_curShouldersAngleOffset, 10f, 30f);
		_boneLeftShoulder.Rotate(_transform.right, _curShouldersAngleOffset, Space.World);
		_boneRightShoulder.Rotate(_transform.right, _curShouldersAngleOffset, Space.World);
	}
}
