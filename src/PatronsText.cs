using UnityEngine;
using UnityEngine.UI;

// Shows and keeps the patrons count, as Balance does the balance.
public class PatronsText : MonoBehaviour
{
    public static int patronsCount;
    private Text txt;


    private void Start()
    {
        patronsCount = PlayerPrefs.GetInt("patrons");
        txt = GetComponent<Text>();
        InvokeRepeating("Work", 0, 0.5f);
    }

    private void Work()
    {
        txt.text = "" + patronsCount;
        PlayerPrefs.SetInt("patrons", patronsCount);
    }
}
