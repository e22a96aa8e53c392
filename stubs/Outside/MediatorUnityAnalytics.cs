// Stand-in for the game's analytics mediator (outside service that can't be had; written from its callers): records each event by name.
using System.Collections.Generic;
using UnityEngine;

public static partial class MediatorUnityAnalytics
{
    public static readonly List<string> events = new List<string>();

    static MediatorUnityAnalytics()
    {
        EngineHost.OnReset += events.Clear;
    }

    static void Log(string name)
    {
        events.Add(name);
    }

    public static void LevelUp(int level) { Log("LevelUp"); }
    public static void ClickButton(string button) { Log("ClickButton"); }
    public static void OfferRewardedVideo() { Log("OfferRewardedVideo"); }
    public static void ShowRewardedVideo() { Log("ShowRewardedVideo"); }
    public static void CasinoRewardedVideo() { Log("CasinoRewardedVideo"); }
    public static void OpenCasino(int level, int gold) { Log("OpenCasino"); }
    public static void CasinoStartSpinButton(int gold) { Log("CasinoStartSpinButton"); }
    public static void CasinoWonMoney(int count) { Log("CasinoWonMoney"); }
    public static void CasinoLostMoney(int count) { Log("CasinoLostMoney"); }
    public static void OpenHotdog(int health, int stamina) { Log("OpenHotdog"); }
    public static void OpenIcecream(int health, int stamina) { Log("OpenIcecream"); }
}
