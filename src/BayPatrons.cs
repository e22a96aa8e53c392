/*
 * Clicking trades 100 of the shared balance for 100 patrons, but only when the balance covers it.
 */
using UnityEngine;

public class BayPatrons : MonoBehaviour {

	// Use this for initialization
	void Start ()
    {
	
	}
    public void OnClick()
    {
        if (Balance.balance >= 100)
        {
            Balance.balance -= 100;
            PatronsText.patronsCount += 100;
        }
    }
}
