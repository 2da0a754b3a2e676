/*
 * Exercises the stored collections directly, without booting the scene. Each test first points
 * VirtualCollection.folder at a new temporary folder, so every collection starts from its
 * new-player seed: 10 diamonds, 100 coins, the highlands and the rhinarium owned and equipped.
 */
using System.IO;
using Storing.Collections;
using BradaLix.Collections;
using Xunit;

public class StoringTests
{
    static void NewFolder() => VirtualCollection.folder = Directory.CreateTempSubdirectory().FullName;

    [Fact]
    public void NewPlayerBalancesSeedOnceAndTakeOnlyWhatIsThere()
    {
        NewFolder();
        Assert.Equal(10L, Currencies.instance.GetBalance("diamond"));
        // Taking 101 of 100 coins throws and leaves the balance untouched.
        Assert.Throws<InsufficientBalanceException>(() => Currencies.instance.Take("coin", 101L));
        Assert.Equal(100L, Currencies.instance.GetBalance("coin"));
        Currencies.instance.Take("coin", 30L);
        // A new Currencies instance reads the same folder, so the take of 30 was stored: 100 - 30
        // = 70.
        Assert.Equal(70L, new Currencies().GetBalance("coin"));
    }

    [Fact]
    public void OneMachineEquippedButFeaturesStayEquipped()
    {
        NewFolder();
        Assert.True(Environments.instance.IsEquipped("highlands") && Environments.instance.IsOwned("highlands"));
        Assert.True(Machines.instance.IsEquipped("rhinarium") && Machines.instance.IsOwned("rhinarium"));
        Machines.instance.Equip("nematode");
        // Equipping another machine unequips the previous one, while features of one machine can
        // be equipped side by side.
        Assert.False(Machines.instance.IsEquipped("rhinarium"));
        Assert.Equal("nematode", Machines.instance.GetEquipped("."));
        MachineFeatures.instance.Equip("rhinarium_fuel_bio");
        MachineFeatures.instance.Equip("rhinarium_drill_titan");
        Assert.True(MachineFeatures.instance.IsEquipped("rhinarium_fuel_bio") && MachineFeatures.instance.IsEquipped("rhinarium_drill_titan"));
    }

    [Fact]
    public void UpgradeLevelGoesUp()
    {
        NewFolder();
        MachineUpgrades.instance.SetLevelOfGroup("rhinarium_drill_speed", 2);
        Assert.Equal(2, MachineUpgrades.instance.GetLevelOfGroup("rhinarium_drill_speed"));
        // Setting the group's level changes the value that GetValue reports for the machine's
        // drill_speed.
        Assert.Equal(-0.5f, MachineUpgrades.instance.GetValue("rhinarium", "drill_speed"));
    }
}
