/*
 * Lays out one reel column of BarrelElement children as a vertical strip, and starts all of them
 * spinning for one shared random duration.
 */
using UnityEngine;
using UnityEngine.UI;

public class Barrel : MonoBehaviour
{ 
 
    public float cellSize;
    public float offset;

    BarrelElement[] barrelElements;

    public float BarrelSize;

    void Start()
    {
        barrelElements = GetComponentsInChildren<BarrelElement>();
        BarrelSize = cellSize * barrelElements.Length + offset * (barrelElements.Length - 1);
        for (int i = 0; i < barrelElements.Length; i++)
        {
            barrelElements[i].GetComponent<RectTransform>().sizeDelta = new Vector2(cellSize, cellSize);    
            int index = i - barrelElements.Length / 2;
            // Cells are centred on the middle index. With cellSize 100, offset 10 and three cells,
            // BarrelSize is 320 and the positions are -110, 0 and 110.
            float pos = (index * (cellSize + (i == 0 && i == barrelElements.Length - 1 ? 0 : offset)));
            barrelElements[i].GetComponent<RectTransform>().localPosition = new Vector2(0, pos);
        }
    }

    void Update()
    {
     
    }

    public float Play()
    {
        float t = Random.Range(0.5f, 7);
        foreach(var b in barrelElements)
        {
            b.Play(t);
        } 

        return t;
    }
}
