using System.IO;
using Storing;
using Storing.Collections;
using BradaLix.Collections;
using Xunit;

public class StoringTests
{
    static void NewFolder() => VirtualCollection.folder = Directory.CreateTempSubdirectory().FullName;

    [Fact]
    public void RowsComeBackEqualFromJSON()
    {
        var row = new StoreDictionary("name", "coin", "quote", "a \"b\"");
        var list = new StoreList("1", "two", "");
        Assert.Equal(row, new StoreDictionary(JSON.Parse(row.ToJSON().ToString())));
        Assert.Equal(list, new StoreList(JSON.Parse(list.ToJSON().ToString())));
    }

    [Fact]
    public void NumbersStoredAsTextReadBack()
    {
        var row = new StoreDictionary(JSON.Parse("{\"n\":42,\"big\":\"9000000000\",\"f\":\"0.5\",\"bad\":\"x\"}"));
        Assert.Equal(42, row.GetAsInt("n"));
        Assert.Equal(9000000000L, row.GetAsLong("big"));
        Assert.Equal(0.5f, row.GetAsFloat("f"));
        Assert.Equal(7, row.GetAsInt("bad", 7));
        Assert.Equal(-1L, row.GetAsLong("missing", -1L));
        Assert.Equal(2f, row.GetAsFloat("bad", 2f));
    }

    [Fact]
    public void NewPlayerBalancesSeedOnceAndTakeOnlyWhatIsThere()
    {
        NewFolder();
        Assert.Equal(10L, Currencies.instance.GetBalance("diamond"));
        Assert.Throws<InsufficientBalanceException>(() => Currencies.instance.Take("coin", 101L));
        Assert.Equal(100L, Currencies.instance.GetBalance("coin"));
        Currencies.instance.Take("coin", 30L);
        Assert.Equal(70L, new Currencies().GetBalance("coin"));
    }

    [Fact]
    public void OneMachineEquippedButFeaturesStayEquipped()
    {
        NewFolder();
        Assert.True(Environments.instance.IsEquipped("highlands") && Environments.instance.IsOwned("highlands"));
        Assert.True(Machines.instance.IsEquipped("rhinarium") && Machines.instance.IsOwned("rhinarium"));
        Machines.instance.Equip("nematode");
        Assert.False(Machines.instance.IsEquipped("rhinarium"));
        Assert.Equal("nematode", Machines.instance.GetEquipped("."));
        MachineFeatures.instance.Equip("rhinarium_fuel_bio");
        MachineFeatures.instance.Equip("rhinarium_drill_titan");
        Assert.True(MachineFeatures.instance.IsEquipped("rhinarium_fuel_bio") && MachineFeatures.instance.IsEquipped("rhinarium_drill_titan"));
    }

    [Fact]
    public void UpgradeLevelGoesUpAndRewardsCountAndStamp()
    {
        NewFolder();
        MachineUpgrades.instance.SetLevelOfGroup("rhinarium_drill_speed", 2);
        Assert.Equal(2, MachineUpgrades.instance.GetLevelOfGroup("rhinarium_drill_speed"));
        Assert.Equal(-0.5f, MachineUpgrades.instance.GetValue("rhinarium", "drill_speed"));
        Rewards.instance.Give("facebook_login");
        Assert.Equal(1, Rewards.instance.GetTimesGiven("facebook_login"));
        Assert.False(string.IsNullOrEmpty(Rewards.instance.GetLastTimestamp("facebook_login")));
        Assert.Equal(35L, Currencies.instance.GetBalance("diamond"));
    }

    [Fact]
    public void KeyValuesComeBackFromDisk()
    {
        NewFolder();
        KeyValues.Set("score", 1234L);
        KeyValues.Set("tutorial", 3);
        KeyValues.Set("invert_axis", true);
        KeyValues.Set("discoveries", "earth_16,earth_17");
        var reopened = new KeyValueCollection();
        Assert.Equal("1234", reopened.Get("score"));
        Assert.Equal("3", reopened.Get("tutorial"));
        Assert.Equal("true", reopened.Get("invert_axis"));
        Assert.Equal("earth_16,earth_17", reopened.Get("discoveries"));
        Assert.Equal(1234L, KeyValues.GetAsLong("score"));
        Assert.True(KeyValues.GetAsBool("invert_axis"));
    }
}
