using UnityEngine;

// Marks an object the player's auto-aim may pick (GTAThirdPersonUserControl finds the enabled ones).
public class TargetableObject : MonoBehaviour
{
}
