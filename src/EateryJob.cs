using UnityEngine;

public class EateryJob : MonoBehaviour
{

    public EateryJob()
    {
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
