// Stand-in for the LeanTween tweening asset (outside code, not rebuilt; written from its callers): moveX, linear, on the frame loop.
using System.Collections.Generic;
using UnityEngine;

public partial class LTDescr
{
    internal RectTransform rect;
    internal float from, to, time, delay, elapsed;
    internal bool started;

    public LTDescr setDelay(float delay)
    {
        this.delay = delay;
        return this;
    }

    // Moves one frame on; false when done.
    internal bool Step(float dt)
    {
        if (!rect)
            return false;
        if (delay > 0)
        {
            delay -= dt;
            return true;
        }
        if (!started)
        {
            started = true;
            from = rect.anchoredPosition.x;
        }
        elapsed += dt;
        float k = time > 0 ? Mathf.Clamp01(elapsed / time) : 1;
        Vector2 p = rect.anchoredPosition;
        p.x = Mathf.Lerp(from, to, k);
        rect.anchoredPosition = p;
        return k < 1;
    }
}

public static partial class LeanTween
{
    static readonly List<LTDescr> tweens = new List<LTDescr>();

    static LeanTween()
    {
        EngineHost.OnEndOfFrame += () => tweens.RemoveAll(t => !t.Step(Time.deltaTime));
        EngineHost.OnReset += tweens.Clear;
    }

    public static LTDescr moveX(RectTransform rect, float to, float time)
    {
        var d = new LTDescr { rect = rect, to = to, time = time };
        tweens.Add(d);
        return d;
    }
}
