/*
 * Pools MiniMapMark objects under one static controller, which is found or created on demand.
 * RequestMark hands the callback a reused or new mark, and ReturnMark clears the mark's target,
 * hides it and pushes it onto the free list. The list works as a stack, so the last mark returned
 * is the first one reused.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// Hands out map marks (from markPrefab, or made in code) and takes them back for reuse.
public class MiniMapMarksController : MonoBehaviour
{
    static MiniMapMarksController instance;

    public MiniMapMark markPrefab;
    public float mapScale = 1f;

    readonly List<MiniMapMark> free = new List<MiniMapMark>();

    void Awake()
    {
        instance = this;
    }

    public static void RequestMark(Action<MiniMapMark> onMark)
    {
        if (!instance)
            instance = FindObjectOfType<MiniMapMarksController>();
        // A controller built here has no markPrefab, so its marks are built in code on
        // RectTransform objects under it.
        if (!instance)
            instance = new GameObject("MiniMapMarks", typeof(RectTransform)).AddComponent<MiniMapMarksController>();
        onMark(instance.GetMark());
    }

    public static void ReturnMark(MiniMapMark mark)
    {
        if (!mark)
            return;
        mark.Target = null;
        mark.gameObject.SetActive(false);
        // If no controller exists yet, the mark is hidden but not pooled.
        if (instance)
            instance.free.Add(mark);
    }

    MiniMapMark GetMark()
    {
        MiniMapMark mark = null;
        // Pooled marks that were destroyed test false, so the loop drops them until it finds a
        // live one or the list is empty.
        while (!mark && free.Count > 0)
        {
            mark = free[free.Count - 1];
            free.RemoveAt(free.Count - 1);
        }
        if (!mark)
        {
            if (markPrefab)
            {
                mark = Instantiate(markPrefab, transform);
            }
            else
            {
                GameObject go = new GameObject("MiniMapMark", typeof(RectTransform));
                go.transform.SetParent(transform, false);
                go.AddComponent<Image>();
                mark = go.AddComponent<MiniMapMark>();
            }
        }
        mark.mapScale = mapScale;
        mark.transform.localScale = Vector3.one;
        mark.gameObject.SetActive(true);
        return mark;
    }
}
