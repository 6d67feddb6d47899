// Stand-in for the game servers' data: the zone and the server list, the start of a new character, maps, item/skill/mount definitions, the shops and the dungeons (by map: the answers to a guard killed with {kills} in their msg, to all killed, to the clock running out first), read from world.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using InterMsg;

namespace GameServer
{
    public class World
    {
        public class StartItem
        {
            public int typeId;
            public int woman;
            public int position;
            public int count = 1;
            public int upgrade;
        }

        public class StartMail
        {
            public string title = string.Empty;
            public string content = string.Empty;
            public List<StartItem> items = new List<StartItem>();
        }

        public class StartState
        {
            public string map = string.Empty;
            public int x;
            public int y;
            public int level = 1;
            public int hp = 100;
            public int mp = 100;
            public int experienceNext = 100;
            public int gameMoney;
            public int vcoin;
            public int vcoinBind;
            public List<StartItem> items = new List<StartItem>();
            public Dictionary<string, List<int>> skills = new Dictionary<string, List<int>>();
            public List<StartMail> mails = new List<StartMail>();
            public List<int> tasks = new List<int>();
            public Dictionary<string, int> attributes = new Dictionary<string, int>();
        }

        public class Transfer
        {
            public string name = string.Empty;
            public string map = string.Empty;
            public int x;
            public int y;
        }

        public class Bulletin
        {
            public string type = string.Empty;
            public string ggid = string.Empty;
            public string title = string.Empty;
            public string url = string.Empty;
            public string ver = string.Empty;
        }

        public Dictionary<string, string> zone = new Dictionary<string, string>();
        public List<Dictionary<string, string>> zones = new List<Dictionary<string, string>>();
        public string version = "1.0.0";
        public int maxCharacters = 3;
        public StartState start = new StartState();
        public List<InterMap> maps = new List<InterMap>();
        public Dictionary<string, List<InterGhost>> ghosts = new Dictionary<string, List<InterGhost>>();
        public List<InterItemDef> items = new List<InterItemDef>();
        public List<InterSkillDef> skills = new List<InterSkillDef>();
        public List<InterMountDef> mounts = new List<InterMountDef>();
        public MountRule mount = new MountRule();
        public InterNPC shop = new InterNPC();
        public List<List<int>> mallTabs = new List<List<int>>();
        public Dictionary<string, List<InterGoods>> npcShops = new Dictionary<string, List<InterGoods>>();
        public int vipPrice;
        public List<int> enabledWindows = new List<int>();
        public int vipSeconds;
        public Dictionary<string, int> clientState = new Dictionary<string, int>();
        public Dictionary<string, List<string>> skillTips = new Dictionary<string, List<string>>();
        public Dictionary<string, int> skillDamage = new Dictionary<string, int>();
        public Dictionary<string, InterStatus> skillStatus = new Dictionary<string, InterStatus>();
        public List<Bulletin> bulletins = new List<Bulletin>();
        public List<Dictionary<string, string>> topList = new List<Dictionary<string, string>>();
        public int topListRefresh;
        public Dictionary<string, Dictionary<string, List<NpcAnswer>>> talks = new Dictionary<string, Dictionary<string, List<NpcAnswer>>>();
        public Dictionary<string, Dictionary<string, List<NpcAnswer>>> icons = new Dictionary<string, Dictionary<string, List<NpcAnswer>>>();
        public List<TaskDef> tasks = new List<TaskDef>();
        public List<Transfer> transfers = new List<Transfer>();
        public List<string> openFunctions = new List<string>();
        public List<NpcAnswer> enter = new List<NpcAnswer>();
        public Dictionary<string, List<NpcAnswer>> levelUp = new Dictionary<string, List<NpcAnswer>>();
        public Dictionary<string, List<NpcAnswer>> scripts = new Dictionary<string, List<NpcAnswer>>();
        public string openLevel = string.Empty;
        public Dictionary<string, string> webFiles = new Dictionary<string, string>();
        public UpgradeRule upgrade = new UpgradeRule();
        public TalismanRule talisman = new TalismanRule();
        public ExtractRule extract = new ExtractRule();
        public PrayRule pray = new PrayRule();
        public List<EquipBarGemInfo> gemBars = new List<EquipBarGemInfo>();
        public StartItem breakdown = new StartItem();
        public StartItem wingStone = new StartItem();
        public LuckWheelRule luckWheel = new LuckWheelRule();
        public TreasureRule treasure = new TreasureRule();
        public Dictionary<int, Dictionary<string, int>> shenqi = new Dictionary<int, Dictionary<string, int>>();
        public RefineRule refine = new RefineRule();
        public Dictionary<int, int> jinjie = new Dictionary<int, int>();
        public Dictionary<string, int> times = new Dictionary<string, int>();
        public Dictionary<string, int> detect = new Dictionary<string, int>();
        public Dictionary<string, Dictionary<string, List<NpcAnswer>>> dungeons = new Dictionary<string, Dictionary<string, List<NpcAnswer>>>();

        public static World Load(string path)
        {
            if (path == null)
            {
                path = Path.Combine(AppContext.BaseDirectory, "world.json");
                if (!File.Exists(path))
                {
                    path = Path.Combine(Path.GetDirectoryName(typeof(World).Assembly.Location), "world.json");
                }
            }
            JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true, ReadCommentHandling = JsonCommentHandling.Skip };
            return JsonSerializer.Deserialize<World>(File.ReadAllText(path), options);
        }

        public InterItemDef Item(int typeId)
        {
            return items.Find(d => d.mTypeID == typeId);
        }

        public InterMap Map(string mapId)
        {
            return maps.Find(m => m.mMap_ID == mapId);
        }

        public TaskDef Task(int id)
        {
            return tasks.Find(t => t.id == id);
        }
    }
}
