using System;
using UnityEngine;

// Hub of the traffic events: a character got into or out of a car (the seat controller reports them).
public class TrafficEventMaster : MonoBehaviour
{
    private static TrafficEventMaster _instance;

    public Action<CharLife, CarLife> OnGetInTheCar;
    public Action<CharLife, CarLife> OnGetOutTheCar;

    public static TrafficEventMaster Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<TrafficEventMaster>();
            }
            if (_instance == null)
            {
                _instance = new GameObject("TrafficEventMaster").AddComponent<TrafficEventMaster>();
            }
            return _instance;
        }
    }
}
