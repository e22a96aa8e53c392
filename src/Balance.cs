/*
 * Loads the shared static balance from PlayerPrefs (1000 if never saved), then every half second
 * shows it in the attached Text and saves it back.
 */
using UnityEngine;
using UnityEngine.UI;

public class Balance : MonoBehaviour
{
    public static int balance = 1000;
    private Text txt;

    private void Start()
    {
        balance = PlayerPrefs.GetInt("balance", balance);

        txt = GetComponent<Text>();

        InvokeRepeating("Work", 0, 0.5f);
    }

    private void Work()
    {
        txt.text = "" + balance;
        PlayerPrefs.SetInt("balance", balance);
    }
}
