/*
 * While enabled, listens for AchievementsManager level-ups. Each one is reported to
 * MediatorUnityAnalytics and starts a coroutine that pulses the alpha of charPanel until
 * StopLevelUp hides the panel again. CurrentCoroutine prevents a second pulse loop from starting.
 * _costilFlashingRughtNow records that pulsing was requested, so OnEnable can resume it after
 * OnDisable stopped it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

public class BacklightCharacterPanel : MonoBehaviour
{
    public static BacklightCharacterPanel Instance;

    public Image charPanel;

    private bool _costilFlashingRughtNow;
    private Coroutine CurrentCoroutine;
    private float constDelta = 0.06f;
    private float delta = 0.06f;
    private float maxAlpha = 1;
    private float minAlpha = 0.1f;

    private void OnEnable()
    {
        AchievementsManager.OnLevelUp += ChangeLevelUp;

        if (_costilFlashingRughtNow && CurrentCoroutine == null)
            CurrentCoroutine = StartCoroutine(ChangeAlfa());
    }

    private void OnDisable()
    {
        AchievementsManager.OnLevelUp -= ChangeLevelUp;

        if (CurrentCoroutine != null)
        {
            StopCoroutine(CurrentCoroutine);
            CurrentCoroutine = null;
        }
    }

    void Start()
    {
        Instance = this;
    }

    public void ChangeLevelUp(int level)
    {
        MediatorUnityAnalytics.LevelUp(AchievementsManager.CurrentLvl);

        if (CurrentCoroutine == null)
            CurrentCoroutine = StartCoroutine(ChangeAlfa());
    }

    public void StopLevelUp()
    {
        if (CurrentCoroutine != null)
        {
            StopCoroutine(CurrentCoroutine);
            CurrentCoroutine = null;
            charPanel.color = new Color(charPanel.color.r, charPanel.color.g, charPanel.color.b, 0);
            _costilFlashingRughtNow = false;
        }
    }

    public void Add500Gold()
    {
        AchievementsManager.AddXP(500);
    }

    /// <summary>
    /// Each fixed step adds delta to alpha, clamped to 0..1, and reverses direction at the bounds:
    /// from alpha 0 it rises 0.06 per step and reaches 1 in about 17 steps, then falls until it is
    /// 0.1 or less. delta is a field, so a restarted loop continues in its last direction.
    /// </summary>
    private IEnumerator ChangeAlfa()
    {
        _costilFlashingRughtNow = true;

        while (true)
        {
            charPanel.color = new Color(charPanel.color.r, charPanel.color.g, charPanel.color.b,
                Mathf.Clamp(charPanel.color.a + delta, 0, 1));

            if (charPanel.color.a <= minAlpha) delta = constDelta;
            if (charPanel.color.a >= maxAlpha) delta = -1 * constDelta;

            yield return new WaitForFixedUpdate();
        };
    }

	// Update is called once per frame
	void Update () 
    {
    }
}
