/*
 * Checks that the loading screen shows the start button and version after half a second, and that
 * starting opens stage 1-1 with 100 gold and two boomerangs.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void LoadingScreenOpensTheGameWithTheNewPlayer()
    {
        World.Fresh();
        Assert.Null(Device.Find("btn_start"));
        Device.Step(0.5f);
        Assert.NotNull(Device.Find("btn_start"));
        Assert.Equal("v1", Device.Text("txt_version"));

        Device.Tap("btn_start");
        Device.Step(1f);
        Assert.Equal("1-1", Device.Text("txt_stage"));
        Assert.Equal("100", Device.Text("money_Gold/txt"));
        Assert.Equal(2, GM.ins.boomerangQ.Count);
        Assert.Empty(Engine.errors);
    }
}
