// Stand-in for the game's ad service (outside service that can't be had; written from its callers): a rewarded video plays at once.
using System;
using UnityEngine;

public partial class AdsManager : MonoBehaviour
{
    // Set by the host.
    public static bool readyRewardedVideo = true;
    public static bool internetConnection = true;

    static AdsManager instance;

    static AdsManager()
    {
        EngineHost.OnReset += () =>
        {
            instance = null;
            readyRewardedVideo = internetConnection = true;
        };
    }

    public static AdsManager Instance
    {
        get
        {
            if (!instance)
                instance = new GameObject("AdsManager").AddComponent<AdsManager>();
            return instance;
        }
    }

    public static bool IsReadyRewardedVideoStatic()
    {
        return readyRewardedVideo && internetConnection;
    }

    public static bool IsInternetConection()
    {
        return internetConnection;
    }

    public void ShowRewardedVideo(Action onReward)
    {
        if (IsReadyRewardedVideoStatic() && onReward != null)
            onReward();
    }
}
