/*
 * One reel symbol. It loads its sprite from Resources by its object name, which must parse as an
 * integer, and while playing it moves down one cell plus offset each frame, wrapping to the top of
 * the strip.
 */
using UnityEngine;

public class BarrelElement : MonoBehaviour
{
    bool play;
    float timeToMove;

    Barrel barrel;

    float barrelSize;

     void Awake()
    {
        barrel = GetComponentInParent<Barrel>();
    }


    void Start()
    {
        Sprite s = Resources.Load<Sprite>(name);
        GetComponent<UnityEngine.UI.Image>().sprite = s;
        if(int.Parse(name) >= 1 && int.Parse(name) <= 9)
        {
            GetComponent<UnityEngine.UI.Image>().sprite = Resources.Load<Sprite>("0" + name);
        }
    }


    void Update()
    {
        if (play)
        {
            transform.localPosition += new Vector3(0, -(barrel.cellSize + barrel.offset));
            timeToMove -= Time.unscaledDeltaTime;
            if(timeToMove <= 0)
            {
                play = false;
            }
        }

        // With BarrelSize 320 and cellSize 100, passing below -160 sends the cell back to 110.
        if(transform.localPosition.y < -barrel.BarrelSize/2)
        {
            transform.localPosition = new Vector2(0, barrel.BarrelSize/2 - barrel.cellSize/2);
        }
    }

    public void Play(float time)
    {
        play = true;
        timeToMove = time;
    }
}
