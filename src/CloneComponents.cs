/*
 * Holds one GameObject reference, goTarget, set in the inspector, with no behavior of its own.
 */
using UnityEngine;

public class CloneComponents : MonoBehaviour 
{
    public GameObject goTarget;
}
