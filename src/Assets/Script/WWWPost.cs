using UnityEngine;
using System.Text;
using System.Collections.Generic;
using Vector3 = UnityEngine.Vector3;

public class WWWPost {
    public const string PostURL = "http://lbs1.gameserver.example";

    [System.Serializable]
    public class Post {
        public string Title;
        public string Data;
        /// <summary>
        /// The token is read when the Post is built. A token refreshed later by Response.Update
        /// does not reach a Post that already exists.
        /// </summary>
        public string access_token = WWWPost.access_token;
        public Post(string title, string postData) {
            this.Title = title;
            this.Data = postData;
        }
    }
    /// <summary>
    /// Fields a reply leaves out stay at 0 or null. Update relies on this to tell "not sent" apart
    /// from a new value.
    /// </summary>
    [System.Serializable]
    public class Response {
	public int status;
	public string access_token;
        public string auto_token;
        public string client_id;
        public string message;
        public long time;
        public int player_id;
        public string auth_key;
        public int[] game_version;
        public AssetData[] resource;
        public Player player;
        public GameNotice[] notice;
        public GameMail[] mails;
        public GameMail mail;
        public GameUnit[] units;
        public GameUnit[] unita;
        public GameUnit[] unit;
        public GameParty parties;
        public Party party;
        public GameItem[] items;
        public GameBuildInfo build_info;
        public GameBuild player_buildings;
        public Building building;
        public FastBuild fast_build;
        public GameGainItem[] gain_items;
        public GameGainItem gain_item;
        public BuildInfo building_infos;
        public GameUnit gain_unit;
        public Party single_party;
        public GameStageMapDefineMaps[] define_maps;
        public GameStageMapDefineStages[] define_stages;
        public GameExplore explore;
        public GameUsableMap[] map ;
        public GameUsableStage now_stage;
        public GameUsableStage[] stage;
        public Party[] explore_party;
        public ExploreResult explore_result;
        public EventResult event_result;
        public GameUnit kanban;
        public GameUnit[] effect_units;
        public StoryEvent[] stories;
        public GameUnit change_unit;
        public bool upgrade_able;
        public GameUnit single_unit;
        public GameGainItem[] gifts;
        public int day;
        public GameUnit[] old_units;
        public GameUnit[] new_units;
        public Building now_building;
        public GameAlert[] alert;
        public int[] gain_units;
        /// <summary>
        /// Copies session values from a reply into the statics. Zero or empty values are skipped,
        /// so a reply without them keeps the current session instead of clearing it. Call this
        /// before building the next request, since the request constructors read these statics.
        /// </summary>
        public void Update() {
	Debug.Log("Response status: " + status + " " + message);
            // ServerTime only moves when the reply carries a nonzero time.
            if (time != 0) {
			Asset.ServerTime = time;
            }
            if (access_token != null && access_token != string.Empty) {
                WWWPost.access_token = access_token;
                Debug.Log("access_token updated");
            }
            if (auth_key != null && auth_key != string.Empty) {
                WWWPost.auth_key = auth_key;
                Debug.Log("auth_key updated");
            }
            if (player_id != 0) {
			WWWPost.player_id = player_id;
                Debug.Log(WWWPost.player_id);
            }
            // Only auto_token is also written to PlayerPrefs, so it outlives the app session. The
            // other values are kept in memory only.
            if (auto_token != null && auto_token != string.Empty) {
                WWWPost.auto_token = auto_token;
                Debug.Log("auto_token updated");
                PlayerPrefs.SetString("auto_token", auto_token);
            }
        }
    }
    /// <summary>
    /// Takes the credentials as arguments rather than reading the session statics.
    /// </summary>
    [System.Serializable]
    public class SetMail {
        public int player_id;
        public string client_id;
        public string auth_key;
        public string access_token;
        public int mail_id;
        public SetMail(int playerID, string clientID, string authKey, string accessToken, int mailID) {
            this.player_id = playerID;
            this.client_id = clientID;
            this.auth_key = authKey;
            this.access_token = accessToken;
            this.mail_id = mailID;
        }
    }
    [System.Serializable]
    //设置部队
    public class ChangeParty {
        public int player_id;
        public string client_id; 
        public string auth_key;
        public string access_token;
        public int party_type;
        public int party_id;
        public int position;
        public int player_unit_id;
        public int locked;
        public int gift_item_id;
        /// <summary>
        /// Callers pass a zero-based partyID and position, and they are sent one-based. For
        /// example, partyID 0 and position 2 go out as party_id 1 and position 3.
        /// </summary>
        public ChangeParty(int partyType, int partyID, int position, int playerUnitID, int locked = 0, int giftItemID = 0) {
            this.player_id = WWWPost.player_id;
            this.client_id = WWWPost.client_id;
            this.auth_key = WWWPost.auth_key;
            this.access_token = WWWPost.access_token;
            this.party_type = partyType;
            this.party_id = partyID + 1;
            this.position = position + 1;
            this.player_unit_id = playerUnitID;
            this.locked = locked;
            this.gift_item_id = giftItemID;
        }
    }
    [System.Serializable]
    public class BuildingInfo {
        public int player_id;
        public string client_id;
        public string auth_key;
        public string access_token;
        public int building_id;
        public int level;
        public int party_id;
        /// <summary>
        /// As in the other request types, the session fields are copied from the statics at
        /// construction. Build it after login has filled them, or it carries player_id -1 and empty
        /// strings.
        /// </summary>
        public BuildingInfo(int buildingID, int level, int partyID) {
            this.player_id = WWWPost.player_id;
            this.client_id = WWWPost.client_id;
            this.auth_key = WWWPost.auth_key;
            this.access_token = WWWPost.access_token;
            this.building_id = buildingID;
            this.level = level;
            this.party_id = partyID;
        }
    }
    [System.Serializable]
    public class BuildingBuild {
        public int player_id;
        public string client_id;
        public string auth_key;
        public string access_token;
        public int building_id;
        public int party_id;
        public int floor;
        public int pos;
        public BuildingBuild(int buildingID, int partyID, int floor, int pos) {
            this.player_id = WWWPost.player_id;
            this.client_id = WWWPost.client_id;
            this.auth_key = WWWPost.auth_key;
            this.access_token = WWWPost.access_token;
            this.building_id = buildingID;
            this.party_id = partyID;
            this.floor = floor;
            this.pos = pos;
        }
    }
    [System.Serializable]
    //建筑完成
    public class BuildAccomplish {
        public int player_id;
        public string client_id;
        public string auth_key;
        public string access_token;
        public int player_building_id;
        public int fast;
        public BuildAccomplish(int player_building_id, int fast) {
            this.player_id = WWWPost.player_id;
            this.client_id = WWWPost.client_id;
            this.auth_key = WWWPost.auth_key;
            this.access_token = WWWPost.access_token;
            this.player_building_id = player_building_id;
            this.fast = fast;
        }
    }
    /// <summary>
    /// Every constructor calls Ini first. Fields a constructor does not set go out as 0 or null.
    /// </summary>
    [System.Serializable]
    //请求
    public class Request {
        public int player_id;
        public string client_id;
        public string auth_key;
        public string access_token;
        public int player_building_id;
        public int party_id;
        public int pack;
        public GameItem[] cook_items;
        public int bait_item_id;
        public int stage_id;
        public int party_no;
        public int explore_time;
        public int fast;
        public int map_id;
        public int player_unit_id;
        public int player_story_id;
        public string[] run_stories;
        public int[] training_units;
        public Request() {
            Ini();
        }
        public Request(int playerBuildingID, int[] trainingUnits) {
            Ini();
            this.player_building_id = playerBuildingID;
            this.training_units = trainingUnits;
        }
        /// <summary>
        /// stageID and playerBuildingID default to 0, the same as leaving them unset.
        /// </summary>
        public Request(int playerStoryID, string[] runStories, int stageID = 0, int playerBuildingID = 0) {
            Ini();
            this.player_story_id = playerStoryID;
            this.run_stories = runStories;
            this.stage_id = stageID;
            this.player_building_id = playerBuildingID;
        }
        /// <summary>
        /// Every parameter is optional, but new Request() binds to the parameterless constructor.
        /// Both produce the same object.
        /// </summary>
        public Request(int playerBuildingID = 0, int partyID=0, int pack=0, GameItem[] gameItem=null, int bait_item_id=0, int stageID = 0, int partyNO = 0, int exploreTime = 0, int fast = 0, int mapID = 0, int playerUnitID = 0) {
            Ini();
            this.player_building_id = playerBuildingID;
            this.party_id = partyID;
            this.pack = pack;
            this.cook_items = gameItem;
            this.bait_item_id = bait_item_id;
            this.stage_id = stageID;
            this.party_no = partyNO;
            this.explore_time = exploreTime;
            this.fast = fast;
            this.map_id = mapID;
            this.player_unit_id = playerUnitID;
        }
        /// <summary>
        /// Snapshots the current session statics; later changes to them do not reach this request.
        /// </summary>
        public void Ini() {
            this.player_id = WWWPost.player_id;
            this.client_id = WWWPost.client_id;
            this.auth_key = WWWPost.auth_key;
            this.access_token = WWWPost.access_token;
        }
    }
    /// <summary>
    /// Each string is 16 ASCII characters, so UTF-8 gives 16 bytes. AES needs a 16-byte IV and a
    /// 16-, 24- or 32-byte key. These arrays are static and shared, so changing one changes it for
    /// every user.
    /// </summary>
    public static byte[] AESkeybytes = System.Text.Encoding.UTF8.GetBytes("AES_KEY_16_BYTES");
    public static byte[] AESiv = System.Text.Encoding.UTF8.GetBytes("AES_IV_16_BYTES_");
    [System.Serializable]
    public class client {
        public string client_id;
        public string time;
    }
    
    //1.客户端获取数据
    [System.Serializable]
    public class GetData {
        public int player_id;
        public string client_id;
        public string auth_key;
        public string access_token;

        /// <summary>
        /// Sends the credentials it is given, without touching the statics.
        /// </summary>
        public GetData(int playerID, string clientID, string authKey, string accessToken) {
            player_id = playerID;
            client_id = clientID;
            auth_key = authKey;
            access_token = accessToken;
        }
        /// <summary>
        /// Uses the session as it stands when the object is built.
        /// </summary>
        public GetData() {
            player_id = WWWPost.player_id;
            client_id = WWWPost.client_id;
            auth_key = WWWPost.auth_key;
            access_token = WWWPost.access_token;
        }
    }
    [System.Serializable]
    public class PostUser {
        public string username;
        public string password;
        public string client_id;
        public PostUser(string userName, string passWord, string clientID) {
            this.username = userName;
            this.password = passWord;
            this.client_id = clientID;
        }
    }
    [System.Serializable]
    public class GetLogin {
        public string status;
        public string access_token;
        public string message;
    }

    [System.Serializable]
    public class auto_login {
        public string username;
        public string auto_token;
        public string client_id;
        public auto_login(string userName, string autoToken, string clientID) {
            this.username = userName;
            this.auto_token = autoToken;
            this.client_id = clientID;
        }
    }

    [System.Serializable]
    public class LoginToGameServer {
        public string server_id;
        public string client_id;
        public string access_token;
        public LoginToGameServer(string id, string clientID, string token) {
            this.server_id = id;
            this.client_id = clientID;
            this.access_token = token;
        }
    }
    [System.Serializable]
    public class ServerFresher {
        public string server_id;
        public string active_code;
        public string client_id;
        public string access_token;
        public ServerFresher(string serverID, string activeCode, string clientID, string accessToken) {
            server_id = serverID;
            active_code = activeCode;
            client_id = clientID;
            access_token = accessToken;
        }
    }
    [System.Serializable]
    public class GetRegister {
        public string status;
        public string message;
        public string time;
    }
    [System.Serializable]
    public class GamePlayerChangename {
        public int player_id;
        public string client_id;
        public string auth_key;
        public string access_token;
        public string player_name;
        public GamePlayerChangename(string playerName) {
            this.player_id = WWWPost.player_id;
            this.client_id = WWWPost.client_id;
            this.auth_key = WWWPost.auth_key;
            this.access_token = WWWPost.access_token;
            this.player_name = playerName;
        }
    }
    [System.Serializable]
    public class GameStart {
        public int player_id;
        public string client_id;
        public string auth_key;
        public string access_token;
        public GameStart(int playerID, string clientID, string authKey, string accessToken) {
            player_id = playerID;
            client_id = clientID;
            auth_key = authKey;
            access_token = accessToken;
        }
    }
    /// <summary>
    /// Session state shared by all requests and overwritten by Response.Update. player_id starts at
    /// -1 and stays there until a reply carries a nonzero id.
    /// </summary>
    public static string access_token = string.Empty;
    public static string client_id = string.Empty;
    public static string auto_username = string.Empty;
    public static string auto_token = string.Empty;
    public static int player_id = -1;
    public static string auth_key = string.Empty;
    /// <summary>
    /// One shared dictionary, so the Content-Type set in GameInitialize is seen by every caller
    /// that reads it.
    /// </summary>
    public static Dictionary<string, string> header = new Dictionary<string, string>();
}
