/*
 * Passes a success flag to the scene's first BaseQuest, if one exists.
 */
using UnityEngine;

public class CompleteBaseQuest : MonoBehaviour {

    public void Complete(bool _success)
    {

        BaseQuest _bq = FindObjectOfType<BaseQuest>();
        if (_bq != null)
        {
            _bq.Completed(_success);
        }

    }
}
