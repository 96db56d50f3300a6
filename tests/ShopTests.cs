/*
 * Covers the shop panel, opened with bottom-bar toggle 4: billing products on page 0, costume sets
 * on tab 1, purchases through AndroidInAppPurchaseManager and the ad and free reward buttons with
 * their 20-minute waits. AndroidInAppPurchaseManager.TestPaid decides whether a payment completes.
 * Cooldowns live in PlayerPrefs, so OpenShop(true) restarts without losing them.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ShopTests
{
    /// <summary>
    /// Only active rows of the given page's list are returned, in child order.
    /// </summary>
    static Transform[] Rows(int page) =>
        Device.Find("pn_shop/root/page_" + page + "/list").transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).ToArray();

    /// <summary>
    /// Finds the page-0 row by its title text; First throws if no row has that title.
    /// </summary>
    static Transform Row(string title) => Rows(0).First(r => r.Find("txt_title").GetComponent<Text>().text == title);
    static Button Buy(string title) => Row(title).Find("btn_ok").GetComponent<Button>();
    static float Money(Money.Type t) => User.ins.s.moneys[t];

    /// <summary>
    /// Restarts the game, clearing PlayerPrefs unless keepPrefs is true, and then opens the shop.
    /// </summary>
    static void OpenShop(bool keepPrefs = false)
    {
        World.StartGame(keepPrefs);
        Device.Tap("BtmBar/tgl_4");
        Device.Step(0.5f);
    }

    [Fact]
    public void ShopListsTheBillingProductsAndCostumeSets()
    {
        World.Fresh();
        Device.Step(0.5f);
        Device.Tap("btn_start");
        Device.Frame(Device.frameTime);
        // One frame after tapping start, the shop list has no rows yet; they exist once the
        // further second has run and the shop is opened.
        Assert.Null(Device.Find("pn_shop/root/page_0/list/li(Clone)"));
        Device.Step(1f);
        Device.Tap("BtmBar/tgl_4");
        Device.Step(0.2f);

        // Page 0 lists 13 products; the AD free package shows its description, price and "no_ad"
        // icon.
        Assert.Equal(13, Rows(0).Length);
        var noAd = Row("AD free package");
        Assert.Equal("Remove ADs + Ruby 600", noAd.Find("txt_desc").GetComponent<Text>().text);
        Assert.Equal("$4.99", noAd.Find("btn_ok/txt_price").GetComponent<Text>().text);
        Assert.Equal("no_ad", noAd.Find("img_icon").GetComponent<Image>().sprite.name);

        Device.Tap("pn_shop/root/tabs/tab_1");
        Device.Step(0.1f);
        // Tab 1 lists the six costume sets, with icons costume1 to costume6 in order.
        Assert.Equal(Enumerable.Range(1, 6).Select(i => "costume" + i), Rows(1).Select(r => r.Find("img_icon").GetComponent<Image>().sprite.name));
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void UnpaidPurchaseFailsAndPaidOnesGrantAndSave()
    {
        OpenShop();
        float ruby = Money(global::Money.Type.Ruby);
        // TestPaid is not set yet, so buying the first row fails with a toast and changes nothing.
        Assert.True(Device.Tap("li(Clone)/btn_ok"));
        Device.Step(0.2f);
        Assert.Equal("Purchase fail - payment not completed", Device.Text("toast/txt_toast"));
        Assert.Equal(ruby, Money(global::Money.Type.Ruby));
        Assert.False(User.ins.s.isRemoveAd);
        Assert.True(Buy("AD free package").interactable);

        // From here on, every purchase completes.
        AndroidInAppPurchaseManager.TestPaid = true;
        Buy("AD free package").onClick.Invoke();
        Device.Step(0.2f);
        Assert.True(User.ins.s.isRemoveAd);
        Assert.Equal(ruby + 600, Money(global::Money.Type.Ruby));
        // Once bought, the AD free package cannot be bought again, and the save already holds
        // isRemoveAd.
        Assert.False(Buy("AD free package").interactable);
        Assert.Contains("\"isRemoveAd\":true", PlayerPrefs.GetString("save"));

        // Ads are off: the ad ruby pays at once, without an ad.
        Device.Tap("btn_adRuby");
        // The ad ruby pays 5 to 9 on top of the 600 from the package.
        Assert.InRange(Money(global::Money.Type.Ruby) - ruby - 600, 5, 9);

        // A consumable is consumed, so it can be bought again.
        ruby = Money(global::Money.Type.Ruby);
        for (int i = 0; i < 2; i++) { Buy("Ruby 200").onClick.Invoke(); Device.Step(0.2f); }
        // Two buys of "Ruby 200" add 440, so each one grants 220.
        Assert.Equal(ruby + 440, Money(global::Money.Type.Ruby));
        Assert.Contains("\"Ruby\":" + (ruby + 440), PlayerPrefs.GetString("save"));

        Buy("Start pakage").onClick.Invoke();
        Device.Step(0.2f);
        // The start package grants 600 emeralds; the exact total means the player had none before
        // it.
        Assert.Equal(600, Money(global::Money.Type.Emerald));
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void AdRewardsPayThenWaitTwentyMinutesAcrossARestart()
    {
        OpenShop();
        // Seed 1 fixes the random reward amounts.
        UnityEngine.Random.InitState(1);
        float ruby = Money(global::Money.Type.Ruby), emerald = Money(global::Money.Type.Emerald);

        Assert.True(Device.Tap("btn_adRuby"));
        Device.Step(0.2f);
        Assert.InRange(Money(global::Money.Type.Ruby) - ruby, 5, 9);
        ruby = Money(global::Money.Type.Ruby);
        Assert.True(Device.Tap("btn_adEmerald"));
        // The emerald ad pays 10 to 19 and leaves rubies unchanged, so the two ad rewards are
        // separate.
        Device.Step(0.5f);
        Assert.InRange(Money(global::Money.Type.Emerald) - emerald, 10, 19);
        Assert.Equal(ruby, Money(global::Money.Type.Ruby));
        foreach (var b in new[] { "btn_adRuby", "btn_adEmerald" })
        {
            // Both buttons show a wait of 19 : 59 and refuse further taps.
            Assert.Equal("Left time : 19 : 59", Device.Text(b + "/txt_cool"));
            Assert.False(Device.Tap(b));
        }

        OpenShop(true);
        // After a restart that keeps PlayerPrefs the wait is still running; only the "19 : 5"
        // prefix is checked because some seconds pass during the restart.
        Assert.StartsWith("Left time : 19 : 5", Device.Text("btn_adEmerald/txt_cool"));
        Assert.False(Device.Find("btn_adRuby").GetComponent<Button>().interactable);

        // Sets the ruby ad's PlayerPrefs time to one second ago, in DateTime's default string
        // form, so the wait has expired; the shop is then reopened with two toggle taps.
        PlayerPrefs.SetString("nextAdRubyTime", DateTime.Now.AddSeconds(-1).ToString());
        Device.Tap("BtmBar/tgl_4");
        Device.Tap("BtmBar/tgl_4");
        Device.Step(0.5f);
        Assert.Equal("Ready to get! ", Device.Text("btn_adRuby/txt_cool"));
        Assert.True(Device.Tap("btn_adRuby"));
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void FreeRubyPaysOneThenWaits()
    {
        OpenShop();
        float ruby = Money(global::Money.Type.Ruby);
        Assert.True(Device.Tap("btn_freeRuby"));
        Device.Step(0.5f);
        // The free ruby pays exactly 1 and then starts its own 20-minute wait.
        Assert.Equal(ruby + 1, Money(global::Money.Type.Ruby));
        Assert.Equal("Left time : 19 : 59", Device.Text("btn_freeRuby/txt_cool"));
        Assert.False(Device.Tap("btn_freeRuby"));
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void ShortOfRubiesThePopupsYesOpensTheShop()
    {
        World.StartGame();
        // tgl_3 opens the relic panel. With too few rubies, the relic gamble asks whether to get
        // more, and yes swaps the relic panel for the shop.
        Device.Tap("BtmBar/tgl_3");
        Device.Step(0.2f);
        Assert.True(Device.Tap("btn_relicGamble"));
        Device.Step(0.5f);
        Assert.Equal("Not enough Ruby. Get some free or buy?", Device.Text("popupYesNo/txt_msg"));
        Assert.True(Device.Tap("popupYesNo/btn_yes"));
        Device.Step(0.5f);
        Assert.NotNull(Device.Find("pn_shop/root"));
        Assert.Null(Device.Find("pn_relic/root"));
        Assert.Empty(Engine.errors);
    }
}
