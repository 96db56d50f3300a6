/*
 * Tests the costume, collection and relic panels by driving the game through the simulated device.
 * Each test starts a fresh game with World.StartGame and grants currency through User.ins. It then
 * taps a bottom-bar toggle and steps time so the panel finishes opening. It checks UI text,
 * character mesh visibility, stat multipliers and the saved user state. The helpers read the ruby
 * balance and stat multipliers straight from User.ins, so purchases are checked as deltas. The
 * last test broadcasts OnApplicationQuit and restarts with saved data to check that purchases
 * persist, and most tests end by requiring Engine.errors to be empty.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CostumeRelicTests
{
    /// <summary>
    /// Counts rows by probing the 1-based index n + 1 until Device.Find returns null, so a page
    /// with no rows gives 0 and the count stops at the first gap.
    /// </summary>
    static int Rows(string page)
    {
        int n = 0;
        while (Device.Find(page + "/list/li(Clone)", n + 1) != null) n++;
        return n;
    }

    /// <summary>
    /// Reads the balance from the saved money dictionary, so a value captured before a purchase can
    /// be compared with the balance after it.
    /// </summary>
    static float Ruby => User.ins.s.moneys[Money.Type.Ruby];

    /// <summary>
    /// Returns the stat's current multiplier, which costume and relic bonuses raise additively in
    /// these tests.
    /// </summary>
    static float Multi(Stat.Type t) => User.ins.stats[t].multi;

    [Fact]
    public void CostumesAreListedPreviewedBoughtAndEquipped()
    {
        World.StartGame();
        // 1000 rubies are far more than the 100-ruby head bought below, so the purchase cannot be
        // refused for lack of money.
        User.ins.AddMoney(Money.Type.Ruby, 1000);
        var cam = GM.ins.costumeCamTr;
        Device.Tap("tgl_2");
        // The 0.2 s step lets the panel finish opening and switch on the costume camera checked
        // next.
        Device.Step(0.2f);
        Assert.True(cam.gameObject.activeInHierarchy);
        // Tabs are visited from 4 down to 0 so that tab 0 is left selected for the page_0 checks
        // that follow. Each page must list exactly the costumes whose type, cast to int, equals
        // the tab number.
        for (int t = 4; t >= 0; t--)
        {
            Device.Tap("pn_costume/root/tabs/tab_" + t);
            Assert.Equal(Item.Costume.all.Count(x => (int)x.s.type == t), Rows("page_" + t));
        }
        Assert.Equal("Candle man head", Device.Text("page_0/list/li(Clone)/txt_title", 2));
        Assert.Equal("Pow 10% +", Device.Text("page_0/list/li(Clone)/txt_desc", 2));
        Assert.Equal("100", Device.Text("page_0/list/li(Clone)/txt_cost", 2));

        var mesh = GM.ins.character.transform.Find("mesh");
        // Tapping a row only previews it: ManH03 is shown and the default ManH01 hidden, with no
        // purchase made.
        Device.Tap("page_0/list/li(Clone)", 3);
        Assert.True(mesh.Find("ManH03").gameObject.activeSelf);
        Assert.False(mesh.Find("ManH01").gameObject.activeSelf);
        // Both values are captured here so that the buy can be checked as a 100-ruby charge and a
        // 0.1 Pow multiplier gain, whatever the starting values were.
        float pow = Multi(Stat.Type.Pow), ruby = Ruby;
        Device.Tap("page_0/list/li(Clone)/btn_buy", 1);
        // The purchase happens only after confirming on the yes/no popup. Afterwards row 2 reads
        // Equiped and ManH02 is shown, so the bought head is worn at once.
        Device.Tap("Canvas/Jui/popupYesNo/btn_yes");
        Assert.Equal(ruby - 100f, Ruby);
        Assert.Equal(pow + 0.1f, Multi(Stat.Type.Pow), 4);
        Assert.True(User.ins.s.costumeSs.Single(x => x.type == Item.Costume.Type.Head && x.setId == "1").isEquiped);
        Assert.Equal("Equip", Device.Text("page_0/list/li(Clone)/btn_equip/txt_equip", 1));
        Assert.Equal("Equiped", Device.Text("page_0/list/li(Clone)/btn_equip/txt_equip", 2));
        Assert.True(mesh.Find("ManH02").gameObject.activeSelf);

        Device.Tap("page_0/list/li(Clone)/btn_equip", 1);
        Assert.Equal("Equiped", Device.Text("page_0/list/li(Clone)/btn_equip/txt_equip", 1));
        Assert.Equal("Equip", Device.Text("page_0/list/li(Clone)/btn_equip/txt_equip", 2));
        Assert.Equal(1, User.ins.s.costumeSs.Count(x => x.type == Item.Costume.Type.Head && x.isEquiped));
        Assert.True(mesh.Find("ManH01").gameObject.activeSelf);
        Assert.False(mesh.Find("ManH02").gameObject.activeSelf);

        // Previewing ManH03 again before leaving the page lets the close at the end prove that an
        // unbought preview is reverted.
        Device.Tap("page_0/list/li(Clone)", 3);
        Device.Tap("pn_costume/root/tabs/tab_4");
        Device.Tap("page_4/list/li(Clone)", 1);
        var pet = GameObject.Find("Pet").transform.Find("anim_Pet01_00/Pet01_00").gameObject;
        Assert.True(pet.activeInHierarchy);
        // Row 11 of the pet page replaces the shown pet, and its skinned mesh is then named
        // Pet03_02.
        Device.Tap("page_4/list/li(Clone)", 11);
        Assert.Equal("Pet03_02", GameObject.Find("Pet").GetComponentInChildren<SkinnedMeshRenderer>().name);

        var before = cam.position;
        // A horizontal swipe orbits the costume camera. It must move more than 1 unit yet stay 9
        // units, to two decimals, from a point 0.75 below the character.
        Device.Swipe(new Vector2(300, 900), new Vector2(700, 900));
        Device.Step(0.5f);
        Assert.True(Vector3.Distance(before, cam.position) > 1f);
        Assert.Equal(9f, Vector3.Distance(cam.position, GM.ins.character.transform.position + Vector3.down * 0.75f), 2);

        // Closing the panel hides the camera and the pet and puts back the equipped head, so
        // ManH01 returns and the previewed ManH03 goes away.
        Device.Tap("pn_costume/root/btn_close");
        Assert.False(cam.gameObject.activeInHierarchy);
        Assert.False(pet.activeInHierarchy);
        Assert.True(mesh.Find("ManH01").gameObject.activeSelf);
        Assert.False(mesh.Find("ManH03").gameObject.activeSelf);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void CollectionShowsOpenTiersAndTogglesTheirMergeLock()
    {
        World.StartGame();
        // A BIdxMax record of 1 means tiers 0 and 1 have been reached, so row 2 is open and row 3
        // still carries its img_screen cover.
        User.ins.SetRecord(Record.Type.BIdxMax, 1);
        Device.Tap("tgl_5");
        Device.Step(0.2f);
        var all = Boomerang.Info.all;
        Assert.Equal(all.Count, Rows("page_0"));
        var row2 = Device.Find("page_0/list/li(Clone)", 2).transform;
        Assert.Equal(all[1].name, row2.Find("txt_title").GetComponent<Text>().text);
        // The power text is the Pow stat's c value times the tier's powMulti, turned into text by
        // plain string concatenation.
        Assert.Equal("Power - " + User.ins.stats[Stat.Type.Pow].c * all[1].powMulti, row2.Find("txt_pow").GetComponent<Text>().text);
        Assert.False(row2.Find("img_screen").gameObject.activeSelf);
        var row3 = Device.Find("page_0/list/li(Clone)", 3).transform;
        Assert.True(row3.Find("img_screen").gameObject.activeSelf);

        Device.Tap("page_0/list/li(Clone)", 2);
        Assert.Equal(all[1].name, Device.Text("ItemDetail/root/txt_title"));
        Device.Tap("ItemDetail/root/btn_close");
        Assert.Null(Device.Find("ItemDetail/root/txt_title"));

        // The lock button flips bLocks[1]. The sprite names the new state, so an unlocked tier
        // ends up showing "locked".
        bool locked = User.ins.s.bLocks[1];
        Device.Tap("page_0/list/li(Clone)/btn_lock", 2);
        Assert.Equal(!locked, User.ins.s.bLocks[1]);
        Assert.Equal(locked ? "unlocked" : "locked", row2.Find("btn_lock").GetComponent<Image>().sprite.name);

        Device.Tap("pn_collection/root/btn_close");
        // After raising the record to 2 and reopening, the row 3 transform captured earlier is
        // checked. This relies on the existing row objects being updated rather than replaced.
        User.ins.SetRecord(Record.Type.BIdxMax, 2);
        Device.Tap("tgl_5");
        Assert.Equal(all.Count, Rows("page_0"));
        Assert.False(row3.Find("img_screen").gameObject.activeSelf);
        Assert.Equal(all[2].name, row3.Find("txt_title").GetComponent<Text>().text);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void RelicGambleGivesOneRelicForRubies()
    {
        World.StartGame();
        User.ins.AddMoney(Money.Type.Ruby, 300);
        Device.Tap("tgl_3");
        Device.Step(0.2f);
        Assert.Equal(Item.Relic.all.Count, Rows("page_0"));
        Assert.Equal("Craft 2 boomerangs:10%\nPower:10%", Device.Text("page_0/list/li(Clone)/txt_desc", 6));
        // Every stat's multiplier is snapshotted so that the expected values after the gamble are
        // the snapshot plus the won relic's two bonuses. If stat0 and stat1 are the same stat,
        // both bonuses add to the same entry.
        var multi = User.ins.s.statSs.ToDictionary(x => x.t, x => x.multi);
        float ruby = Ruby;
        Device.Tap("pn_relic/root/btn_relicGamble");
        // Seeding Unity's random just before confirming makes the gamble pick the same relic on
        // every run.
        UnityEngine.Random.InitState(7);
        Device.Tap("Canvas/Jui/popupYesNo/btn_yes");

        // The gamble costs 200 of the 300 rubies granted. Single then requires that exactly one
        // relic gained quantity, and that quantity is 1.
        Assert.Equal(ruby - 200f, Ruby);
        var s = User.ins.s.relicSs.Single(x => x.q > 0);
        Assert.Equal(1, s.q);
        Assert.Equal(s.ins.title, Device.Text("ItemDetail/root/txt_title"));
        // FindIndex is 0-based while rows are 1-based, hence the + 1. The quantity text shows the
        // cap of 20.
        int row = Item.Relic.all.FindIndex(x => x.s.id == s.id) + 1;
        Assert.Equal("Quantity\n1 / 20", Device.Text("page_0/list/li(Clone)/txt_quantity", row));
        multi[s.ins.stat0] += s.ins.statMulti0;
        multi[s.ins.stat1] += s.ins.statMulti1;
        Assert.Equal(multi[s.ins.stat0], Multi(s.ins.stat0), 4);
        Assert.Equal(multi[s.ins.stat1], Multi(s.ins.stat1), 4);
        // The Relic record counts relics won, so one gamble leaves it at 1.
        Assert.Equal(1f, User.ins.GetRecordV(Record.Type.Relic));
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void RelicGambleChargesNothingWhenEveryRelicIsFull()
    {
        World.StartGame();
        User.ins.AddMoney(Money.Type.Ruby, 300);
        // Setting every relic to quantity 20, the cap shown on the rows, leaves nothing to win.
        // Tapping gamble then opens no confirm popup, charges nothing and leaves the record at 0.
        User.ins.s.relicSs.ForEach(x => x.q = 20);
        Device.Tap("tgl_3");
        Device.Step(0.2f);
        float ruby = Ruby;
        Device.Tap("pn_relic/root/btn_relicGamble");
        Assert.Null(Device.Find("popupYesNo/btn_yes"));
        Assert.Equal(ruby, Ruby);
        Assert.Equal(0f, User.ins.GetRecordV(Record.Type.Relic));
    }

    [Fact]
    public void SuperRelicLevelsAreBoughtWithDiamondsAndRaiseTheirStat()
    {
        World.StartGame();
        User.ins.AddMoney(Money.Type.Dia, 100);
        Device.Tap("tgl_3");
        Device.Step(0.2f);
        Device.Tap("pn_relic/root/tabs/tab_1");
        // The super-relic page lists one row per relicAdvSs entry. Row 2 maps to relicAdvSs[1],
        // whose AttackSpeed bonus starts at 0.
        Assert.Equal(User.ins.s.relicAdvSs.Count, Rows("page_1"));
        Assert.Equal(0f, Multi(Stat.Type.AttackSpeed));
        Assert.Equal("10", Device.Text("page_1/list/li(Clone)/btn_buy/txt_money", 2));
        var desc = Device.Text("page_1/list/li(Clone)/txt_desc1", 2);
        Assert.Equal("Chance 0% -> 0.1%", Device.Text("page_1/list/li(Clone)/txt_desc1", 1));

        Device.Tap("page_1/list/li(Clone)/btn_buy", 2);
        Device.Tap("Canvas/Jui/popupYesNo/btn_yes");
        // The level costs 10 of the 100 diamonds, leaving 90. The row then shows Lv.1, a next cost
        // of 20, a description rebuilt from GetDesc1 and an AttackSpeed multiplier of 0.02.
        Assert.Equal(90f, User.ins.s.moneys[Money.Type.Dia]);
        Assert.Equal(1, User.ins.s.relicAdvSs[1].l);
        Assert.Equal("Lv.1", Device.Text("page_1/list/li(Clone)/txt_lv", 2));
        Assert.Equal("20", Device.Text("page_1/list/li(Clone)/btn_buy/txt_money", 2));
        Assert.NotEqual(desc, Device.Text("page_1/list/li(Clone)/txt_desc1", 2));
        Assert.Equal(User.ins.s.relicAdvSs[1].ins.GetDesc1(), Device.Text("page_1/list/li(Clone)/txt_desc1", 2));
        Assert.Equal(0.02f, Multi(Stat.Type.AttackSpeed), 4);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void BoughtCostumeAndSuperRelicLevelSurviveARestart()
    {
        World.StartGame();
        User.ins.AddMoney(Money.Type.Ruby, 1000);
        User.ins.AddMoney(Money.Type.Dia, 100);
        Device.Tap("tgl_2");
        Device.Step(0.2f);
        Device.Tap("page_0/list/li(Clone)/btn_buy", 1);
        Device.Tap("Canvas/Jui/popupYesNo/btn_yes");
        Device.Tap("tgl_3");
        Device.Step(0.2f);
        Device.Tap("pn_relic/root/tabs/tab_1");
        Device.Tap("page_1/list/li(Clone)/btn_buy", 2);
        Device.Tap("Canvas/Jui/popupYesNo/btn_yes");
        // Broadcasting OnApplicationQuit triggers the save. StartGame(true) then restarts on that
        // saved data, which every check after it depends on.
        Engine.Broadcast("OnApplicationQuit");

        World.StartGame(true);
        // The bonus and the worn ManH02 head are back straight after the restart, before either
        // panel is opened.
        Assert.Equal(0.02f, Multi(Stat.Type.AttackSpeed), 4);
        Assert.True(GM.ins.character.transform.Find("mesh/ManH02").gameObject.activeSelf);
        Device.Tap("tgl_3");
        Device.Step(0.2f);
        Device.Tap("pn_relic/root/tabs/tab_1");
        Assert.Equal("Lv.1", Device.Text("page_1/list/li(Clone)/txt_lv", 2));
        Assert.Equal("20", Device.Text("page_1/list/li(Clone)/btn_buy/txt_money", 2));
        Assert.Empty(Engine.errors);
    }
}
