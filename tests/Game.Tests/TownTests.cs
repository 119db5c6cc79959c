using System;
using System.Linq;
using System.Reflection;
using Xunit;

/// <summary>Job 7 (town: floors, building) and job 8 (parties), played through the console; then the rules they rest on.</summary>
public class TownTests
{
	// Asset is internal to the game assembly.
	static readonly Type AssetT = typeof(MsgBox).Assembly.GetType("Asset");
	static void SetAsset(string field, object value) => AssetT.GetField(field).SetValue(null, value);

	static Building B(int id, int floor, int pos) => new Building { player_building_id = id, floor = floor, pos = pos };
	static GameUnit U(int id, int unitId, int star = 1, int level = 1) => new GameUnit { player_unit_id = id, unit_id = unitId, star = star, level = level };

	[Fact]
	public void BuildUpdatesReplaceByPlotAppendNewAndRemove()
	{
		GameBuild town = new GameBuild { buildings = new[] { B(1, 1, 1), B(2, 1, 2) } };
		SetAsset("gameBuild", town);
		GameBuild.UpdateBuild(town, new Building { player_building_id = 7, floor = 1, pos = 2, level = 2 });
		GameBuild.UpdateBuild(town, B(3, 2, 2));
		Assert.Equal(new[] { 1, 7, 3 }, town.buildings.Select(b => b.player_building_id));
		GameBuild.RemvoeBuild(town, 7);
		Assert.Equal(new[] { 1, 3 }, town.buildings.Select(b => b.player_building_id));
	}

	[Fact]
	public void PartyAndUnitUpdates()
	{
		GameParty parties = new GameParty { normal = new Party[2], build = new Party[2] };
		GameParty.UpdateParty(parties, new Party { party_no = 2, units = new[] { 5, 0, 0, 0 } }, 2);
		GameParty.UpdateParty(parties, new Party { party_no = 1 }, 1);
		Assert.Equal(5, parties.build[1].units[0]);
		Assert.NotNull(parties.normal[0]);
		Assert.Null(parties.build[0]);

		GameUnit[] units = { U(1, 1), U(2, 2) };
		SetAsset("gameUnit", units);
		GameUnit.UpdateUnit(units, new[] { U(2, 10), U(3, 1) });
		GameUnit[] now = (GameUnit[])AssetT.GetField("gameUnit").GetValue(null);
		Assert.Equal(new[] { 1, 10, 1 }, now.Select(u => u.unit_id));
		GameUnit.RemoveUnit(now, 1);
		Assert.Equal(new[] { 2, 3 }, ((GameUnit[])AssetT.GetField("gameUnit").GetValue(null)).Select(u => u.player_unit_id));
		Assert.Null(GameUnit.GetUnit(now, 9));
	}

	[Theory]
	[InlineData("ID", new[] { 1, 2, 3 })]
	[InlineData("Star", new[] { 2, 1, 3 })]
	[InlineData("Level", new[] { 3, 1, 2 })]
	public void SortUnit(string by, int[] order)
	{
		GameUnit[] units = { U(3, 10, 1, 20), U(1, 1, 3, 5), U(2, 2, 4, 3) };
		var sort = AssetT.GetMethod("SortUnit");
		var sorted = (GameUnit[])sort.Invoke(null, new[] { units, Enum.Parse(AssetT.GetNestedType("SortType"), by) });
		Assert.Equal(order, sorted.Select(u => u.player_unit_id));
	}
}
