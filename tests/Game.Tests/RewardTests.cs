/*
 * Drives reward features end to end from a freshly booted world, checking the client's state and
 * the server's records after each action. Each test starts with Boot.NewWorld or Boot.Resume and
 * acts through the same calls a screen would make, such as entry clicks, claim buttons and
 * RewardManager. EngineHost then advances time until the server round trip settles, and the test
 * asserts both the client's managers and the server's stored achievements, currency and login
 * data. Every claim test ends by checking that no errors were logged.
 */
using System.Linq;
using PlayFab.Server;
using UnityEngine;
using UnityEngine.Events;
using Xunit;
using Zoo;
using static Scene;

/// <summary>
/// The reward jobs: achievements, the daily login reward, the rewards screen and the core-loop
/// overlay, from a new world's main menu.
/// </summary>
public class RewardTests : GameTest
{
    /// <summary>
    /// The tests treat the spinning blocker as the sign of a request in flight, so waiting for it
    /// to go is how they wait for a claim's server answer.
    /// </summary>
    static bool Busy => PanelManager.Instance.IsScreenEnabled(PanelID.SpinningBlocker);

    static bool Shown(PanelID _id) => PanelManager.Instance.IsScreenEnabled(_id);

    [Fact]
    public void AchievementClaimedFromItsEntryGivesTheReward()
    {
        // Gems are read after boot, so every later expectation is relative to the new world's
        // starting balance.
        Boot.NewWorld();
        int gems = CurrencyManager.GetItemCount(Currency.Gems);

        // Explorer's first level needs 5 and pays 5 gems.
        GameMaster.AchievementManager.ProgressAchievement(AchievementTypes.Explorer, 5);
        // The screen is opened only after progress is made, so its entries are built with Explorer
        // already claimable.
        PanelManager.Instance.EnableScreen(PanelID.Achievements);
        // One step lets the screen build its entries before one is looked up.
        EngineHost.Step();
        Get<SuperButton>(Entry(AchievementTypes.Explorer), "claimButton").onClick.Invoke();
        // RunUntil returns false after 5 seconds of game time, which makes a claim that never
        // finishes fail the test instead of hanging it.
        Assert.True(EngineHost.RunUntil(() => !Busy, 5f));
        // The extra two seconds let the claim's animations and refresh finish before state is
        // read.
        EngineHost.Run(2f);

        Assert.Equal(1, GameMaster.AchievementManager.GetAchievement(AchievementTypes.Explorer).CollectedLevel);
        Assert.False(GameMaster.AchievementManager.HasUnclaimedAchievement);
        Assert.Equal(gems + 5, CurrencyManager.GetItemCount(Currency.Gems));
        // Server achievements are keyed by the enum's integer value as a string, not by its name.
        Assert.Equal(1, Server.Achievements[((int)AchievementTypes.Explorer).ToString()].collectedLevel);
        // The server's balance must match the client's, which shows the claim was applied on both
        // sides and not only locally.
        Assert.Equal(gems + 5, Server.VirtualCurrency["GE"]);
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void AchievementLevelsAreClaimedOneAtATimeOnceReached()
    {
        Boot.NewWorld();
        int gems = CurrencyManager.GetItemCount(Currency.Gems);
        // The achievement object is fetched once and read after each step, so the later checks
        // watch the same instance the screen updates.
        HatchiAchievement explorer = GameMaster.AchievementManager.GetAchievement(AchievementTypes.Explorer);

        // Short of the first level (5): listed, not claimable, a tap does nothing.
        GameMaster.AchievementManager.ProgressAchievement(AchievementTypes.Explorer, 3);
        PanelManager.Instance.EnableScreen(PanelID.Achievements);
        EngineHost.Step();
        // An unreached entry sits under the list root; RootOf reports any other parent as the list
        // root, so only the negative is checked.
        Assert.NotEqual("collectableRoot", RootOf(AchievementTypes.Explorer));
        // The description names the next target, 5, while progress is still 3.
        Assert.Equal("Achieve Desc Explorer 5", Text(Get<UILocLabelBase>(Entry(AchievementTypes.Explorer), "achievementDescriptionText")));
        // The entry itself is clicked here, since its claim is refused before it is reached.
        Entry(AchievementTypes.Explorer).OnClicked();
        EngineHost.Run(1f);
        Assert.Equal(0, explorer.CollectedLevel);
        // The server balance is compared with the starting gems, showing no reward went out.
        Assert.Equal(gems, Server.VirtualCurrency["GE"]);
        // Nor does the server pay it to a client that asks anyway.
        HatchiPlayFabError refused = null;
        // No success callback is given, so the test only completes when the error callback fires
        // and sets refused.
        GameMaster.PlayFabManager.CollectAchievement(AchievementTypes.Explorer, null, e => refused = e);
        Assert.True(EngineHost.RunUntil(() => refused != null, 5f));
        Assert.Equal(gems, Server.VirtualCurrency["GE"]);

        // 20 passes two levels (5 and 15) at once; each claim takes one, the reward growing by 5.
        GameMaster.AchievementManager.ProgressAchievement(AchievementTypes.Explorer, 17);
        Assert.Equal(2, explorer.Level);
        // Refresh is called by hand because the screen was already open when progress changed.
        UIMaster.AchievementsScreen.Refresh();
        EngineHost.Step();
        // Once a level is reached the entry moves under collectableRoot.
        Assert.Equal("collectableRoot", RootOf(AchievementTypes.Explorer));
        Entry(AchievementTypes.Explorer).OnClicked();
        Assert.True(EngineHost.RunUntil(() => !Busy, 5f));
        Assert.True(explorer.HasPendingRewards);
        // After the first claim pays 5, the next pending level's reward is 10, so the two claims
        // total 5 + 10 = 15 gems.
        Assert.Equal(10, explorer.RewardAmount);
        // The entry's reset animation rebuilds the screen, the claim button live again.
        EngineHost.Run(1f);
        // The button is checked after the one-second wait, since a second claim is only possible
        // once the reset animation has rebuilt the entry.
        Assert.True(Get<SuperButton>(Entry(AchievementTypes.Explorer), "claimButton").interactable);
        Entry(AchievementTypes.Explorer).OnClicked();
        Assert.True(EngineHost.RunUntil(() => !Busy, 5f));
        EngineHost.Run(2f);

        Assert.Equal(2, explorer.CollectedLevel);
        Assert.False(explorer.HasPendingRewards);
        Assert.Equal(gems + 15, CurrencyManager.GetItemCount(Currency.Gems));
        Assert.Equal(gems + 15, Server.VirtualCurrency["GE"]);
        // Server progress is the summed 20, not the 17 of the last call, so progress accumulates.
        Assert.Equal(20f, Server.Achievements[((int)AchievementTypes.Explorer).ToString()].progress);
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void AReachedLevelLeftUnclaimedIsClaimedAfterARelaunch()
    {
        Boot.NewWorld();
        // Progress of 6 reaches the first level (5) but is never claimed before the quit.
        GameMaster.AchievementManager.ProgressAchievement(AchievementTypes.Explorer, 6);
        int gems = CurrencyManager.GetItemCount(Currency.Gems);
        // Quit before Reset gives the game its shutdown path before the engine is cleared; Resume
        // then boots the same world instead of a new one.
        EngineHost.Quit();
        EngineHost.Reset();
        Boot.Resume();

        HatchiAchievement explorer = GameMaster.AchievementManager.GetAchievement(AchievementTypes.Explorer);
        Assert.Equal(1, explorer.Level);
        // The reached but unclaimed level survives the relaunch as a pending reward.
        Assert.True(explorer.HasPendingRewards);
        PanelManager.Instance.EnableScreen(PanelID.Achievements);
        EngineHost.Step();
        Entry(AchievementTypes.Explorer).OnClicked();
        Assert.True(EngineHost.RunUntil(() => !Busy, 5f));

        Assert.Equal(1, explorer.CollectedLevel);
        // The claim pays the first level's 5 gems, as in the single-claim test.
        Assert.Equal(gems + 5, Server.VirtualCurrency["GE"]);
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void FixedValueAchievementCountsOnlyANewHigh()
    {
        Boot.NewWorld();
        HatchiAchievement dance = GameMaster.AchievementManager.GetAchievement(AchievementTypes.DanceChamp);

        // A best score: 3, then a lower 2 (ignored), then 6, which passes the first level (5).
        GameMaster.AchievementManager.ProgressAchievementTowardsFixedValue(AchievementTypes.DanceChamp, 3);
        GameMaster.AchievementManager.ProgressAchievementTowardsFixedValue(AchievementTypes.DanceChamp, 2);
        GameMaster.AchievementManager.ProgressAchievementTowardsFixedValue(AchievementTypes.DanceChamp, 6);
        bool pushed = false;
        // PushAllEvents sends the queued progress now, and pushed is set in its callback so the
        // server record can be read afterwards.
        GameMaster.PlayFabManager.PushAllEvents(r => pushed = true);
        Assert.True(EngineHost.RunUntil(() => pushed, 5f));

        Assert.Equal(6f, dance.Progress);
        Assert.Equal(1, dance.Level);
        Assert.Equal(6f, Server.Achievements[((int)AchievementTypes.DanceChamp).ToString()].progress);
    }

    [Fact]
    public void DailyRewardIsOfferedAndClaimed()
    {
        Boot.NewWorld();
        UI_DailyLogin daily = DailyLogin();
        // The tutorial is finished first because the daily reward is withheld while it runs.
        GameMaster.FTUEManager.CompleteAllChapters(true);
        // Half a second lets the tutorial's closing screens settle before the coin balance is
        // read.
        EngineHost.Run(0.5f);
        int coins = CurrencyManager.GetItemCount(Currency.Coins);

        // The check both reports that a reward is due and opens the daily rewards screen.
        Assert.True(UI_DailyLogin.CheckAndGiveDailyReward());
        Assert.True(Shown(PanelID.DailyRewards));
        // Claim is called on the panel component found through the panel list.
        daily.Claim();
        Assert.True(EngineHost.RunUntil(() => !Busy, 5f));
        EngineHost.Run(1f);

        // The first day's reward is Coins_Small: 100 coins.
        Assert.False(Shown(PanelID.DailyRewards));
        // Claiming closes the daily screen and hands over to the rewards screen to display what
        // was given.
        Assert.True(Shown(PanelID.Rewards));
        Assert.Equal(coins + 100, CurrencyManager.GetItemCount(Currency.Coins));
        // The local unclaimed flag and the server's copy must both clear, or the reward would be
        // offered again at the next launch.
        Assert.False(PlayerDataManager.HatchPlayerData.miscData.loginData.hasUnclaimed);
        LoginRecord login = Server.Misc.loginData;
        Assert.False(login.hasUnclaimed);
        // The streak is 1 because this is the world's first claim.
        Assert.Equal(1, login.streak);
        Assert.Equal(coins + 100, Server.VirtualCurrency["CO"]);
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void DailyRewardWaitsForTheTutorialAndComesOnceADay()
    {
        Boot.NewWorld();
        UI_DailyLogin daily = DailyLogin();

        // Not during the tutorial.
        Assert.False(UI_DailyLogin.CheckAndGiveDailyReward());
        Assert.False(Shown(PanelID.DailyRewards));

        GameMaster.FTUEManager.CompleteAllChapters(true);
        EngineHost.Run(0.5f);
        Assert.True(UI_DailyLogin.CheckAndGiveDailyReward());
        daily.Claim();
        Assert.True(EngineHost.RunUntil(() => !Busy, 5f));
        EngineHost.Run(1f);

        // Claimed today: not offered again, and opened, it offers no claim.
        Assert.False(UI_DailyLogin.CheckAndGiveDailyReward());
        Assert.False(Shown(PanelID.DailyRewards));
        // Opened by hand, the screen shows Exit in place of Claim, so a second claim cannot be
        // made from it.
        PanelManager.Instance.EnableScreen(PanelID.DailyRewards);
        Assert.False(Find(daily, "Claim").activeSelf);
        Assert.True(Find(daily, "Exit").activeSelf);
        PanelManager.Instance.DisableScreenInstant(PanelID.DailyRewards);
        // The server counted one login in total, so the hand-opened screen recorded nothing
        // further.
        Assert.Equal(1, Server.Misc.loginData.total);
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void RewardScreenDealsACardPerRewardAndClaims()
    {
        Boot.NewWorld();
        UIRewards screen = UIMaster.RewardScreen;
        bool closed = false;

        // Coins, gems and one item make three cards, in that order, which is why the item card is
        // the third.
        RewardRequest reward = new RewardRequest { coins = 100, gems = 5 };
        reward.items.Add("S1_Forest_Tree");
        // The reward is queued first, and ShowNextReward then displays it and runs the callback
        // when the screen closes.
        RewardManager.QueueReward(RewardReason.DisplayedOnly, reward, false);
        RewardManager.ShowNextReward(RewardReason.DisplayedOnly, ChestTypes.None, () => closed = true);
        Assert.True(Shown(PanelID.Rewards));
        UIRewardCard[] cards = Cards(screen);
        Assert.Equal(3, cards.Length);
        Assert.True(Find(cards[2], "goItemReward").activeSelf);

        // A claim before the cards are revealed is ignored; a tap reveals them all.
        screen.ClaimReward();
        Assert.True(Shown(PanelID.Rewards));
        // One tap reveals every card, after which the same claim closes the screen.
        TapScreen();
        screen.ClaimReward();
        EngineHost.Run(1f);

        Assert.False(Shown(PanelID.Rewards));
        Assert.True(closed);
        // Closing clears the dealt cards, so the next reward starts from an empty screen.
        Assert.Empty(Cards(screen));
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void RewardScreenUsesASecondRowOnlyForManyCards()
    {
        Boot.NewWorld();
        UIRewards screen = UIMaster.RewardScreen;
        // Both rows are looked up once and reused for both rewards, so the counts show cards being
        // moved or replaced in the same containers.
        Transform row1 = Find(screen, "Row1").transform;
        Transform row2 = Find(screen, "Row2Root/Row2").transform;

        // Five cards, over the four a row holds: three in the first row, two in the second.
        RewardRequest many = new RewardRequest { coins = 100, gems = 5 };
        many.items.AddRange(new[] { "S1_Forest_Tree", "S1_Forest_Tree", "S1_Rug" });
        RewardManager.ShowReward(many);
        Assert.Equal(3, row1.GetComponentsInChildren<UIRewardCard>().Length);
        Assert.Equal(2, row2.GetComponentsInChildren<UIRewardCard>().Length);

        // The next reward's one card is back in the first row, the second row hidden.
        RewardManager.ShowReward(new RewardRequest { xp = 25 });
        Assert.Single(row1.GetComponentsInChildren<UIRewardCard>());
        Assert.False(row2.parent.gameObject.activeSelf);
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void CoreLoopNotifierShowsTheStoryAndHearsItsDismissal()
    {
        Boot.NewWorld();
        UI_CoreLoopOverlay overlay = UIMaster.CoreLoopOverlay;
        int dismissed = 0;

        // The object starts inactive so its fields can be set before the notifier's Awake and
        // OnEnable run, which Unity delays until the object is activated.
        GameObject go = new GameObject("Notifier");
        go.SetActive(false);
        UI_CoreLoopNotifier notifier = go.AddComponent<UI_CoreLoopNotifier>();
        // The story id and dismissal event are written into the notifier's fields, and the
        // dismissal event counts how often it is raised.
        BaseScene.Set(notifier, "coreLoopID", "CoreLoop_Giggling");
        UnityEvent onDismiss = new UnityEvent();
        onDismiss.AddListener(() => dismissed++);
        BaseScene.Set(notifier, "onDismiss", onDismiss);
        // Activation is what makes the notifier open the overlay with the given story.
        go.SetActive(true);

        // CoreLoop_Giggling is a three-panel story.
        Assert.True(Shown(PanelID.CoreLoopOverlay));
        Assert.True(Find(overlay, "Story").activeSelf);
        Assert.False(Find(overlay, "Loop").activeSelf);
        // A three-panel story uses Story0 to Story2, so Story3 stays hidden.
        Assert.False(Find(overlay, "Story/Story3").activeSelf);
        UILocLabelBase caption = Find(overlay, "Story/Story0/Label").GetComponent<UILocLabelBase>();
        // The caption is matched by its localisation line number, not its text, so the test does
        // not depend on the current language.
        Assert.Equal((int)LocIDs.CoreLoop_Giggling_1, caption.csvLineNo);

        // Hide is called twice to show that the second call does not raise the dismissal again:
        // dismissed ends at 1.
        overlay.Hide();
        overlay.Hide();
        EngineHost.Run(1f);

        Assert.False(Shown(PanelID.CoreLoopOverlay));
        Assert.Equal(1, dismissed);
        Assert.Equal(0, Debug.ErrorCount);
    }

    // ---- helpers ----

    static UIAchievementEntry Entry(AchievementTypes _type)
    {
        // Entries are matched to the achievement object by reference, read from each entry's
        // achievement field; First throws if no entry on the screen holds it.
        HatchiAchievement achievement = GameMaster.AchievementManager.GetAchievement(_type);
        return UIMaster.AchievementsScreen.GetComponentsInChildren<UIAchievementEntry>()
            .First(e => Get<HatchiAchievement>(e, "achievement") == achievement);
    }

    /// <summary>The name of the list root an achievement's entry is under.</summary>
    static string RootOf(AchievementTypes _type)
    {
        Transform parent = Entry(_type).transform.parent;
        // Any parent other than collectableRoot is reported as achievementListRoot without being
        // checked.
        return parent == Get<Transform>(UIMaster.AchievementsScreen, "collectableRoot") ? "collectableRoot" : "achievementListRoot";
    }

    static UIRewardCard[] Cards(UIRewards _screen)
    {
        // GetComponentsInChildren skips inactive objects by default, so only cards currently shown
        // are returned.
        return _screen.GetComponentsInChildren<UIRewardCard>().ToArray();
    }

    /// <summary>The daily reward screen of the Base scene.</summary>
    static UI_DailyLogin DailyLogin()
    {
        // The panel list is indexed by the PanelID's integer value.
        return PanelManager.Instance.panels[(int)PanelID.DailyRewards].GetComponent<UI_DailyLogin>();
    }
}
