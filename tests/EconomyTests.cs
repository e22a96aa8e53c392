/*
 * Covers the economy and UI side of the game: JobsGenerator jobs and the saved rating, the casino
 * (entry dialog, rate limits, payouts, ad doubling, daily bonus and CasinoQuest), restoring by ad
 * through cinema and restore triggers, XP levels with the balance and patrons HUD, and the
 * FlashingImage, Fade and TextRepainter effects. Small builders (Ui, Art, Box, Jobs, Casino,
 * Player) put together the scene objects each test needs. Tests then drive time with Run, press
 * dialog buttons with ClickYes and check gold, PlayerPrefs and UI state.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Jobs and rating, the casino, restore by ad, the progress HUD, UI effects.
public class EconomyTests : SceneTest
{
    /// <summary>
    /// This quest records how it ended. result stays null until OnEnd is called, then holds true
    /// for success and false for failure.
    /// </summary>
    class Quest : BaseQuest
    {
        public bool? result;
        public override void OnEnd(bool r) => result = r;
    }


    /// <summary>
    /// Creates a UI component on a new RectTransform object, optionally under a parent, and sizes
    /// it as a square of `size`. The TextRepainter test depends on that size to decide what lies
    /// inside a panel.
    /// </summary>
    static T Ui<T>(string name, Transform parent = null, float size = 0f) where T : Component
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        ((RectTransform)go.transform).sizeDelta = new Vector2(size, size);
        return go.AddComponent<T>();
    }

    /// <summary>
    /// Makes a sprite that is told apart only by its name.
    /// </summary>
    static Sprite Art(string name)
    {
        var s = Sprite.Create(null, default, default);
        s.name = name;
        return s;
    }

    /// <summary>
    /// Presses Yes on whatever DialogWindow is open. A dialog must exist, or the call fails.
    /// </summary>
    static void ClickYes() => UnityEngine.Object.FindObjectOfType<DialogWindow>().yesButton.onClick.Invoke();

    static UnityStandardAssets.Characters.ThirdPerson.GTAThirdPersonCharacter Player()
    {
        CityScene.Ground();
        var player = CityScene.Player(new Vector3(0f, 0f, -10f));
        // The camera is bound to the player's Rigidbody. The player starts at z = -10, outside the
        // triggers at the origin, so tests can move the player in later.
        CityScene.MainCamera(player.GetComponent<Rigidbody>());
        return player;
    }

    static GameObject Box(string name, Vector3 at)
    {
        var go = new GameObject(name);
        go.transform.position = at;
        var box = go.AddComponent<BoxCollider>();
        box.size = new Vector3(2f, 2f, 2f);
        box.isTrigger = true;
        return go;
    }

    // The jobs generator as the scene holds it: a spawn point child, an enemies prefab, a car prefab, two car waypoints, the HUD.
    static JobsGenerator Jobs()
    {
        var go = new GameObject("Jobs");
        // The object stays inactive while its fields are filled. Awake runs only after the
        // references are set.
        go.SetActive(false);
        new GameObject("Point").transform.SetParent(go.transform);
        var car = EngineHost.Prefab(new GameObject("JobCar"));
        car.AddComponent<Rigidbody>().useGravity = false;
        var a = new GameObject("WP1").AddComponent<CarWayPoint>();
        var b = new GameObject("WP2").AddComponent<CarWayPoint>();
        b.transform.position = new Vector3(0f, 0f, 20f);
        // The two car waypoints are linked to each other in both directions.
        a.list_otm.Add(b);
        b.list_otm.Add(a);
        var j = go.AddComponent<JobsGenerator>();
        // There are two prefabs, an enemies group and a car. The two kinds of job seen later
        // ("Destroy Enemie", "Stop The Car!") match these two.
        j.prefs = new[] { EngineHost.Prefab(new GameObject("Enemies")).transform, car.transform };
        j.messageDestrEnems = Ui<Text>("JobMessage").transform;
        j.messageRatingProblem = Ui<Text>("RatingProblem").transform;
        j.progress = Ui<Image>("Progress");
        j.ratingText = Ui<Text>("Rating");
        j.imageRat = Ui<Image>("RatingIcon");
        j.goodRat = Art("good");
        j.badRat = Art("bad");
        go.SetActive(true);
        return j;
    }

    [Fact]
    public void JobsAppearOnTheTimerAndCompleteRaisesRating()
    {
        var jobs = Jobs();
        var msg = jobs.messageDestrEnems.GetComponent<Text>();
        var seen = new HashSet<string>();
        // Each round waits 0.2 s for a job to appear, checks it is shown with an unfilled progress
        // bar, completes it for +1 rating, and then checks that no job appears in the next 49.9 s.
        for (int i = 1; i <= 3; i++)
        {
            Run(0.2f);
            Assert.True(msg.gameObject.activeSelf);
            seen.Add(msg.text);
            Assert.True(jobs.progress.fillAmount < 1f);
            jobs.Complete();
            Assert.False(msg.gameObject.activeSelf);
            Assert.Equal(i, JobsGenerator.rating);
            Run(49.9f);
            Assert.False(msg.gameObject.activeSelf);
        }
        // Over three jobs, both job texts must appear.
        Assert.Equal(new HashSet<string> { "Destroy Enemie", "Stop The Car!" }, seen);
        Assert.Equal("3", jobs.ratingText.text);
        Assert.Same(jobs.goodRat, jobs.imageRat.sprite);
        jobs.ClearPlayerPrefs();
        // ClearPlayerPrefs removes the saved rating key.
        Assert.False(PlayerPrefs.HasKey("SuperManRating"));
    }

    [Fact]
    public void TimedOutJobLowersRatingAndTheAdHalvesIt()
    {
        // A rating of -4 is saved before the generator starts, so it loads that value.
        PlayerPrefs.SetInt("SuperManRating", -4);
        var jobs = Jobs();
        // For 199.9 s the job is not yet timed out. The next 0.3 s passes the limit, the rating
        // drops by 1 to -5 and is saved.
        Run(199.9f);
        Assert.Equal(-4, JobsGenerator.rating);
        Run(0.3f);
        Assert.Equal(-5, PlayerPrefs.GetInt("SuperManRating"));
        Assert.False(jobs.messageDestrEnems.gameObject.activeSelf);
        Assert.Same(jobs.badRat, jobs.imageRat.sprite);
        Assert.Equal(Color.red, jobs.ratingText.color);
        // The ad halves the rating: the test expects -5 to become -2, half rounded toward zero,
        // and this value is saved too.
        jobs.PromoLook();
        Assert.Equal(-2, JobsGenerator.rating);
        Assert.Equal(-2, PlayerPrefs.GetInt("SuperManRating"));
    }

    // The casino with its door at the origin and five barrels of three elements each; every element of barrel i shows numbers[i].
    static CasinoController Casino(params string[] numbers) => CityScene.Casino(Vector3.zero, Array.ConvertAll(numbers, n => n + n + n));

    [Fact]
    public void CasinoFromTheTriggerSpinsPaysDoublesByAdAndLeavingFailsTheQuest()
    {
        var player = Player();
        var casino = Casino("7", "7", "7", "3", "4");
        var ui = casino.casinoPanel.GetComponent<CasinoUI>();
        var quest = new GameObject("CasinoQuest").AddComponent<Quest>();
        // A wonCount of 1000 cannot be reached with a 125 bet, so this quest can only fail, which
        // happens on leaving.
        quest.gameObject.AddComponent<CasinoQuest>().wonCount = 1000;
        AchievementsManager.AddGold(1000);
        Run(0.1f);
        // Stepping onto the door at the origin opens a dialog. Answering yes shows the panel and
        // pauses time (timeScale 0).
        player.transform.position = Vector3.zero;
        Run(0.1f);
        ClickYes();
        Run(0.1f);
        Assert.True(casino.casinoPanel.gameObject.activeSelf);
        Assert.Equal("1000", ui.moneyText.text);
        Assert.Equal(0f, Time.timeScale);
        // The rate starts at 100. One step up gives 125, and a spin takes it from the gold: 1000 -
        // 125 = 875.
        ui.PlusButton_OnClick();
        Assert.Equal("125", ui.rateText.text);
        ui.PlayButton_OnClick();
        Assert.Equal(875, AchievementsManager.CurrentGold);
        Run(8f);
        // Three equal "7"s pay twice the rate, 250, so the gold becomes 875 + 250 = 1125.
        Assert.Equal(1125, AchievementsManager.CurrentGold);
        Assert.Equal("250", ui.wonText.text);
        Assert.Equal("07", casino.casinoPanel.GetComponentInChildren<BarrelElement>().GetComponent<Image>().sprite.name);
        // The second dialog doubles the win by ad, adding another 250 for 1375. The dialog then
        // closes.
        ClickYes();
        Assert.Equal(1375, AchievementsManager.CurrentGold);
        Assert.Null(UnityEngine.Object.FindObjectOfType<DialogWindow>());
        Assert.Null(quest.result);
        // Closing restores timeScale to 1 and fails the unfinished quest.
        ui.CloseButton_OnClick();
        Assert.False(casino.casinoPanel.gameObject.activeSelf);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(quest.result);
    }

    [Fact]
    public void CasinoQuest_OnceDisabledIsNotFailedByLeaving()
    {
        var casino = Casino("1", "2", "3", "4", "5");
        var quest = new GameObject("CasinoQuest").AddComponent<Quest>();
        // With CasinoQuest disabled, leaving the casino does not end the quest.
        quest.gameObject.AddComponent<CasinoQuest>().enabled = false;
        Run(0.1f);
        casino.Show();
        casino.Close();
        Assert.Null(quest.result);
    }

    [Theory]
    [InlineData(0, "1", "2", "3", "4", "5")]
    [InlineData(150, "1", "1", "2", "3", "4")]
    [InlineData(500, "1", "1", "1", "1", "2")]
    [InlineData(2000, "1", "1", "1", "1", "1")]
    public void Casino_PaysByEqualNumbersAndCompletesTheQuestOnWinnings(int won, params string[] numbers)
    {
        var casino = Casino(numbers);
        var quest = new GameObject("CasinoQuest").AddComponent<Quest>();
        quest.gameObject.AddComponent<CasinoQuest>().wonCount = 1;
        AchievementsManager.AddGold(1000);
        casino.Show();
        Run(0.1f);
        casino.PlayButton();
        Run(8f);
        // The bet is the default 100, so gold is 1000 - 100 + win. The cases pay 0 for no match,
        // 150 for two equal, 500 for four equal and 2000 for five equal. With wonCount 1, any win
        // completes the quest.
        Assert.Equal(900 + won, AchievementsManager.CurrentGold);
        Assert.Equal(won > 0 ? true : null, quest.result);
    }

    [Fact]
    public void Casino_RateStepsBy25WithinBoundsAndASpinNeedsTheGold()
    {
        var casino = Casino("1", "2", "3", "4", "5");
        var ui = casino.casinoPanel.GetComponent<CasinoUI>();
        AchievementsManager.AddGold(99);
        casino.Show();
        Run(0.1f);
        // From 100, one step down gives 75. Twenty steps up stop at the 500 ceiling, and twenty
        // steps down stop at the 50 floor.
        ui.MinusButton_OnClick();
        Assert.Equal("75", ui.rateText.text);
        for (int i = 0; i < 20; i++)
            ui.PlusButton_OnClick();
        Assert.Equal("500", ui.rateText.text);
        for (int i = 0; i < 20; i++)
            ui.MinusButton_OnClick();
        Assert.Equal("50", ui.rateText.text);
        // Two steps up from 50 give 100, which is more than the 99 gold, so the spin does not
        // happen and the gold stays 99.
        ui.PlusButton_OnClick();
        ui.PlusButton_OnClick();
        ui.PlayButton_OnClick();
        Run(8f);
        Assert.Equal(99, AchievementsManager.CurrentGold);
    }

    [Fact]
    public void Casino_DailyBonusOnceADay()
    {
        var casino = Casino();
        Run(0.1f);
        // The second call on the same day adds nothing. The gold stays at a single 500 bonus and
        // today's date is saved under BonusDate.
        casino.GetBonus();
        casino.GetBonus();
        Assert.Equal(500, AchievementsManager.CurrentGold);
        Assert.Equal(DateTime.Now.ToString("yyyy-MM-dd"), PlayerPrefs.GetString("BonusDate"));
    }

    [Fact]
    public void CinemaAdRestoresHealthAndStaminaAndCompletesTheJob()
    {
        var player = Player();
        var quest = new GameObject("CinemaQuest").AddComponent<Quest>();
        quest.gameObject.AddComponent<CinimaJob>();
        var cinema = Box("Cinema", Vector3.zero).AddComponent<CinimaTrigger>();
        cinema.restoreHealth = true;
        Run(0.1f);
        var life = player.GetComponent<CharLife>();
        // 60 damage taken, and a small stamina value set after entering, give the restore
        // something to fill back.
        life.TakeDamage(60f);
        player.transform.position = Vector3.zero;
        Run(0.1f);
        player.staminaParam = 0.1f;
        // Accepting the ad restores health and stamina to their maximums and completes the
        // CinimaJob quest as a success.
        ClickYes();
        Assert.Equal(life.maxHealth, life.currentHealth);
        Assert.Equal(player.staminaMaxParam, player.staminaParam);
        Assert.True(quest.result);

        var message = Ui<UICinimaMessage>("UICinimaMessage");
        message.questionText = Ui<Text>("Question", message.transform);
        // The message is built by hand: Setup pauses time, and OnClickYes restores health, raises
        // OnViewCinima, resumes time and destroys the object. Unity's overloaded == makes the
        // destroyed component compare equal to null.
        message.OnViewCinima = new UnityEngine.Events.UnityEvent();
        message.restoreHealth = true;
        bool viewed = false;
        message.OnViewCinima.AddListener(() => viewed = true);
        message.Setup("Watch a film?");
        Assert.Equal(0f, Time.timeScale);
        life.TakeDamage(30f);
        message.OnClickYes();
        Run(0.1f);
        Assert.Equal(life.maxHealth, life.currentHealth);
        Assert.True(viewed && Time.timeScale == 1f && message == null);
    }

    [Fact]
    public void WithoutConnectionAnAlertShowsAndNothingIsRestored()
    {
        var player = Player();
        var trigger = Box("Eatery", Vector3.zero).AddComponent<RestoreParametersTrigger>();
        CityScene.Serialized(trigger, "_restoreHealth", true);
        Run(0.1f);
        var life = player.GetComponent<CharLife>();
        life.TakeDamage(60f);
        // With the connection flag off, entering the trigger shows an alert instead of the restore
        // dialog. Health stays at 100 - 60 = 40.
        AdsManager.internetConnection = false;
        player.transform.position = Vector3.zero;
        Run(0.1f);
        var alert = UnityEngine.Object.FindObjectOfType<AlertWindow>();
        Assert.StartsWith("No internet connection", alert.text.text);
        Assert.Null(UnityEngine.Object.FindObjectOfType<DialogWindow>());
        Assert.Equal(40f, life.currentHealth);
    }

    [Fact]
    public void XpLevelsUpAndFlashesThePanelBarFillsBalanceBuysPatrons()
    {
        PlayerPrefs.SetInt("balance", 250);
        new GameObject("Player").AddComponent<CharParameters_Kostil>();
        var panel = new GameObject("Backlight").AddComponent<BacklightCharacterPanel>();
        panel.charPanel = Ui<Image>("CharPanel");
        panel.charPanel.color = new Color(1f, 1f, 1f, 0f);
        var balance = Ui<Text>("Balance");
        balance.gameObject.AddComponent<Balance>();
        var patrons = Ui<Text>("Patrons");
        patrons.gameObject.AddComponent<PatronsText>();
        var bay = new GameObject("BayPatrons").AddComponent<BayPatrons>();
        Run(0.1f);
        // 250 XP is enough to reach level 2. The level-up makes the character panel flash, so
        // within 0.2 s its alpha rises above 0.3, and StopLevelUp clears it back to 0.
        panel.Add500Gold();
        AchievementsManager.AddXP(250);
        Assert.Equal(2, AchievementsManager.CurrentLvl);
        Run(0.2f);
        Assert.True(panel.charPanel.color.a > 0.3f);
        panel.StopLevelUp();
        Assert.Equal(0f, panel.charPanel.color.a);
        var bar = Ui<Image>("ExpBar");
        bar.gameObject.AddComponent<ImageCurExp>();
        // An experience bar created after the level-up shows 0.25 filled.
        Assert.Equal(0.25f, bar.fillAmount, 3);
        for (int i = 0; i < 3; i++)
            bay.OnClick();
        Run(0.6f);
        Assert.Equal("50", balance.text);
        Assert.Equal("200", patrons.text);
        Assert.Equal(50, PlayerPrefs.GetInt("balance"));
    }

    [Fact]
    public void Balance_FirstLaunchKeepsTheStartingThousand()
    {
        // The static balance is reset here because it is shared between tests.
        Balance.balance = 1000; // as the game starts; no balance saved yet
        var balance = Ui<Text>("Balance");
        balance.gameObject.AddComponent<Balance>();
        Run(0.1f);
        Assert.Equal("1000", balance.text);
        Assert.Equal(1000, PlayerPrefs.GetInt("balance"));
    }

    [Fact]
    public void Levels_ReachedAtTheirXpThresholds()
    {
        var levels = new List<int>();
        // OnLevelUp is static. The handler is removed at the end so it does not outlive this test.
        AchievementsManager.OnLevelUp += levels.Add;
        // One XP below the PlayerLevels[2] threshold still leaves level 1. The last XP point
        // reaches level 2.
        AchievementsManager.AddXP(AchievementsManager.PlayerLevels[2] - 1);
        Assert.Equal(1, AchievementsManager.CurrentLvl);
        AchievementsManager.AddXP(1);
        Assert.Equal(2, AchievementsManager.CurrentLvl);
        // A single large XP gain up to PlayerLevels[5] raises the event once for each of levels 3,
        // 4 and 5, not just once for the final level.
        AchievementsManager.AddXP(AchievementsManager.PlayerLevels[5] - AchievementsManager.PlayerLevels[2]);
        Assert.Equal(new[] { 2, 3, 4, 5 }, levels);
        AchievementsManager.OnLevelUp -= levels.Add;
    }

    [Fact]
    public void FlashingRestoresColoursFadeDestroysRepaintRecolours()
    {
        var flash = Ui<Image>("Flash");
        var label = Ui<Text>("Label", flash.transform);
        label.color = Color.green;
        var flashing = flash.gameObject.AddComponent<FlashingImage>();
        Run(0.3f);
        // While flashing, the child text's alpha follows the image's alpha. Disabling the
        // component restores the original colours, white and green.
        Assert.True(flash.color.a < 0.9f && label.color.a == flash.color.a);
        flashing.enabled = false;
        Assert.Equal(Color.white, flash.color);
        Assert.Equal(Color.green, label.color);

        var fade = Ui<Image>("Fade");
        fade.gameObject.AddComponent<Fade>().startColor = Color.red;
        // Fade keeps the red of its start colour. After 3.5 s the alpha is part way down (between
        // 0.3 and 0.7), and a second later the object is destroyed.
        Run(3.5f);
        Assert.True(fade.color.r == 1f && fade.color.a < 0.7f && fade.color.a > 0.3f);
        Run(1f);
        Assert.True(fade == null);

        var repainter = new GameObject("Repainter").AddComponent<TextRepainter>();
        CityScene.Serialized(repainter, "_textColor", Color.black);
        CityScene.Serialized(repainter, "_spritePanelNames", new List<string> { "PanelSprite" });
        // The panel is 200 wide, so it spans x -100 to 100. "Inside" sits at its centre, and
        // "Outside" at x = 300 lies beyond it.
        var panel = Ui<Image>("Panel", null, 200f);
        panel.sprite = Art("PanelSprite");
        var inside = Ui<Text>("Inside", panel.transform, 40f);
        var outside = Ui<Text>("Outside", panel.transform, 40f);
        outside.transform.localPosition = new Vector3(300f, 0f, 0f);
        // ReplaceText is private and is called through reflection. Only text lying within a panel
        // whose sprite name is in the list takes the new colour.
        typeof(TextRepainter).GetMethod("ReplaceText", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(repainter, null);
        Assert.Equal(Color.black, inside.color);
        Assert.Equal(Color.white, outside.color);
    }
}
