/*
 * Plain data holders for player, building, party, unit, mail, notice and stage state, plus a few
 * static helpers that merge server updates into existing arrays. GetUnit, RemoveUnit and
 * UpdateUnit match units by player_unit_id. UpdateBuild matches buildings by floor and pos,
 * RemoveBuild by player_building_id, UpdateStage by stage_id, and UpdateParty places a party by
 * party_no. Replacements are written into the array passed in. Any grown or shortened array is
 * stored in the shared Asset fields (gameUnit, gameBuild.buildings, gameStage) rather than
 * returned, so results only reach the caller's data when the argument is that same Asset array.
 */
using UnityEngine;

[System.Serializable]
public class Resource
{
	public AssetData[] assetbunldes;
}

//登录数据
[System.Serializable]
public class GamePlayerData
{
	public string auth_key;
    public int status;
    public string message;
	public Player player;
	public GameUnit kanban;
    public long time;

	/// <summary>
	/// Gives a usable default: status 1, empty strings, a fully built Player and time 0. kanban is
	/// left null, so code reading it must check for null until data is assigned.
	/// </summary>
	public GamePlayerData()
	{
		auth_key = string.Empty;
        status = 1;
        message = string.Empty;
		player = new Player ();
        time = 0;
	}
}

[System.Serializable]
public class Player
{
	public Info info;
	public Level level;
	public Currency currency;
    public int status;
	/// <summary>
	/// Creates the nested info, level and currency objects so their fields can be read without null
	/// checks; status is not set and stays 0.
	/// </summary>
	public Player()
	{
		info = new Info();
		level = new Level ();
		currency = new Currency ();
	}
}

[System.Serializable]
public class Info
{
	public int id;
	public string name;
	public string signature;
	public int status;

	public Info()
	{
		id = 0;
		name = string.Empty;
		signature = string.Empty;
		status = 1;
	}
}

[System.Serializable]
public class Level
{
	public int level;
	public int exp;
	
	public Level()
	{
		level = 0;
		exp = 0;
	}
}

[System.Serializable]
public class Currency
{
    public int gold;
    public int soul;
    public int jade;
	
	public Currency()
	{
		gold = 0;
        soul = 0;
        jade = 0;
	}
}

//建筑物类

public class BuildData
{
    //是否为空
    public bool isNull;
    //名称
    public string name;
    //等级
    public int level;
    //已经产生的食材或者时间
    public int time;
    //对话
    public string text;
    //状态
    public int state;
}

public class BuildNormalData : BuildData
{
    
    /// <summary>
    /// Marks an empty slot: isNull is true and every other field is blank or zero.
    /// </summary>
    public BuildNormalData()
    {
        //是否为Null
        this.isNull = true;
        //名字
        this.name = string.Empty;
        //等级
        this.level = 0;
        //已经产生的食材或者时间
        this.time = 0;
        //对话
        this.text = string.Empty;
        //状态
        this.state = 0;
    }

    /// <summary>
    /// Never assigns isNull, so it keeps the bool default false; only the parameterless constructor
    /// produces a record that counts as empty.
    /// </summary>
    public BuildNormalData(string name, int level, int time, string text, int state)
    {
        //定义名字
        this.name = name;
        //等级
        this.level = level;
        //已经产生的食材或者时间
        this.time = time;
        //对话
        this.text = text;
        //状态
        this.state = state;
    }
}

public class BuildDrillGroundData : BuildData
{
    //角色ID
    public int[] characterID;

    /// <summary>
    /// Leaves characterID null, so readers must check it before using its length.
    /// </summary>
    public BuildDrillGroundData()
    {
        //是否为Null
        this.isNull = true;
        //名字
        this.name = string.Empty;
        //等级
        this.level = 0;
        //已经产生的食材或者时间
        this.time = 0;
        //对话
        this.text = string.Empty;
        //状态
        this.state = 0;
    }

    /// <summary>
    /// Like the normal record, leaves isNull false. Because characterID is a params array, a call
    /// with no trailing ids gives an empty array rather than null; for example, ("x", 1, 0, "", 0)
    /// yields characterID.Length 0.
    /// </summary>
    public BuildDrillGroundData(string name, int level, int time, string text,int state, params int[] characterID)
    {
        //定义名字
        this.name = name;
        //等级
        this.level = level;
        //已经产生的食材或者时间
        this.time = time;
        //对话
        this.text = text;
        //状态
        this.state = state;
        //角色
        this.characterID = characterID;
    }
}

//公告系统
[System.Serializable]
public class GameNotice
{
    public int id;
    public string title;
    public string description;
    public string content;
    public long from_time;
    public long to_time;
}

//邮件系统类
[System.Serializable]
public class GameMail
{
    public string content;
    public int have_item;
    public int item_id;
    public int item_count;
    public int gold;
    public int soul;
    public int jade;
    public int mail_id;
    public string name;
    public long time;


}

//单位信息
[System.Serializable]
public class GameUnit
{
    public int player_unit_id;
    public int unit_id;
    public string name;
    public int allusion;
    public int element;
    public int hp;
    public int atkp;
    public int defp;
    public int mdefp;
    public int spd;
    public int buildp;
    public int atk_type;
    public int special_power_id;
    public int level;
    public int max_level;
    public int exp;
    public int star;
    public int evo_step;
    public int friendly;
    public int friendly_step;
    public int friendly_max;
    public int yinyang;
    public int skin_id;
    public int status;
    public int is_captain;
    public int is_kanban;
    public int is_locked;
    public long finished_at;
    public long created_at;
    public long updated_at;

    //获取数据专用
    public bool FJ_IsSelect;

    /// <summary>
    /// Linear search that returns the first unit whose player_unit_id equals ID, or null when none
    /// matches or the array is empty; a null array throws NullReferenceException.
    /// </summary>
    public static GameUnit GetUnit(GameUnit[] gameUnit, int ID)
    {
        for (int i = 0; i < gameUnit.Length; i++)
        {
            if (gameUnit[i].player_unit_id == ID)
            {
                return gameUnit[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Finds the first unit with the given player_unit_id, copies the array into a list without it
    /// and stores the shorter array in Asset.gameUnit. sourceUnit itself is never modified, and if
    /// no unit matches nothing is written. Example: ids [5, 7, 9] with playerUnitID 7 leave
    /// Asset.gameUnit with ids [5, 9].
    /// </summary>
    public static void RemoveUnit(GameUnit[] sourceUnit, int playerUnitID)
    {
        for (int i = 0; i < sourceUnit.Length; i ++)
        {
            if (sourceUnit[i].player_unit_id == playerUnitID)
            {
                var GUL = new System.Collections.Generic.List<GameUnit>(sourceUnit);
                GUL.RemoveAt(i);
                Asset.gameUnit = GUL.ToArray();
                break;
            }
        }
    }

    /// <summary>
    /// Merges newUnit into sourceUnit. A unit whose player_unit_id already exists replaces the
    /// stored one in place; otherwise it is appended to a new array. Each append reassigns both the
    /// local sourceUnit and Asset.gameUnit, so later entries are matched against the grown array
    /// and a repeated id replaces its earlier copy instead of being added twice. Replacements made
    /// before the first append also land in the caller's array. Example: source ids [1, 2] and
    /// newUnit ids [2, 3, 3] give [1, 2', 3''].
    /// </summary>
    public static void UpdateUnit(GameUnit[] sourceUnit, GameUnit[] newUnit)
    {
        bool isHave = false;
        
        for (int j = 0; j < newUnit.Length; j++) 
        {
            // Reset for each new unit so one match does not stop later units from being appended.
            isHave = false;
            for (int i = 0; i < sourceUnit.Length; i ++)
            {
                if (newUnit[j].player_unit_id == sourceUnit[i].player_unit_id)
                {
                    isHave = true;
                    sourceUnit[i] = newUnit[j];
                    break;
                }
            }

            if (!isHave)
            {
                var GUL = new System.Collections.Generic.List<GameUnit> (sourceUnit);
                GUL.Add (newUnit [j]);
                sourceUnit = Asset.gameUnit = GUL.ToArray ();
            }
        }
    }
}

//队伍系统
[System.Serializable]
public class GameParty
{
    public Party[] normal;
    public Party[] build;

    /// <summary>
    /// Stores newParty in the normal list when partyType is 1 and in the build list for any other
    /// value. party_no is 1-based, so party_no 3 lands at index 2; 0 or a value beyond the array
    /// length throws IndexOutOfRangeException. The party already in that slot is replaced.
    /// </summary>
    public static void UpdateParty(GameParty sourceParty, Party newParty, int partyType)
    {
        if (partyType == 1)
        {
            sourceParty.normal[newParty.party_no - 1] = newParty;
        }
        else
        {
            sourceParty.build[newParty.party_no - 1] = newParty;
        }
    }
}


//队伍信息
[System.Serializable]
public class Party
{
    public int party_no;
    public int[] units;
    public int status;
}

//建筑系统
[System.Serializable]
public class GameBuild
{
    public BuildInfo info;
    public Building[] buildings;
    public Party[] parties;

    /// <summary>
    /// Buildings are identified by floor and pos rather than by an id. A building at an existing
    /// floor and pos replaces the stored one in place. A new position is appended to a copied array
    /// that is stored in Asset.gameBuild.buildings, not in sourceBuild; for example, an update at
    /// floor 2, pos 1 when only floor 1 exists grows the array by one.
    /// </summary>
    public static void UpdateBuild(GameBuild sourceBuild, Building building)
    {
        bool isHave = false;
        for (int i = 0; i < sourceBuild.buildings.Length; i ++)
        {
            if (sourceBuild.buildings[i].floor == building.floor && sourceBuild.buildings[i].pos == building.pos)
            {
                isHave = true;
                sourceBuild.buildings[i] = building;
                break;
            }
        }

        if (!isHave)
        {
            var GBL = new System.Collections.Generic.List<Building> (sourceBuild.buildings);
            GBL.Add (building);
            Asset.gameBuild.buildings = GBL.ToArray ();
        }
    }

    /// <summary>
    /// Works on a list copy of sourceBuild.buildings and always assigns the result to
    /// Asset.gameBuild.buildings, even when no id matched, so sourceBuild is only affected when it
    /// is that same object.
    /// </summary>
    public static void RemoveBuild(GameBuild sourceBuild, int playerBuildingID)
    {
        System.Collections.Generic.List<Building> GBL = new System.Collections.Generic.List<Building>(sourceBuild.buildings);
        for (int i = 0; i < GBL.Count; i++)
        {
            if (GBL[i].player_building_id == playerBuildingID)
            {
                GBL.RemoveAt(i);
            }
        }

        Asset.gameBuild.buildings = GBL.ToArray();
    }
}

[System.Serializable]
public class BuildInfo
{
    public int max_floor;
    public int max_population;
    public int status;
    public long finished_time;
    public int party_no;

}

[System.Serializable]
public class Building
{
    public int building_id;
    public int building_type;
    public int level;
    public int floor;
    public int pos;
	public int status;
	public Ext ext;
	public long finished_time;
	public long last_collected_time;

    //获得数据专用
    public int player_building_id;

}

[System.Serializable]
public class Ext
{
    public int party_id;
    public int party_no;
    public ExploreEvent run_event;
    public long event_time;
	public int event_status;
	public int population;
	public ExtSize size;
	public ExtCurrentPreSecond current_pre_second;
	public int time;
	public int item;
	public long finished_at;
	public int style;
    public string[] story_list;
    public int[] training_units;

    //广播UI使用
    public bool FJ_IsShowTip;

}

[System.Serializable]
public class ExtSize
{
	public int item_type;
	public int value;
}

[System.Serializable]
public class ExtCurrentPreSecond
{
	public int currency;
	public float value;
}

/// <summary>
/// need is the value BuildListWindow shows in the need box before a fast finish.
/// </summary>
[System.Serializable]
public class FastBuild
{
    public int need;
    public int current;

}

//收取物品
[System.Serializable]
public class GameItem
{
    public int item_id;
    public int count;
    public int status;
    public int type;

	/// <summary>
	/// Only item_id and count are set, and status and type stay 0. Declaring this constructor
	/// removes the implicit parameterless one, so new GameItem() does not compile.
	/// </summary>
	public GameItem(int itemID, int count)
	{
        this.item_id = itemID;
        this.count = count;
	}
}

//收取物品
[System.Serializable]
public class GameGainItem
{
    public int type;
    public GainItemValue value;
}

//收取物品
[System.Serializable]
public class GainItemValue
{
    public int item_id;
    public int currency;
    public float value;
}

//建筑信息
[System.Serializable]
public class GameBuildInfo
{
    public int currency;
    public int value;
    public long time;
}

//探索数据
[System.Serializable]
public class GameExplore
{
    public int last_map_id;
    public int last_stage_id;
    public int status;
}

//剧情关卡定义
[System.Serializable]
public class GameStageMapDefineMaps
{
    public int id;
    public string name;
    public GSM_Stage stage;
    public GSM_Display display;
    public int status;
}

[System.Serializable]
public class GSM_Stage
{
    public int[] normal;
    public int[] boss;
}

[System.Serializable]
public class GSM_Display
{
    public string background;
}

[System.Serializable]
public class GameStageMapDefineStages
{
    public int id;
    public string name;
    public int recommend_level;
    public int map;
    public int type;
    public int status;
    public int[] pos;
}

//剧情关卡进度
[System.Serializable]
public class GameUsableStage
{
    public int stage_id;
    public int map_id;
    public int party_no;
    public int battle_result;
    public string battle_log;
    public float battle_rate;
    public int event_step;
    public float progress;
    public int status;
    public int mode;
    public ExploreExt ext;
    public long started_at;
    public long finished_at;

    /// <summary>
    /// Replaces the first entry with the same stage_id in the passed array and returns. When none
    /// matches, the stage is appended to a copy that is stored in Asset.gameStage, and the passed
    /// array is left unchanged.
    /// </summary>
    public static void UpdateStage(GameUsableStage[] gameUsableStages, GameUsableStage gameUsableStage)
    {
        for (int i = 0; i < gameUsableStages.Length; i ++)
        {
            if (gameUsableStages[i].stage_id == gameUsableStage.stage_id)
            {
                gameUsableStages [i] = gameUsableStage;
                return;
            }
        }

        var GUS = new System.Collections.Generic.List<GameUsableStage> (gameUsableStages);
        GUS.Add (gameUsableStage);
        Asset.gameStage = GUS.ToArray ();
    }
}

[System.Serializable]
public class GameUsableMap
{
    public int map_id;
    public int event_step;
    public int event_status;
    public int stage_step;
    public int status;
}

//探索结果
[System.Serializable]
public class ExploreResult
{
    public int exp;
    public int gold;
    public int soul;
    public int progress;
    public GameItem[] items;
    public int[] unit;
}

//事件结果
[System.Serializable]
public class EventResult
{
    public GameUsableStage[] stage;
    public ExploreEvent run_event;
}

[System.Serializable]
public class ExploreEvent
{
    public string story;
    public GameUnit[] units;
    public int[] unit_id;
}

[System.Serializable]
public class ExploreParams
{
    
}

[System.Serializable]
public class ExploreExt
{
    public int nso;
    public ExploreEvent run_event;
    public long event_time;
    //是否完成事件未处理
    public int event_status;
}

//剧情事件
[System.Serializable]
public class StoryEvent
{
    public int story_id;
    public int player_unit_id;
    public int status;
	public string story_name;
	public int player_story_id;
	public Ext ext;
}

[System.Serializable]
public class GameAlert
{
    public string type;
    public long next;
}
