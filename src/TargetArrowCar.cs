/*
 * Puts an arrow over this car at start. If destroyIsQuestComplete is set, the car is destroyed
 * when any quest completes, and the arrow then removes itself as its target is gone.
 */
using UnityEngine;

public class TargetArrowCar : MonoBehaviour
{
	public JoinArrow.ColorArrow type;
    public bool destroyIsQuestComplete;
    public bool isBigCar = true;

	void Start ()
	{
		JoinArrow.TargetArrowCar (gameObject, type, isBigCar);
		if (!destroyIsQuestComplete)
			Destroy (this);
	}

    void OnEnable()
    {
        if (destroyIsQuestComplete)
        {
            GTAQuestSystem.OnQuestCompleted += QuestComplete;
        }
    }
    void OnDisable()
    {
        if (destroyIsQuestComplete)
        {
            GTAQuestSystem.OnQuestCompleted -= QuestComplete;
        }
    }

    void QuestComplete(bool result)
    {
        Destroy(gameObject);
    }
}
