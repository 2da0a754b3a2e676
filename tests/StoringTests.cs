using System.IO;
using Storing;
using Storing.Collections;
using Xunit;

public class StoringTests
{
    class Purse : Countables64
    {
        public static int seeded;
        public Purse() : base("purse") { }
        protected override void OnCreate() { seeded++; Add(Bake("diamond", 10L), Bake("coin", 100L)); }
    }

    class Garage : Equippables
    {
        public Garage() : base("garage") { }
        protected override void OnCreate() { Add(Bake("a", ".", true), Bake("b", ".", false), Bake("x_f", "-", false), Bake("x_g", "-", false)); }
    }

    class Shop : Upgradables
    {
        public Shop() : base("shop") { }
        protected override void OnCreate() { for (int i = 1; i <= 3; i++) Add(Bake("speed_" + i, "speed", i, false)); }
    }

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
    public void BalancesSeedOnceAndTakeOnlyWhatIsThere()
    {
        NewFolder();
        Purse.seeded = 0;
        var purse = new Purse();
        Assert.Equal(10L, purse.GetBalance("diamond"));
        Assert.Throws<InsufficientBalanceException>(() => purse.Take("diamond", 11L));
        purse.Take("coin", 30L);
        purse.Give("diamond", 5L);
        var reopened = new Purse();
        Assert.Equal(15L, reopened.GetBalance("diamond"));
        Assert.Equal(70L, reopened.GetBalance("coin"));
        Assert.Equal(1, Purse.seeded);
    }

    [Fact]
    public void OneEquippedPerGroupButFeaturesStayEquipped()
    {
        NewFolder();
        var garage = new Garage();
        Assert.Equal("a", garage.GetEquipped("."));
        Assert.False(garage.IsOwned("b"));
        garage.Own("b");
        garage.Equip("b");
        garage.Equip("x_f");
        garage.Equip("x_g");
        var reopened = new Garage();
        Assert.True(reopened.IsOwned("b"));
        Assert.Equal("b", reopened.GetEquipped("."));
        Assert.False(reopened.IsEquipped("a"));
        Assert.True(reopened.IsEquipped("x_f") && reopened.IsEquipped("x_g"));
    }

    [Fact]
    public void GroupLevelGoesUp()
    {
        NewFolder();
        var shop = new Shop();
        Assert.Equal(0, shop.GetLevelOfGroup("speed"));
        shop.SetLevelOfGroup("speed", shop.GetLevelOfGroup("speed") + 1);
        shop.SetLevelOfGroup("speed", shop.GetLevelOfGroup("speed") + 1);
        Assert.Equal(2, new Shop().GetLevelOfGroup("speed"));
    }
}
