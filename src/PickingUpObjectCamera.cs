using UnityEngine;
using UnityStandardAssets.Characters.ThirdPerson;

// Part of the camera rig switched on when the player lifts an object; it switches itself off once nothing is held
// (CameraFollowChar pulls the camera back by the held object's mass meanwhile).
public class PickingUpObjectCamera : MonoBehaviour
{
    private void LateUpdate()
    {
        CameraFollowChar follow = CameraFollowChar.inst;
        GTAThirdPersonCharacter character = follow && follow.target ? follow.target.transform.root.GetComponent<GTAThirdPersonCharacter>() : null;
        if (character == null || character.PickUpObjectController == null || character.PickUpObjectController.PickedObject == null)
        {
            enabled = false;
        }
    }
}
