// Stand-in for the game server's request handling: one handler per InterClient request, changing only the state the request asks for (no game rules).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;
using InterMsg;

namespace GameServer
{
    public class Handlers
    {
        private const int FlyShoeTypeId = 19067;
        private const int RandomStoneTypeId = 10001;
        private const int TownStoneTypeId = 10002;
        private const int AutoReviveMs = 5000;

        private readonly ServerState mState;
        private readonly Dictionary<InterRequest, Action<Session, Args>> mTable = new Dictionary<InterRequest, Action<Session, Args>>();

        public Handlers(ServerState state)
        {
            mState = state;
            foreach (InterRequest request in Enum.GetValues(typeof(InterRequest)))
            {
                MethodInfo method = GetType().GetMethod(request.ToString(), BindingFlags.Public | BindingFlags.Instance, null, new[] { typeof(Session), typeof(Args) }, null);
                if (method == null)
                {
                    throw new InvalidOperationException("no handler for " + request);
                }
                mTable[request] = (Action<Session, Args>)Delegate.CreateDelegate(typeof(Action<Session, Args>), this, method);
            }
        }

        public void Handle(Session s, InterRequest request, Args a)
        {
            Action<Session, Args> handler;
            if (!mTable.TryGetValue(request, out handler))
            {
                return;
            }
            bool inGame = request == InterRequest.Authenticate || request == InterRequest.ListCharacter || request == InterRequest.CreateCharacter
                || request == InterRequest.DeleteCharacter || request == InterRequest.EnterGame || request == InterRequest.Ping;
            if (!inGame && s.Character == null)
            {
                return;
            }
            handler(s, a);
        }

        public void Leave(Session s)
        {
            if (s.Character == null)
            {
                return;
            }
            CancelTrade(s);
            Broadcast(s, InterRecEvent.MAP_BYE, s.Character.mID, true);
        }

        private InterGhost C(Session s)
        {
            return s.Character;
        }

        private IEnumerable<Session> SameMap(Session s)
        {
            foreach (Session other in mState.Sessions)
            {
                if (other != s && other.Character != null && MapOf(other) == MapOf(s))
                {
                    yield return other;
                }
            }
        }

        private string MapOf(Session s)
        {
            string map;
            return mState.MapOf.TryGetValue(s.Character.mName, out map) ? map : string.Empty;
        }

        private void Broadcast(Session s, InterRecEvent id, object data, bool sameMapOnly)
        {
            foreach (Session other in sameMapOnly ? SameMap(s) : Others(s))
            {
                other.Send(id, data);
            }
        }

        private IEnumerable<Session> Others(Session s)
        {
            foreach (Session other in mState.Sessions)
            {
                if (other != s && other.Character != null)
                {
                    yield return other;
                }
            }
        }

        private void ItemChanged(Session s, int position, int gained = 0)
        {
            object item;
            C(s).mItems.TryGetValue(position, out item);
            s.Send(InterRecEvent.INTER_NOTIFY_ITEM, new Dictionary<string, object> { { "position", position }, { "item", item }, { "show_flags", gained } });
        }

        private void MoneyChanged(Session s, int gameMoney, int vcoin, int gameMoneyBind, int vcoinBind)
        {
            InterGhost c = C(s);
            c.mGameMoney += gameMoney;
            c.mVCoin += vcoin;
            c.mGameMoneyBind += gameMoneyBind;
            c.mVCoinBind += vcoinBind;
            s.Send(InterRecEvent.GAME_MONEY_CHANGE, new Dictionary<object, object>
            {
                { "gm_change", gameMoney }, { "vc_change", vcoin }, { "gmb_change", gameMoneyBind }, { "vcb_change", vcoinBind }
            });
        }

        private void Update(Session s, Dictionary<string, object> fields)
        {
            foreach (KeyValuePair<string, object> pair in fields)
            {
                typeof(InterGhost).GetField(pair.Key).SetValue(C(s), pair.Value);
            }
            s.Send(InterRecEvent.CHARACTER_UPDATE, fields);
        }

        private InterItem ItemAt(Session s, int position)
        {
            object item;
            return C(s).mItems.TryGetValue(position, out item) ? (InterItem)item : null;
        }

        private int FreeBagSlot(InterGhost c)
        {
            for (int i = 0; i < InterItemDef.BagSize(); i++)
            {
                if (!c.mItems.ContainsKey(i))
                {
                    return i;
                }
            }
            return -1;
        }

        private void PutItem(Session s, InterItem item, int position, int gained = 0)
        {
            if (item == null)
            {
                C(s).mItems.Remove(position);
            }
            else
            {
                item.mPosition = position;
                C(s).mItems[position] = item;
            }
            ItemChanged(s, position, gained);
        }

        private void SendItemDefs(Session s, IEnumerable<int> typeIds)
        {
            List<InterItemDef> defs = new List<InterItemDef>();
            foreach (int typeId in typeIds)
            {
                InterItemDef def = mState.World.Item(typeId);
                if (def != null && !defs.Contains(def))
                {
                    defs.Add(def);
                }
            }
            s.Send(InterRecEvent.ITEM_DESP, defs);
        }

        public static int EquipSlot(int typeId)
        {
            int category = InterItemDef.Category(typeId);
            return category == 5 ? -10 : category == 6 ? -12 : -category * 2;
        }

        public void Authenticate(Session s, Args a)
        {
            string login;
            if (mState.Tokens.TryGetValue(a.Str(1), out login))
            {
                s.Account = mState.Accounts[login];
                s.Send(InterRecEvent.GATEWAY_AUTH, 100);
            }
            else
            {
                s.Send(InterRecEvent.GATEWAY_AUTH, 101);
            }
        }

        public void ListCharacter(Session s, Args a)
        {
            List<InterChar> list = new List<InterChar>();
            if (s.Account != null)
            {
                foreach (InterGhost ghost in s.Account.Characters)
                {
                    list.Add(ServerState.ToChar(ghost));
                }
            }
            s.Send(InterRecEvent.LIST_CHARACTER, list);
        }

        public void CreateCharacter(Session s, Args a)
        {
            string name = a.Str(0).Trim();
            int job = a.Int(1);
            int gender = a.Int(2);
            int result = 100;
            if (s.Account == null || job < 100 || job > 102 || gender < 200 || gender > 201)
            {
                result = 101;
            }
            else if (name.Length == 0 || name.Length > 12 || name.IndexOfAny(new[] { ' ', '<', '>', '[', ']', '\'', '"', '/', '\\' }) >= 0)
            {
                result = 104;
            }
            else if (mState.FindCharacter(name) != null)
            {
                result = 103;
            }
            else if (s.Account.Characters.Count >= mState.World.maxCharacters)
            {
                result = 105;
            }
            Dictionary<string, object> answer = new Dictionary<string, object> { { "result", result }, { "resname", name } };
            if (result == 100)
            {
                InterGhost ghost = mState.NewCharacter(name, job, gender);
                s.Account.Characters.Add(ghost);
                answer["char"] = ServerState.ToChar(ghost);
            }
            s.Send(InterRecEvent.CREATE_CHARACTER, answer);
        }

        public void DeleteCharacter(Session s, Args a)
        {
            InterGhost ghost = s.Account == null ? null : s.Account.Characters.Find(c => c.mName == a.Str(0));
            if (ghost == null)
            {
                s.Send(InterRecEvent.DELETE_CHARACTER, 101);
                return;
            }
            s.Account.Characters.Remove(ghost);
            mState.Mails.Remove(ghost.mName);
            s.Send(InterRecEvent.DELETE_CHARACTER, 100);
        }

        public void EnterGame(Session s, Args a)
        {
            InterGhost ghost = s.Account == null ? null : s.Account.Characters.Find(c => c.mName == a.Str(0));
            if (ghost == null)
            {
                s.Send(InterRecEvent.ENTER_GAME, 101);
                return;
            }
            Session old = mState.Online(ghost.mName);
            if (old != null && old != s)
            {
                mState.Sessions.Remove(old);
                Leave(old);
                old.Character = null;
                old.Close();
            }
            s.Character = ghost;
            if (!mState.Sessions.Contains(s))
            {
                mState.Sessions.Add(s);
            }
            if (mState.World.Map(MapOf(s)) == null)
            {
                mState.MapOf[ghost.mName] = mState.World.start.map;
            }
            List<int> types = new List<int>();
            foreach (object item in ghost.mItems.Values)
            {
                types.Add(((InterItem)item).mTypeID);
            }
            foreach (InterGoods good in mState.World.shop.mNpcGoods)
            {
                types.Add(good.type_id);
            }
            foreach (List<InterGoods> goods in mState.World.npcShops.Values)
            {
                types.AddRange(goods.ConvertAll(g => g.type_id));
            }
            SendItemDefs(s, types);
            s.Send(InterRecEvent.SKILL_DEFS, mState.World.skills);
            s.Send(InterRecEvent.MOUNT_DESP, mState.World.mounts);
            Dictionary<string, object> clientState = new Dictionary<string, object>();
            foreach (KeyValuePair<string, int> pair in mState.World.clientState)
            {
                clientState[pair.Key] = pair.Value;
            }
            Dictionary<string, List<string>> links = new Dictionary<string, List<string>>();
            foreach (InterMap each in mState.World.maps)
            {
                links[each.mMap_ID] = each.mConn.ConvertAll(c => c.mDesMapID);
            }
            clientState["mMiniMapConn"] = links;
            clientState["mVcoinShopNpcID"] = mState.World.shop.mID;
            clientState["shenqi"] = mState.World.shenqi;
            clientState["mEnable_Window"] = new Dictionary<string, object> { { "windownid", mState.World.enabledWindows } };
            s.Send(InterRecEvent.CLIENT_STATE, clientState);
            s.Send(InterRecEvent.ENTER_GAME, 100);
            s.Send(InterRecEvent.CHARACTER_LOAD, ghost);
            mState.Entered[ghost.mName] = DateTimeOffset.UtcNow;
            EnterMap(s);
            s.Send(InterRecEvent.FRIEND_LIST, Friends(ghost));
            foreach (KeyValuePair<int, bool> held in TasksOf(s))
            {
                TaskDef task = mState.World.Task(held.Key);
                if (!held.Value && task != null)
                {
                    SendTask(s, task, task.label);
                }
            }
            foreach (string function in mState.World.openFunctions)
            {
                s.Send(InterRecEvent.INTER_NEW_FUNCTION, new Dictionary<string, object> { { "flag", 2 }, { "Icon", function } });
            }
            Answer(s, 0, mState.World.enter);
            MoneyChanged(s, 0, 0, 0, 0);
            GetVipinfo(s, null);
        }

        private void EnterMap(Session s)
        {
            InterMap map = mState.World.Map(MapOf(s));
            s.Send(InterRecEvent.MAP_ENTER, map);
            foreach (InterMapConn conn in map.mConn)
            {
                s.Send(InterRecEvent.MAP_CONN, conn);
            }
            List<InterGhost> ghosts;
            if (mState.World.ghosts.TryGetValue(map.mMap_ID, out ghosts))
            {
                foreach (InterGhost ghost in ghosts)
                {
                    s.Send(InterRecEvent.MAP_MEET, ghost);
                }
            }
            foreach (Session other in SameMap(s))
            {
                s.Send(InterRecEvent.MAP_MEET, other.Character);
                other.Send(InterRecEvent.MAP_MEET, s.Character);
            }
        }

        public void Ping(Session s, Args a)
        {
        }

        public void UpdateChinaLimit(Session s, Args a)
        {
        }

        private void Move(Session s, Args a, InterRecEvent notify)
        {
            InterGhost c = C(s);
            InterMapConn gate = mState.World.Map(MapOf(s)).mConn.Find(g => OnGate(g, a.Int(1), a.Int(2)) && !OnGate(g, c.mX, c.mY));
            c.mDir = a.Int(0);
            c.mX = a.Int(1);
            c.mY = a.Int(2);
            s.Send(InterRecEvent.RES_RUN, new Dictionary<object, object> { { "dir", c.mDir }, { "newx", c.mX }, { "newy", c.mY }, { "moveStep", a.Int(3) } });
            Broadcast(s, notify, new Dictionary<object, object> { { "srcid", c.mID }, { "dir", c.mDir }, { "newx", c.mX }, { "newy", c.mY } }, true);
            InterMap to = gate == null ? null : mState.World.Map(gate.mDesMapID);
            InterMapConn back = to == null ? null : to.mConn.Find(g => g.mDesMapID == MapOf(s));
            if (back != null)
            {
                MoveTo(s, to.mMap_ID, back.mFromX, back.mFromY);
            }
        }

        // The client walks to a gate until one step from it (DisplayMap.cs Goto(conn.mFromX, conn.mFromY, 1)).
        private static bool OnGate(InterMapConn gate, int x, int y)
        {
            return (gate.mFromX - x) * (gate.mFromX - x) + (gate.mFromY - y) * (gate.mFromY - y) <= 1;
        }

        public void Walk(Session s, Args a)
        {
            Move(s, a, InterRecEvent.WALK);
        }

        public void Run(Session s, Args a)
        {
            Move(s, a, InterRecEvent.RUN);
        }

        public void SlowWalk(Session s, Args a)
        {
            Move(s, a, InterRecEvent.WALK);
        }

        public void Turn(Session s, Args a)
        {
            C(s).mDir = a.Int(0);
            Broadcast(s, InterRecEvent.TURN, new Dictionary<object, object> { { "srcid", C(s).mID }, { "dir", C(s).mDir } }, true);
        }

        public void MainPlayerLocalPosition(Session s, Args a)
        {
            C(s).mX = a.Int(0);
            C(s).mY = a.Int(1);
            C(s).mDir = a.Int(2);
        }

        public void Fly(Session s, Args a)
        {
            if (mState.World.Map(a.Str(0)) == null)
            {
                return;
            }
            if (a.Int(3) == 1)
            {
                UseFlyShoe(s);
            }
            MoveTo(s, a.Str(0), a.Int(1), a.Int(2));
        }

        private void UseFlyShoe(Session s)
        {
            for (int i = 0; i < InterItemDef.BagSize(); i++)
            {
                InterItem item = ItemAt(s, i);
                if (item != null && item.mTypeID == FlyShoeTypeId)
                {
                    item.mZipNum--;
                    PutItem(s, item.mZipNum > 0 ? item : null, i);
                    return;
                }
            }
        }

        private void MoveTo(Session s, string mapId, int x, int y)
        {
            Broadcast(s, InterRecEvent.MAP_BYE, C(s).mID, true);
            mState.MapOf[C(s).mName] = mapId;
            Update(s, new Dictionary<string, object> { { "mX", x }, { "mY", y } });
            s.Send(InterRecEvent.MAP_LEAVE, C(s).mID);
            ReviveGuards(mapId);
            EnterMap(s);
        }

        private void Transfer(Session s, string name)
        {
            World.Transfer to = mState.World.transfers.Find(t => t.name == name);
            if (to != null && mState.World.Map(to.map) != null)
            {
                MoveTo(s, to.map, to.x, to.y);
            }
        }

        public void UseSkill(Session s, Args a)
        {
            if (C(s).mDead > 0 || !C(s).mSkills.ContainsKey(a.Int(0)))
            {
                return;
            }
            InterSkillDef def = mState.World.skills.Find(d => d.mTypeID == a.Int(0));
            int mp = def == null ? 0 : def.spell_def + def.spell * (((InterSkill)C(s).mSkills[a.Int(0)]).mLevel + 1) / 4;
            if (C(s).mMp < mp)
            {
                return;
            }
            if (mp > 0)
            {
                Update(s, new Dictionary<string, object> { { "mMp", C(s).mMp - mp } });
                HpChanged(s);
            }
            Dictionary<object, object> use = new Dictionary<object, object>
            {
                { "srcid", C(s).mID }, { "skill_type", a.Int(0) }, { "skill_name", string.Empty },
                { "paramX", a.Int(1) }, { "paramY", a.Int(2) }, { "paramID", a.UInt(3) }, { "resID", 0 }
            };
            s.Send(InterRecEvent.USE_SKILL, use);
            Broadcast(s, InterRecEvent.USE_SKILL, use, true);
            Strike(s, a.Int(0), a.UInt(3));
        }

        private void Strike(Session s, int skill, uint targetId)
        {
            InterStatus status;
            if (mState.World.skillStatus.TryGetValue(skill.ToString(), out status))
            {
                InterStatus given = new InterStatus { id = status.id, dura = status.dura, param = status.param };
                C(s).mStatus[given.id] = given;
                Dictionary<string, object> change = new Dictionary<string, object> { { "ID", C(s).mID }, { "status", given } };
                s.Send(InterRecEvent.PLAYER_STATUS, change);
                Broadcast(s, InterRecEvent.PLAYER_STATUS, change, true);
            }
            InterGhost target = MonsterOnMap(s, targetId);
            int damage;
            if (target == null || target.mDead > 0 || !mState.World.skillDamage.TryGetValue(skill.ToString(), out damage))
            {
                return;
            }
            target.mHp = Math.Max(0, target.mHp - damage);
            Dictionary<object, object> hit = new Dictionary<object, object> { { "srcid", target.mID }, { "attacker", (int)C(s).mID }, { "change", -damage } };
            InterRecEvent answer = InterRecEvent.DIE;
            if (target.mHp > 0)
            {
                answer = InterRecEvent.INJURY;
                hit["newhp"] = target.mHp;
                hit["flags"] = 301;
                StrikeBack(s, target);
            }
            else
            {
                target.mDead = 1;
            }
            s.Send(answer, hit);
            Broadcast(s, answer, hit, true);
            if (answer == InterRecEvent.DIE && target.mExperience > 0)
            {
                GainExperience(s, target.mExperience);
            }
            if (answer == InterRecEvent.DIE)
            {
                Killed(s);
            }
        }

        private void GainExperience(Session s, int exp)
        {
            InterGhost c = C(s);
            c.mExperience += exp;
            s.Send(InterRecEvent.EXPERIENCE_CHANGE, new Dictionary<object, object> { { "ExperienceChangeValue", exp }, { "Multiple", 1000 } });
            while (c.mExperienceNext > 0 && c.mExperience >= c.mExperienceNext)
            {
                s.Send(InterRecEvent.EXPERIENCE_CHANGE, new Dictionary<object, object> { { "ExperienceChangeValue", -c.mExperienceNext }, { "Multiple", 1000 } });
                Update(s, new Dictionary<string, object> { { "mLevel", c.mLevel + 1 }, { "mExperience", c.mExperience - c.mExperienceNext } });
                Dictionary<object, object> effect = new Dictionary<object, object>
                {
                    { "ownerID", c.mID }, { "skill_type", 602 }, { "skill_name", string.Empty }, { "paramX", c.mX }, { "paramY", c.mY }, { "paramID", c.mID }, { "resID", 0 }
                };
                s.Send((InterRecEvent)16199, effect);
                Broadcast(s, (InterRecEvent)16199, effect, true);
                List<NpcAnswer> reached;
                if (mState.World.levelUp.TryGetValue(c.mLevel.ToString(), out reached))
                {
                    Answer(s, 0, reached);
                }
            }
        }

        private InterGhost MonsterOnMap(Session s, uint id)
        {
            List<InterGhost> ghosts;
            return mState.World.ghosts.TryGetValue(MapOf(s), out ghosts) ? ghosts.Find(g => g.mID == id && g.mType == 502) : null;
        }

        private List<InterGhost> Guards(string mapId)
        {
            List<InterGhost> ghosts;
            return mState.World.ghosts.TryGetValue(mapId, out ghosts) ? ghosts.FindAll(g => g.mType == 502) : new List<InterGhost>();
        }

        private void ReviveGuards(string mapId)
        {
            if (!mState.World.dungeons.ContainsKey(mapId))
            {
                return;
            }
            foreach (InterGhost guard in Guards(mapId))
            {
                guard.mDead = 0;
                guard.mHp = guard.mMaxHp;
            }
        }

        // A dungeon's guards count while its clock runs; all killed, its clear answers (the cleared count for {cleared:MAP}).
        private void Killed(Session s)
        {
            Dictionary<string, List<NpcAnswer>> dungeon;
            if (s.Clock == null || !mState.World.dungeons.TryGetValue(MapOf(s), out dungeon))
            {
                return;
            }
            List<InterGhost> guards = Guards(MapOf(s));
            string kills = guards.FindAll(g => g.mDead > 0).Count.ToString();
            Answer(s, 0, dungeon["kill"].ConvertAll(a => new NpcAnswer { window = a.window, talkid = a.talkid, msg = a.msg.Replace("{kills}", kills) }));
            if (guards.TrueForAll(g => g.mDead > 0))
            {
                Dictionary<string, int> cleared = ClearedOf(s);
                cleared[MapOf(s)] = cleared.GetValueOrDefault(MapOf(s)) + 1;
                Answer(s, 0, dungeon["clear"]);
            }
        }

        private Dictionary<string, int> ClearedOf(Session s)
        {
            Dictionary<string, int> cleared;
            if (!mState.Cleared.TryGetValue(C(s).mName, out cleared))
            {
                cleared = mState.Cleared[C(s).mName] = new Dictionary<string, int>();
            }
            return cleared;
        }

        // A count-down's clock: when it runs out in a dungeon, the way out if all its guards are killed, else its fail answers.
        private void Clock(Session s, int seconds)
        {
            if (s.Clock != null)
            {
                s.Clock.Dispose();
            }
            Timer clock = null;
            s.Clock = clock = seconds <= 0 ? null : new Timer(_ => TimeUp(s, clock), null, seconds * 1000, Timeout.Infinite);
        }

        private void TimeUp(Session s, Timer clock)
        {
            lock (mState.Lock)
            {
                Dictionary<string, List<NpcAnswer>> dungeon;
                if (s.Clock != clock || !mState.Sessions.Contains(s) || !mState.World.dungeons.TryGetValue(MapOf(s), out dungeon))
                {
                    return;
                }
                Clock(s, 0);
                Answer(s, 0, Guards(MapOf(s)).TrueForAll(g => g.mDead > 0) ? Answers(mState.World.icons, "leavefb", "100") : dungeon["fail"]);
            }
        }

        public void ChangeAttackMode(Session s, Args a)
        {
            Update(s, new Dictionary<string, object> { { "mAttackMode", a.Int(0) } });
            s.Send(InterRecEvent.ATTACK_MODE, a.Int(0));
        }

        public void PickUp(Session s, Args a)
        {
            List<InterGhost> ghosts;
            InterGhost found = mState.World.ghosts.TryGetValue(MapOf(s), out ghosts) ? ghosts.Find(g => g.mID == a.UInt(0) && g.mType == 503) : null;
            int free = FreeBagSlot(C(s));
            if (found == null || free < 0)
            {
                return;
            }
            ghosts.Remove(found);
            s.Send(InterRecEvent.MAP_BYE, found.mID);
            Broadcast(s, InterRecEvent.MAP_BYE, found.mID, true);
            SendItemDefs(s, new List<int> { found.mCloth });
            PutItem(s, mState.NewItem(found.mCloth, free, 1), free, 1);
        }

        public void CollectPlant(Session s, Args a)
        {
        }

        public void BagUseItem(Session s, Args a)
        {
            int position = a.Int(0);
            InterItem item = ItemAt(s, position);
            if (item == null || item.mTypeID != a.Int(1) || C(s).mDead > 0)
            {
                return;
            }
            if (InterItemDef.IsDissipative(item.mTypeID))
            {
                item.mZipNum -= Math.Max(1, Math.Min(a.Int(2), item.mZipNum));
                PutItem(s, item.mZipNum > 0 ? item : null, position);
                Drink(s, mState.World.Item(item.mTypeID));
                if (item.mTypeID == RandomStoneTypeId)
                {
                    RandomSpot(s);
                }
                else if (item.mTypeID == TownStoneTypeId)
                {
                    Transfer(s, "bqc");
                }
            }
            else if (InterItemDef.IsEquipment(item.mTypeID) && position >= 0)
            {
                int slot = EquipSlot(item.mTypeID);
                InterItem worn = ItemAt(s, slot);
                PutItem(s, item, slot);
                PutItem(s, worn, position);
                SendAttributes(s);
            }
        }

        // A walkable cell of the player's map, read from the map file the client walks on (DisplayObjectNpcMap.GetVDMData).
        private void RandomSpot(Session s)
        {
            byte[] file = File.ReadAllBytes(Path.Combine(Path.GetDirectoryName(ServerSettings.FindConfig()), "..", "StreamingAssets", "android", "map", mState.World.Map(MapOf(s)).mMapFile + ".vdm"));
            int width = BitConverter.ToUInt16(file, 20), height = BitConverter.ToUInt16(file, 22);
            MemoryStream cells = new MemoryStream();
            using (ZLibStream unzip = new ZLibStream(new MemoryStream(file, 56, BitConverter.ToInt32(file, 32)), CompressionMode.Decompress))
            {
                unzip.CopyTo(cells);
            }
            byte[] map = cells.ToArray();
            while (true)
            {
                int x = Random.Shared.Next(width), y = Random.Shared.Next(height);
                if ((BitConverter.ToUInt16(map, (x * height + y) * 16 + 2) & 0x8000) == 0)
                {
                    MoveTo(s, MapOf(s), x, y);
                    return;
                }
            }
        }

        private void Drink(Session s, InterItemDef def)
        {
            InterGhost c = C(s);
            if (def == null || def.mMaxHp + def.mMaxMp == 0)
            {
                return;
            }
            int gained = Math.Min(c.mMaxHp, c.mHp + def.mMaxHp) - c.mHp;
            Update(s, new Dictionary<string, object> { { "mHp", c.mHp + gained }, { "mMp", Math.Min(c.mMaxMp, c.mMp + def.mMaxMp) } });
            s.Send(InterRecEvent.HPMP_CHANGE, new Dictionary<object, object> { { "id", c.mID }, { "hp", c.mHp }, { "hp_change", gained } });
        }

        private void StrikeBack(Session s, InterGhost monster)
        {
            if (monster.mAttackSpeed > 0 && !s.Timers.ContainsKey(monster.mID))
            {
                s.Timers[monster.mID] = new Timer(_ => { lock (mState.Lock) { MonsterHit(s, monster); } }, null, monster.mAttackSpeed, Timeout.Infinite);
            }
        }

        private void MonsterHit(Session s, InterGhost monster)
        {
            InterGhost c = C(s);
            if (monster.mDead > 0 || c == null || c.mDead > 0 || MonsterOnMap(s, monster.mID) != monster || !mState.Sessions.Contains(s))
            {
                StopTimer(s, monster.mID);
                return;
            }
            c.mHp = Math.Max(0, c.mHp - monster.mDC);
            Dictionary<object, object> hit = new Dictionary<object, object> { { "srcid", c.mID }, { "attacker", (int)monster.mID }, { "change", -monster.mDC } };
            InterRecEvent answer = InterRecEvent.DIE;
            if (c.mHp > 0)
            {
                answer = InterRecEvent.INJURY;
                hit["newhp"] = c.mHp;
                hit["flags"] = 301;
                s.Timers[monster.mID].Change(monster.mAttackSpeed, Timeout.Infinite);
            }
            else
            {
                c.mDead = 1;
                StopTimer(s, monster.mID);
                if (mState.World.Map(MapOf(s)).mOptionAutoAlive != 0)
                {
                    s.Timers[c.mID] = new Timer(_ => { lock (mState.Lock) { Revive(s, c); } }, null, AutoReviveMs, Timeout.Infinite);
                }
            }
            s.Send(answer, hit);
            Broadcast(s, answer, hit, true);
            HpChanged(s);
        }

        private void Revive(Session s, InterGhost c)
        {
            StopTimer(s, c.mID);
            c.mDead = 0;
            c.mHp = c.mMaxHp;
            if (C(s) != c)
            {
                return;
            }
            Update(s, new Dictionary<string, object> { { "mDead", 0 }, { "mHp", c.mHp } });
            Dictionary<object, object> relive = new Dictionary<object, object> { { "srcid", c.mID } };
            s.Send(InterRecEvent.RELIVE, relive);
            Broadcast(s, InterRecEvent.RELIVE, relive, true);
            HpChanged(s);
        }

        private void StopTimer(Session s, uint id)
        {
            s.Timers[id].Dispose();
            s.Timers.Remove(id);
        }

        private void HpChanged(Session s)
        {
            s.Send(InterRecEvent.HPMP_CHANGE, new Dictionary<object, object> { { "id", C(s).mID }, { "hp", C(s).mHp } });
        }

        private void Notice(Session s, string msg, int lv)
        {
            s.Send(InterRecEvent.INTER_NOTIFY_ARP, new Dictionary<object, object> { { "msg", msg }, { "lv", lv }, { "flags", 0 } });
        }

        private void SendAttributes(Session s)
        {
            Dictionary<string, object> fields = new Dictionary<string, object>();
            foreach (KeyValuePair<string, int> attribute in mState.World.start.attributes)
            {
                string name = attribute.Key == "mAllce" ? "mComatEffectiveness" : attribute.Key.StartsWith("mMax") ? "m" + attribute.Key.Substring(4) + "Max" : attribute.Key;
                FieldInfo field = typeof(InterItemDef).GetField(name);
                int value = attribute.Value;
                foreach (object item in C(s).mItems.Values)
                {
                    InterItemDef def = mState.World.Item(((InterItem)item).mTypeID);
                    if (field != null && def != null && ((InterItem)item).mPosition < 0)
                    {
                        value += (int)field.GetValue(def);
                    }
                }
                fields[attribute.Key] = value;
            }
            Update(s, fields);
        }

        public void DropItem(Session s, Args a)
        {
            DestoryItem(s, a);
        }

        public void DestoryItem(Session s, Args a)
        {
            InterItem item = ItemAt(s, a.Int(0));
            if (item != null && item.mTypeID == a.Int(1))
            {
                PutItem(s, null, a.Int(0));
            }
        }

        public void DivideItem(Session s, Args a)
        {
            InterItem item = ItemAt(s, a.Int(0));
            int count = a.Int(1);
            int free = FreeBagSlot(C(s));
            if (item == null || count <= 0 || count >= item.mZipNum || free < 0)
            {
                return;
            }
            InterItem part = mState.NewItem(item.mTypeID, free, count);
            item.mZipNum -= count;
            PutItem(s, item, item.mPosition);
            PutItem(s, part, free);
        }

        public void ItemPositionExchange(Session s, Args a)
        {
            int from = a.Int(0);
            int to = a.Int(1);
            InterItem moving = ItemAt(s, from);
            if (moving == null || from == to)
            {
                return;
            }
            InterItem other = ItemAt(s, to);
            PutItem(s, moving, to);
            PutItem(s, other, from);
            if (from / 1000 == 2 || from / 1000 == 3)
            {
                s.Send((InterRecEvent)16501, from);
            }
        }

        public void UndressItem(Session s, Args a)
        {
            int position = a.Int(0);
            InterItem item = ItemAt(s, position);
            int free = FreeBagSlot(C(s));
            if (item == null || position >= 0 || free < 0)
            {
                return;
            }
            PutItem(s, null, position);
            PutItem(s, item, free);
            SendAttributes(s);
        }

        public void SortItem(Session s, Args a)
        {
            List<InterItem> bag = new List<InterItem>();
            foreach (object value in C(s).mItems.Values)
            {
                InterItem item = (InterItem)value;
                if (InterItemDef.IsPosInBag(item.mPosition))
                {
                    bag.Add(item);
                }
            }
            foreach (int position in Repack(s, bag, 0))
            {
                ItemChanged(s, position);
            }
        }

        private void TalkWindow(Session s, int windowId, int talkId, string msg)
        {
            s.Send(InterRecEvent.NPC_TALK_WINDOW, new Dictionary<object, object> { { "windowid", windowId }, { "talkid", talkId }, { "srcid", 0u }, { "msg", msg } });
        }

        private SortedSet<int> Repack(Session s, List<InterItem> items, int first)
        {
            items.Sort((x, y) => x.mTypeID != y.mTypeID ? x.mTypeID.CompareTo(y.mTypeID) : x.mPosition.CompareTo(y.mPosition));
            SortedSet<int> touched = new SortedSet<int>();
            foreach (InterItem item in items)
            {
                touched.Add(item.mPosition);
                C(s).mItems.Remove(item.mPosition);
            }
            for (int i = 0; i < items.Count; i++)
            {
                items[i].mPosition = first + i;
                C(s).mItems[items[i].mPosition] = items[i];
                touched.Add(items[i].mPosition);
            }
            return touched;
        }

        public void GetItemDesp(Session s, Args a)
        {
            InterItemDef def = a.Int(0) != 0 ? mState.World.Item(a.Int(0)) : mState.World.items.Find(d => d.mName == a.Str(1));
            s.Send(InterRecEvent.ITEM_DESP, def == null ? new List<InterItemDef>() : new List<InterItemDef> { def });
        }

        public void GetSkillDesp(Session s, Args a)
        {
            s.Send(InterRecEvent.SKILL_DEFS, mState.World.skills.FindAll(d => d.mTypeID == a.Int(0)));
            List<string> tips;
            bool known = mState.World.skillTips.TryGetValue(a.Int(0).ToString(), out tips) && tips.Count >= 2;
            s.Send(InterRecEvent.SKILL_DESP, new Dictionary<string, object>
            {
                { "iVersion", known ? 1 : -1 }, { "iSkillId", a.Int(0) }, { "strSkillDesp1", known ? tips[0] : string.Empty }, { "strSkillDesp2", known ? tips[1] : string.Empty }
            });
        }

        public void GetMountDesp(Session s, Args a)
        {
            s.Send(InterRecEvent.MOUNT_DESP, mState.World.mounts.FindAll(d => d.mTypeID == a.Int(0)));
        }

        public void NpcTalk(Session s, Args a)
        {
            Transfer(s, a.Str(1));
            Talk(s, a.UInt(0), a.Str(1));
        }

        public void IconTalk(Session s, Args a)
        {
            if (a.Str(0) == "gemstoneInlay")
            {
                s.Send((InterRecEvent)16502, mState.World.gemBars);
            }
            if (a.Str(0) == "equipbreakdown")
            {
                BreakDown(s, a.Str(2));
            }
            if (a.Str(0) == "TreasureDig")
            {
                TreasureDig(s, a.Str(2));
            }
            if (a.Str(0) == "TalismanSystem")
            {
                Talisman(s, a.Str(2));
            }
            if (a.Str(0) == "MountSystem")
            {
                MountTalk(s, a.Str(2));
            }
            if (a.Str(0) == "detectscore")
            {
                DetectScore(s);
            }
            if (a.Str(0) == "PrayEquipt")
            {
                PrayRule pray = mState.World.pray;
                SendItemDefs(s, new[] { pray.goldItem, pray.stone });
                TalkWindow(s, 309, 100, pray.goldItem + "x" + pray.gold + "," + pray.stone + "x" + pray.stones + "?");
            }
            if (a.Str(0) == "luckwheel")
            {
                LuckWheel(s, a.Str(2));
            }
            if (a.Str(0) == "chibang")
            {
                Wing(s, a.Str(2));
            }
            if (a.Str(0) == "friendrecomm")
            {
                List<string> others = mState.Sessions.FindAll(o => o.Character != null && o.Character != C(s) && !C(s).mFriends.ContainsKey(o.Character.mName)).ConvertAll(o => o.Character.mName);
                if (others.Count > 0)
                {
                    TalkWindow(s, 63, 0, string.Join(",", others) + "?");
                }
            }
            Answer(s, 0, Answers(mState.World.icons, a.Str(0), a.Str(2)));
        }

        private void DetectScore(Session s)
        {
            int worn = 0;
            int upgrades = 0;
            foreach (object value in C(s).mItems.Values)
            {
                InterItem item = (InterItem)value;
                if (item.mPosition < 0)
                {
                    worn++;
                    upgrades += item.mUpgradeCount;
                }
            }
            Dictionary<string, int> rule = mState.World.detect;
            int forge = upgrades * 100 / rule["upgrade"];
            int level = C(s).mLevel + C(s).mRebornLevel * 100 >= rule["level"] ? 1 : 0;
            TalkWindow(s, 1001, 0, string.Join("_", worn, level, 0, 0, forge, forge) + "?");
        }

        private void LuckWheel(Session s, string talkId)
        {
            LuckWheelState wheel = mState.LuckWheel(C(s).mName);
            if (talkId == "100")
            {
                TalkWindow(s, 60, 1, mState.World.luckWheel.picture + "_" + wheel.draws + "?");
            }
            if (talkId != "102")
            {
                return;
            }
            foreach (World.StartItem prize in wheel.pending)
            {
                SendItemDefs(s, new[] { prize.typeId });
                Give(s, new List<InterItem> { mState.NewItem(prize.typeId, -1, prize.count) });
                TalkWindow(s, 60, 10, prize.typeId + "_" + prize.count + "?");
            }
            wheel.pending.Clear();
            TalkWindow(s, 60, 2, wheel.draws + "?");
        }

        private void Wing(Session s, string msg)
        {
            InterItem wing = ItemAt(s, -62);
            if (wing == null)
            {
                if (msg == "100")
                {
                    TalkWindow(s, 18, 0, "_?");
                }
                return;
            }
            int level = wing.mTypeID % 100;
            int next = mState.World.Item(wing.mTypeID + 1) != null ? wing.mTypeID + 1 : 0;
            World.StartItem stone = mState.World.wingStone;
            if (msg == "100")
            {
                SendItemDefs(s, new[] { wing.mTypeID, next });
                TalkWindow(s, 18, 0, wing.mTypeID + "_" + level + (next == 0 ? string.Empty : "_" + next + "_" + (level + 1)) + "?");
            }
            if (msg == "200")
            {
                SendItemDefs(s, new[] { stone.typeId });
                TalkWindow(s, 18, 1, next == 0 ? "maxlevel_" + wing.mTypeID + "_" + level + "?"
                    : string.Join("_", level + 1, 1, stone.typeId, stone.count, 0, 0, 0, 0, "wingup" + (level + 1)) + "?");
            }
            if (next == 0 || msg != "wingup" + (level + 1))
            {
                return;
            }
            if (BagCount(s, stone.typeId) < stone.count)
            {
                Notice(s, "材料不足，无法升阶", 1);
                return;
            }
            TakeFromBag(s, stone.typeId, stone.count);
            PutItem(s, mState.NewItem(next, -62, 1), -62);
            TalkWindow(s, 18, 4, (level + 1) + "?");
        }

        private void Talisman(Session s, string msg)
        {
            InterItem fabao = ItemAt(s, -100);
            TalismanRule rule = mState.World.talisman;
            if (fabao == null)
            {
                TalkWindow(s, 303, 0, "-1");
                return;
            }
            int gold = msg == "nup" ? rule.gold : 0;
            int vcoin = msg == "suppre" ? rule.vcoin : 0;
            if ((gold > 0 || vcoin > 0) && C(s).mGameMoney >= gold && C(s).mVCoin >= vcoin)
            {
                MoneyChanged(s, -gold, -vcoin, 0, 0);
                fabao.mItemexp += gold > 0 ? rule.exp : rule.proExp;
                for (; fabao.mItemexp >= rule.next; fabao.mItemexp -= rule.next)
                {
                    fabao.mTalisman_level++;
                    fabao.mTalisman_hp += rule.hp;
                    fabao.mTalisman_ac += rule.defence;
                    fabao.mTalisman_acm += rule.defence;
                    fabao.mTalisman_mac += rule.defence;
                    fabao.mTalisman_macm += rule.defence;
                    fabao.mTalisman_dc += rule.attack;
                    fabao.mTalisman_dcm += rule.attack;
                    fabao.mTalisman_mc += rule.attack;
                    fabao.mTalisman_mcm += rule.attack;
                    fabao.mTalisman_sc += rule.attack;
                    fabao.mTalisman_scm += rule.attack;
                }
                PutItem(s, fabao, -100);
            }
            int job = C(s).mJob;
            int attack = (job == 101 ? fabao.mTalisman_mc : job == 102 ? fabao.mTalisman_sc : fabao.mTalisman_dc) + rule.attack;
            int attackMax = (job == 101 ? fabao.mTalisman_mcm : job == 102 ? fabao.mTalisman_scm : fabao.mTalisman_dcm) + rule.attack;
            string state = string.Join("_", fabao.mTalisman_level, fabao.mItemexp, rule.next, rule.gold + "金币", rule.vcoin + "元宝", 0)
                + "#" + (fabao.mTalisman_level + 1) + "=" + string.Join("_", fabao.mTalisman_hp + rule.hp, attack, attackMax,
                fabao.mTalisman_ac + rule.defence, fabao.mTalisman_acm + rule.defence, fabao.mTalisman_mac + rule.defence, fabao.mTalisman_macm + rule.defence) + "?";
            TalkWindow(s, 303, 0, state);
        }

        private void BreakDown(Session s, string msg)
        {
            string[] parts = msg.Split('_');
            int bigPosition;
            if (parts.Length != 2 || !int.TryParse(parts[0], out bigPosition))
            {
                return;
            }
            int broken = 0;
            for (int i = 0; i < parts[1].Length; i++)
            {
                InterItem item = ItemAt(s, bigPosition * 1000 + i);
                if (parts[1][i] == '1' && item != null && InterItemDef.IsEquipment(item.mTypeID))
                {
                    PutItem(s, null, item.mPosition);
                    broken++;
                }
            }
            if (broken > 0 && mState.World.breakdown.typeId != 0)
            {
                SendItemDefs(s, new[] { mState.World.breakdown.typeId });
                Give(s, new List<InterItem> { mState.NewItem(mState.World.breakdown.typeId, -1, mState.World.breakdown.count * broken) });
            }
        }

        public void ServerScript(Session s, Args a)
        {
            List<NpcAnswer> answers;
            if (mState.World.scripts.TryGetValue(a.Str(0), out answers))
            {
                Answer(s, 0, answers);
            }
        }

        public void PlayerTalk(Session s, Args a)
        {
            Transfer(s, a.Str(1));
        }

        private InterGhost Npc(Session s, uint id)
        {
            List<InterGhost> ghosts;
            return mState.World.ghosts.TryGetValue(MapOf(s), out ghosts) ? ghosts.Find(g => g.mID == id && g.mType == 500) : null;
        }

        private static List<NpcAnswer> Answers(Dictionary<string, Dictionary<string, List<NpcAnswer>>> table, string name, string msg)
        {
            Dictionary<string, List<NpcAnswer>> talks;
            List<NpcAnswer> answers;
            return table.TryGetValue(name, out talks) && talks.TryGetValue(msg, out answers) ? answers : new List<NpcAnswer>();
        }

        private Dictionary<int, bool> TasksOf(Session s)
        {
            Dictionary<int, bool> tasks;
            if (!mState.Tasks.TryGetValue(C(s).mName, out tasks))
            {
                tasks = mState.Tasks[C(s).mName] = new Dictionary<int, bool>();
            }
            return tasks;
        }

        private void Talk(Session s, uint npcId, string msg)
        {
            InterGhost npc = Npc(s, npcId);
            if (npc == null)
            {
                return;
            }
            string name = npc.mName;
            Dictionary<int, bool> tasks = TasksOf(s);
            int taskId;
            if ((msg.StartsWith("acpt_") || msg.StartsWith("done_")) && int.TryParse(msg.Substring(5), out taskId))
            {
                TaskDef task = mState.World.Task(taskId);
                bool done;
                bool held = tasks.TryGetValue(taskId, out done);
                if (task != null && msg[0] == 'a' && task.npc == name && !held)
                {
                    tasks[taskId] = false;
                    SendTask(s, task, task.label);
                    s.Send((InterRecEvent)UIEvent.ADD_TASK_TIPS, "接受任务：" + task.name);
                }
                else if (task != null && msg[0] == 'd' && task.finishNpc == name && held && !done)
                {
                    tasks[taskId] = true;
                    SendItemDefs(s, task.rewards.ConvertAll(r => r.typeId));
                    Give(s, task.rewards.ConvertAll(r => mState.NewItem(r.typeId, -1, r.count)));
                    SendTask(s, task, string.Empty);
                    s.Send((InterRecEvent)UIEvent.ADD_TASK_TIPS, "完成任务：" + task.name);
                    Talk(s, npcId, "100");
                }
                return;
            }
            if (msg == "100")
            {
                foreach (TaskDef task in mState.World.tasks)
                {
                    bool done;
                    bool held = tasks.TryGetValue(task.id, out done);
                    if ((held && !done && task.finishNpc == name) || (!held && task.npc == name))
                    {
                        Answer(s, npcId, new List<NpcAnswer> { new NpcAnswer { talk = TaskDialog(task, held ? "done" : "acpt") } });
                        return;
                    }
                }
            }
            Answer(s, npcId, Answers(mState.World.talks, name, msg));
        }

        private static readonly JsonSerializerOptions PlainJson = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        private string TaskDialog(TaskDef task, string stat)
        {
            JsonArray rewards = new JsonArray();
            foreach (World.StartItem reward in task.rewards)
            {
                InterItemDef def = mState.World.Item(reward.typeId);
                rewards.Add(new JsonObject { { "img", "i/" + reward.typeId + ".png" }, { "name", def == null ? string.Empty : def.mName }, { "num", reward.count.ToString() } });
            }
            JsonObject root = new JsonObject
            {
                { "title", task.name }, { "content", stat == "acpt" ? task.offer : task.finish },
                { "task", new JsonObject { { "id", task.id.ToString() }, { "stat", stat } } }, { "reward", rewards }
            };
            return new JsonObject { { "taskroot", root } }.ToJsonString(PlainJson);
        }

        private void SendTask(Session s, TaskDef task, string label)
        {
            string desp = string.Empty;
            if (label.Length > 0)
            {
                JsonObject taskdesp = new JsonObject { { "label", new JsonObject { { "text", label } } } };
                desp = new JsonObject { { "taskdesp", taskdesp } }.ToJsonString(PlainJson);
            }
            s.Send(InterRecEvent.INTER_NOTIFY_TASK, new InterTask { mTaskID = task.id, mName = task.name, mShortDesp = desp });
        }

        private void Answer(Session s, uint npcId, List<NpcAnswer> answers)
        {
            HashSet<string> claimed;
            if (!mState.Claims.TryGetValue(C(s).mName, out claimed))
            {
                claimed = mState.Claims[C(s).mName] = new HashSet<string>();
            }
            Dictionary<string, int> spent;
            if (!mState.Spent.TryGetValue(C(s).mName, out spent))
            {
                spent = mState.Spent[C(s).mName] = new Dictionary<string, int>();
            }
            NpcAnswer spend = answers.Find(a => a.spend != null);
            NpcAnswer claim = answers.Find(a => a.claim != null);
            int grade = mState.World.mount.GradeOf(C(s));
            int rank = LevelRank(C(s));
            if (spend != null && Left(spent, spend.spend) <= 0)
            {
                answers = new List<NpcAnswer> { new NpcAnswer { notice = spend.taken } };
            }
            else if (spend != null)
            {
                spent[spend.spend] = spent.GetValueOrDefault(spend.spend) + 1;
            }
            else if (answers.Exists(a => a.mount > grade))
            {
                answers = new List<NpcAnswer> { new NpcAnswer { notice = "坐骑等阶不足，无法领取！" } };
            }
            else if (answers.Exists(a => a.rank != 0 && a.rank != rank))
            {
                answers = new List<NpcAnswer> { new NpcAnswer { notice = "排名不符，无法领取！" } };
            }
            else if ((claim == null || !claimed.Contains(claim.claim)) && answers.Exists(a => a.vcoin > C(s).mVCoin))
            {
                answers = new List<NpcAnswer> { new NpcAnswer { notice = "您当前元宝不足，请充值！" } };
            }
            else if (claim != null && !claimed.Add(claim.claim))
            {
                answers = answers.FindAll(a => a.window != 0 && !a.once);
                if (claim.taken != null)
                {
                    answers.Add(new NpcAnswer { notice = claim.taken });
                }
            }
            foreach (NpcAnswer answer in answers)
            {
                if (answer.talk != null)
                {
                    s.Send((InterRecEvent)UIEvent.CHECK_PLAYER_TALK, new Dictionary<object, object> { { "msg", "[far_npc:talk_" + npcId + "]" + answer.talk }, { "seed", 0 } });
                }
                if (answer.window != 0)
                {
                    string msg = Regex.Replace(Claimed(answer.msg, claimed, (DateTimeOffset.UtcNow - mState.Entered[C(s).mName]).TotalSeconds, grade, rank, C(s).mGender), @"\{left:(\w+)\}", m => Left(spent, m.Groups[1].Value).ToString());
                    msg = Regex.Replace(msg.Replace("{mount}", grade.ToString()).Replace("{rank}", rank.ToString()), @"\{end:(\d+)\}", m => Math.Max(0, int.Parse(m.Groups[1].Value) - (int)(DateTimeOffset.UtcNow - mState.Started).TotalSeconds).ToString());
                    msg = Regex.Replace(msg, @"\{cleared:(\w+)\}", m => ClearedOf(s).GetValueOrDefault(m.Groups[1].Value).ToString());
                    s.Send(InterRecEvent.NPC_TALK_WINDOW, new Dictionary<object, object> { { "windowid", answer.window }, { "talkid", answer.talkid }, { "srcid", npcId }, { "msg", msg } });
                }
                if (answer.gift != 0)
                {
                    s.Send((InterRecEvent)GiftBagMessage.OPEN_GIFT_WINDOW, new Dictionary<object, object> { { "type", answer.gift }, { "itemname", answer.msg } });
                }
                if (answer.countdown != null)
                {
                    s.Send(InterRecEvent.FB_COUNT_DOWN, new Dictionary<object, object> { { "limittime", answer.countdown.Value }, { "msg", answer.msg } });
                    Clock(s, answer.countdown.Value);
                }
                if (answer.vcoin != 0)
                {
                    MoneyChanged(s, 0, -answer.vcoin, 0, 0);
                }
                if (answer.item != 0)
                {
                    int item = answer.woman != 0 && C(s).mGender == 201 ? answer.woman : answer.item;
                    SendItemDefs(s, new[] { item });
                    if (answer.position != null)
                    {
                        PutItem(s, mState.NewItem(item, answer.position.Value, answer.count), answer.position.Value);
                    }
                    else
                    {
                        Give(s, new List<InterItem> { mState.NewItem(item, -1, answer.count) });
                    }
                }
                if (answer.def != 0)
                {
                    SendItemDefs(s, new[] { answer.def });
                }
                if (answer.push != 0)
                {
                    s.Send(InterRecEvent.SEVEN_DAY_WINDOWN, answer.push);
                }
                if (answer.shop)
                {
                    OpenShop(s, npcId, 0);
                }
                if (answer.function != null)
                {
                    s.Send(InterRecEvent.INTER_NEW_FUNCTION, new Dictionary<string, object> { { "flag", 1 }, { "Icon", answer.function } });
                }
                if (answer.ui != 0)
                {
                    s.Send((InterRecEvent)answer.ui, answer.msg.Length > 0 ? answer.msg : answer.param);
                }
                if (answer.update != null)
                {
                    Dictionary<string, object> fields = new Dictionary<string, object>();
                    foreach (KeyValuePair<string, int> pair in answer.update)
                    {
                        fields[pair.Key] = (int)typeof(InterGhost).GetField(pair.Key).GetValue(C(s)) + pair.Value;
                    }
                    Update(s, fields);
                }
                if (answer.reborn)
                {
                    Update(s, new Dictionary<string, object> { { "mRebornLevel", C(s).mRebornLevel + 1 } });
                    s.Send((InterRecEvent)UIEvent.NEW_REBORNATTRIBUTE_CHANGE, C(s).mID);
                }
                if (answer.notice != null)
                {
                    Notice(s, answer.notice, answer.lv);
                }
                if (answer.invite != null)
                {
                    s.Send((InterRecEvent)UIEvent.CHECK_PLAYER_TALK, new Dictionary<object, object> { { "msg", "<confirm_game>" + answer.invite }, { "seed", (int)npcId } });
                }
                if (answer.exp != 0)
                {
                    GainExperience(s, answer.exp);
                }
                if (answer.transfer != null)
                {
                    Transfer(s, answer.transfer);
                }
            }
        }

        private int Left(Dictionary<string, int> spent, string name)
        {
            return mState.World.times.GetValueOrDefault(name) - spent.GetValueOrDefault(name);
        }

        private static string Claimed(string msg, HashSet<string> claimed, double online, int grade, int rank, int gender)
        {
            string resolved = Regex.Replace(msg, @"\{(\w+):([^{}|]*)\|([^{}|]*)\}", m => claimed.Contains(m.Groups[1].Value) || Reached(m.Groups[1].Value, "online", online) || Reached(m.Groups[1].Value, "mount", grade) || m.Groups[1].Value == "rank" + rank || m.Groups[1].Value == "gender" + gender ? m.Groups[3].Value : m.Groups[2].Value);
            return resolved == msg ? msg : Claimed(resolved, claimed, online, grade, rank, gender);
        }

        private int LevelRank(InterGhost me)
        {
            int rank = 1;
            foreach (Account account in mState.Accounts.Values)
            {
                rank += account.Characters.FindAll(c => c.mLevel > me.mLevel || c.mLevel == me.mLevel && string.CompareOrdinal(c.mName, me.mName) < 0).Count;
            }
            return rank;
        }

        private static bool Reached(string mark, string name, double value)
        {
            int reached;
            return mark.StartsWith(name) && int.TryParse(mark.Substring(name.Length), out reached) && value >= reached;
        }

        private Dictionary<object, object> Shop(uint srcId, int page, List<InterGoods> goods)
        {
            return new Dictionary<object, object> { { "srcid", srcId }, { "page", page }, { "msg", string.Empty }, { "data", goods } };
        }

        private List<InterGoods> GoodsOf(Session s, uint shopId)
        {
            if (shopId == mState.World.shop.mID)
            {
                return mState.World.shop.mNpcGoods;
            }
            InterGhost npc = Npc(s, shopId);
            List<InterGoods> goods;
            return npc != null && mState.World.npcShops.TryGetValue(npc.mName, out goods) ? goods : null;
        }

        private void OpenShop(Session s, uint shopId, int page)
        {
            List<InterGoods> goods = GoodsOf(s, shopId);
            if (goods != null)
            {
                s.Send(InterRecEvent.PLAYER_NOTIFY_NPC_SHOP, Shop(shopId, page, goods));
            }
        }

        public void NpcShop(Session s, Args a)
        {
            OpenShop(s, a.UInt(0), a.Int(1));
        }

        public void NpcBuy(Session s, Args a)
        {
            List<InterGoods> goods = GoodsOf(s, a.UInt(0));
            InterGoods good = goods == null ? null : goods.Find(g => g.good_id == a.Int(3) && g.type_id == a.Int(4));
            int count = Math.Max(1, a.Int(5));
            if (good == null)
            {
                return;
            }
            int cost = good.price * count;
            bool bound = Mall.HandlePriceType(good.price_type, 1) == 2;
            bool vcoin = good.price_type != 0 && !bound;
            if ((bound ? C(s).mVCoinBind : vcoin ? C(s).mVCoin : C(s).mGameMoney) < cost)
            {
                return;
            }
            int free = FreeBagSlot(C(s));
            if (free < 0)
            {
                return;
            }
            MoneyChanged(s, vcoin || bound ? 0 : -cost, vcoin ? -cost : 0, 0, bound ? -cost : 0);
            int each = mState.World.Item(good.type_id)?.mOverLay == 1 ? 1 : count;
            List<InterItem> bought = new List<InterItem>();
            for (int i = 0; i < count; i += each)
            {
                bought.Add(mState.NewItem(good.type_id, -1, each));
            }
            Give(s, bought);
        }

        public void NpcRepair(Session s, Args a)
        {
            foreach (object value in new List<object>(C(s).mItems.Values))
            {
                InterItem item = (InterItem)value;
                if (item.mPosition < 0 && item.mDuration < item.mDuraMax)
                {
                    item.mDuration = item.mDuraMax;
                    ItemChanged(s, item.mPosition);
                }
            }
        }

        public void BatchNpcSell(Session s, Args a)
        {
            List<int> typeIds = a.Ints(1);
            int earned = 0;
            for (int position = 0; position < typeIds.Count; position++)
            {
                InterItem item = ItemAt(s, position);
                if (typeIds[position] == 0 || item == null || item.mTypeID != typeIds[position])
                {
                    continue;
                }
                InterItemDef def = mState.World.Item(item.mTypeID);
                int price = def == null ? 0 : def.mPrice / 3;
                if (InterItemDef.IsEquipment(item.mTypeID) && item.mDuraMax > 0)
                {
                    price = price * item.mDuration / item.mDuraMax;
                }
                earned += Math.Max(1, price) * Math.Max(1, item.mZipNum);
                PutItem(s, null, position);
            }
            if (earned > 0)
            {
                MoneyChanged(s, earned, 0, 0, 0);
            }
        }

        public void VcoinShopList(Session s, Args a)
        {
            List<InterGoods> goods = mState.World.shop.mNpcGoods;
            if (a.Int(1) == 0 && a.Int(0) < mState.World.mallTabs.Count)
            {
                goods = goods.FindAll(g => mState.World.mallTabs[a.Int(0)].Contains(g.type_id));
            }
            Dictionary<object, object> shop = Shop(mState.World.shop.mID, a.Int(0), goods);
            if (a.Int(1) != 0 && a.Int(0) == 0)
            {
                s.Send(InterRecEvent.VCOIN_SHOP, shop);
                return;
            }
            s.Send(InterRecEvent.VCOIN_SHOP_LIST, shop);
            if (a.Int(0) == 20)
            {
                s.Send((InterRecEvent)32924, shop);
            }
            if (a.Int(1) == 0)
            {
                s.Send(InterRecEvent.PLAYER_NOTIFY_NPC_SHOP, shop);
            }
        }

        public void FreshVcoin(Session s, Args a)
        {
            Update(s, new Dictionary<string, object> { { "mVCoin", C(s).mVCoin }, { "mVCoinBind", C(s).mVCoinBind } });
        }

        public void ReqToBuyVip(Session s, Args a)
        {
            if (C(s).mVCoin < mState.World.vipPrice)
            {
                return;
            }
            MoneyChanged(s, 0, -mState.World.vipPrice, 0, 0);
            Update(s, new Dictionary<string, object> { { "mVip", C(s).mVip + mState.World.vipSeconds } });
            s.Send(InterRecEvent.VIP_CHANGE, new Dictionary<object, object> { { "level", C(s).mVip } });
        }

        public void GetVipinfo(Session s, Args a)
        {
            s.Send(InterRecEvent.IF_VIP, new Dictionary<object, object> { { "level", C(s).mVip } });
        }

        public void GetGift(Session s, Args a)
        {
            Answer(s, 0, Answers(mState.World.icons, "GetGift", a.Str(0)));
        }

        private void Chat(Session s, InterRecEvent echo, InterRecEvent notify, IEnumerable<Session> to, string text)
        {
            s.Send(echo, text);
            Dictionary<object, object> message = new Dictionary<object, object> { { "name", C(s).mName }, { "msg", text }, { "vipflag", C(s).mVip > 0 ? 1 : 0 } };
            foreach (Session other in to)
            {
                other.Send(notify, message);
            }
        }

        private string ItemLink(Session s, int position)
        {
            InterItem item = ItemAt(s, position);
            InterItemDef def = item == null ? null : mState.World.Item(item.mTypeID);
            return def == null ? string.Empty : "[url=event:local_tipitm_" + def.mName + "," + def.mTypeID + "," + def.mQuality + "]";
        }

        public void NormalChat(Session s, Args a)
        {
            Chat(s, InterRecEvent.CHAT_NORMAL, InterRecEvent.CHAT_NORMAL_NOTIFY, SameMap(s), a.Str(0) + ItemLink(s, a.Int(1)));
        }

        public void WorldChat(Session s, Args a)
        {
            Chat(s, InterRecEvent.CHAT_WORLD, InterRecEvent.CHAT_WORLD_NOTIFY, Others(s), a.Str(0) + ItemLink(s, a.Int(1)));
        }

        public void HornChat(Session s, Args a)
        {
            Chat(s, InterRecEvent.CHAT_HORN, InterRecEvent.CHAT_HORN_NOTIFY, Others(s), a.Str(0) + ItemLink(s, a.Int(1)));
        }

        public void GroupChat(Session s, Args a)
        {
            int group = C(s).mGroupID;
            Chat(s, InterRecEvent.CHAT_GROUP, InterRecEvent.CHAT_GROUP_NOTIFY, group == 0 ? new List<Session>() : new List<Session>(Others(s)).FindAll(o => o.Character.mGroupID == group), a.Str(0) + ItemLink(s, a.Int(1)));
        }

        public void GuildChat(Session s, Args a)
        {
            string guild = C(s).mGuildName;
            Chat(s, InterRecEvent.CHAT_GUILD, InterRecEvent.CHAT_GUILD_NOTIFY, guild.Length == 0 ? new List<Session>() : new List<Session>(Others(s)).FindAll(o => o.Character.mGuildName == guild), a.Str(0) + ItemLink(s, a.Int(1)));
        }

        public void PrivateChat(Session s, Args a)
        {
            Session target = mState.Online(a.Str(0));
            string text = a.Str(1) + ItemLink(s, a.Int(2));
            s.Send(InterRecEvent.CHAT_PRIVATE, new Dictionary<object, object> { { "msg", text }, { "targetname", a.Str(0) } });
            if (target != null)
            {
                target.Send(InterRecEvent.CHAT_PRIVATE_NOTIFY, new Dictionary<object, object> { { "name", C(s).mName }, { "msg", text }, { "vipflag", C(s).mVip > 0 ? 1 : 0 } });
            }
        }

        private Dictionary<object, object> Friends(InterGhost c)
        {
            foreach (object value in c.mFriends.Values)
            {
                Dictionary<object, object> friend = (Dictionary<object, object>)value;
                InterGhost other = mState.FindCharacter((string)friend["name"]);
                friend["online"] = mState.Online((string)friend["name"]) != null ? 1 : 0;
                friend["level"] = other == null ? 0 : other.mLevel;
            }
            return c.mFriends;
        }

        public void FriendChange(Session s, Args a)
        {
            string name = a.Str(0);
            int title = a.Int(1);
            InterGhost other = mState.FindCharacter(name);
            if (title < 0)
            {
                C(s).mFriends.Remove(name);
            }
            else if (other != null && other != C(s))
            {
                C(s).mFriends[name] = new Dictionary<object, object>
                {
                    { "name", name }, { "title", title }, { "job", other.mJob }, { "gender", other.mGender }, { "level", other.mLevel }, { "online", 0 }
                };
            }
            s.Send(InterRecEvent.FRIEND_LIST, Friends(C(s)));
        }

        public void FriendFresh(Session s, Args a)
        {
            s.Send(InterRecEvent.FRIEND_LIST, Friends(C(s)));
        }

        public void InfoPlayer(Session s, Args a)
        {
            InterGhost c = mState.FindCharacter(a.Str(0));
            if (c == null)
            {
                return;
            }
            c.mInfoItems = new Dictionary<object, object>();
            foreach (object value in c.mItems.Values)
            {
                InterItem item = (InterItem)value;
                if (item.mPosition < 0)
                {
                    c.mInfoItems[item.mPosition] = item;
                }
            }
            c.mInfoMounts = c.GetActivatedMount();
            List<int> types = new List<int>();
            foreach (object value in c.mInfoItems.Values)
            {
                types.Add(((InterItem)value).mTypeID);
            }
            SendItemDefs(s, types);
            s.Send(InterRecEvent.PLAYER_INFO, new Dictionary<object, object> { { "player_id", c.mID }, { "ghost", c } });
        }

        public void FastTeam(Session s, Args a)
        {
            Session other = mState.Online(a.Str(0));
            if (other == null || other == s)
            {
                return;
            }
            if (C(s).mGroupID == 0 && other.Character.mGroupID != 0)
            {
                Session leader = mState.Online(other.Character.mGroupLeader);
                if (leader != null)
                {
                    leader.InvitedBy = C(s).mName;
                    leader.Send(InterRecEvent.INTER_JOIN_TO_LEADER, C(s).mName);
                }
                return;
            }
            other.InvitedBy = C(s).mName;
            other.Send(InterRecEvent.INTER_INVITE_TO_MEMBER, new Dictionary<object, object> { { "leader_name", C(s).mName }, { "group_id", C(s).mGroupID } });
        }

        private Dictionary<object, object> GroupMember(InterGhost c)
        {
            bool online = mState.Online(c.mName) != null;
            return new Dictionary<object, object>
            {
                { "name", c.mName }, { "levels", c.mLevel }, { "jobs", online ? c.mJob : 100000 + c.mJob }, { "genders", online ? c.mGender : 100000 + c.mGender },
                { "vips", c.mVip }, { "comat_effectiveness", c.mAllce }
            };
        }

        private void JoinGroup(Session leader, Session member)
        {
            InterGhost head = leader.Character;
            if (head.mGroupID == 0)
            {
                head.mGroupID = mState.NextGroupId();
                head.mGroupLeader = head.mName;
                head.mGroupMembers.Clear();
                head.mGroupMembers[head.mName] = GroupMember(head);
            }
            if (member.Character.mGroupID != 0)
            {
                return;
            }
            head.mGroupMembers[member.Character.mName] = GroupMember(member.Character);
            foreach (object name in head.mGroupMembers.Keys)
            {
                Session m = mState.Online((string)name);
                if (m != null)
                {
                    Update(m, new Dictionary<string, object>
                    {
                        { "mGroupID", head.mGroupID }, { "mGroupLeader", head.mName }, { "mGroupMembers", new Dictionary<object, object>(head.mGroupMembers) }
                    });
                }
            }
        }

        public void AgreeInviteGroup(Session s, Args a)
        {
            Session leader = mState.Online(a.Str(0));
            if (leader != null && s.InvitedBy == a.Str(0))
            {
                s.InvitedBy = string.Empty;
                JoinGroup(leader, s);
            }
        }

        public void AgreeJoinGroup(Session s, Args a)
        {
            Session member = mState.Online(a.Str(0));
            if (member != null && s.InvitedBy == a.Str(0))
            {
                s.InvitedBy = string.Empty;
                JoinGroup(s, member);
            }
        }

        private Session Partner(Session s)
        {
            Session partner = s.TradeWith.Length == 0 ? null : mState.Online(s.TradeWith);
            return partner != null && partner.TradeWith == C(s).mName ? partner : null;
        }

        private void TradeInfo(Session s)
        {
            Session partner = Partner(s);
            Dictionary<object, object> theirItems = new Dictionary<object, object>();
            if (partner != null)
            {
                foreach (int position in partner.TradeItems)
                {
                    object item;
                    if (partner.Character.mItems.TryGetValue(position, out item))
                    {
                        theirItems[position] = item;
                    }
                }
            }
            Update(s, new Dictionary<string, object>
            {
                { "mTradeTarget", partner == null ? string.Empty : partner.Character.mName },
                { "mTradeDesLevel", partner == null ? 0 : partner.Character.mLevel },
                { "mTradeDesGameMoney", partner == null ? 0 : partner.Character.mTradeGameMoney },
                { "mTradeDesVcoin", partner == null ? 0 : partner.Character.mTradeVcoin },
                { "mTradeDesSubmit", partner != null && partner.TradeSubmitted ? 1 : 0 },
                { "mTradeGameMoney", C(s).mTradeGameMoney },
                { "mTradeVcoin", C(s).mTradeVcoin },
                { "mDesTradeItems", theirItems }
            });
            s.Send(InterRecEvent.INTER_TRADE_INFO, C(s).mTradeTarget);
        }

        private void CancelTrade(Session s)
        {
            Session partner = Partner(s);
            foreach (Session side in new[] { s, partner })
            {
                if (side == null || side.Character == null)
                {
                    continue;
                }
                side.TradeWith = string.Empty;
                side.TradeItems.Clear();
                side.TradeSubmitted = false;
                side.Character.mTradeGameMoney = 0;
                side.Character.mTradeVcoin = 0;
                if (side != s || s.Character != null)
                {
                    TradeInfo(side);
                }
            }
        }

        public void TradeInvite(Session s, Args a)
        {
            Session other = mState.Online(a.Str(0));
            if (other != null && other != s && Partner(s) == null)
            {
                s.TradeWith = other.Character.mName;
                other.Send(InterRecEvent.INTER_TRADE_INVITE, C(s).mName);
            }
        }

        public void AgreeTradeInvite(Session s, Args a)
        {
            Session other = mState.Online(a.Str(0));
            if (other == null || other.TradeWith != C(s).mName)
            {
                return;
            }
            s.TradeWith = other.Character.mName;
            TradeInfo(s);
            TradeInfo(other);
        }

        public void TradeAddItem(Session s, Args a)
        {
            Session partner = Partner(s);
            InterItem item = ItemAt(s, a.Int(0));
            if (partner == null || item == null || item.mTypeID != a.Int(1) || (item.mItemFlags & 1) != 0 || s.TradeItems.Contains(item.mPosition))
            {
                return;
            }
            s.TradeItems.Add(item.mPosition);
            TradeInfo(s);
            TradeInfo(partner);
        }

        public void TradeAddGameMoney(Session s, Args a)
        {
            Session partner = Partner(s);
            int total = C(s).mTradeGameMoney + a.Int(0);
            if (partner != null && total >= 0 && total <= C(s).mGameMoney)
            {
                C(s).mTradeGameMoney = total;
                TradeInfo(s);
                TradeInfo(partner);
            }
        }

        public void TradeAddVcoin(Session s, Args a)
        {
            Session partner = Partner(s);
            int total = C(s).mTradeVcoin + a.Int(0);
            if (partner != null && total >= 0 && total <= C(s).mVCoin)
            {
                C(s).mTradeVcoin = total;
                TradeInfo(s);
                TradeInfo(partner);
            }
        }

        public void TradeSubmit(Session s, Args a)
        {
            Session partner = Partner(s);
            if (partner == null)
            {
                return;
            }
            s.TradeSubmitted = true;
            if (!partner.TradeSubmitted)
            {
                TradeInfo(s);
                TradeInfo(partner);
                return;
            }
            List<InterItem> mine = Take(s);
            List<InterItem> theirs = Take(partner);
            Give(partner, mine);
            Give(s, theirs);
            int myMoney = C(s).mTradeGameMoney, myVcoin = C(s).mTradeVcoin;
            int theirMoney = partner.Character.mTradeGameMoney, theirVcoin = partner.Character.mTradeVcoin;
            MoneyChanged(s, theirMoney - myMoney, theirVcoin - myVcoin, 0, 0);
            MoneyChanged(partner, myMoney - theirMoney, myVcoin - theirVcoin, 0, 0);
            CancelTrade(s);
        }

        private List<InterItem> Take(Session s)
        {
            List<InterItem> items = new List<InterItem>();
            foreach (int position in s.TradeItems)
            {
                InterItem item = ItemAt(s, position);
                if (item != null)
                {
                    items.Add(item);
                    PutItem(s, null, position);
                }
            }
            return items;
        }

        private void Give(Session s, List<InterItem> items)
        {
            foreach (InterItem item in items)
            {
                int free = FreeBagSlot(C(s));
                if (free >= 0)
                {
                    PutItem(s, item, free, item.mZipNum);
                }
            }
        }

        public void CloseTrade(Session s, Args a)
        {
            CancelTrade(s);
        }

        private List<Mail> MailsOf(Session s)
        {
            List<Mail> mails;
            if (!mState.Mails.TryGetValue(C(s).mName, out mails))
            {
                mails = new List<Mail>();
                mState.Mails[C(s).mName] = mails;
            }
            return mails;
        }

        public void OpenMail(Session s, Args a)
        {
            List<Dictionary<string, int>> list = new List<Dictionary<string, int>>();
            foreach (Mail mail in MailsOf(s))
            {
                list.Add(new Dictionary<string, int> { { "index", mail.Index }, { "mailtime", mail.Time }, { "content_type", mail.Items.Count > 0 ? 1 : 0 }, { "istate", mail.State } });
            }
            s.Send(InterRecEvent.INTER_NOTIFY_MAIL, list);
        }

        public void GetMailTitle(Session s, Args a)
        {
            Mail mail = MailsOf(s).Find(m => m.Index == a.Int(0));
            s.Send(InterRecEvent.MAIL_DATA, new Dictionary<string, object>
            {
                { "index", a.Int(0) }, { "istate", mail == null ? 100 : mail.State }, { "strTitle", mail == null ? string.Empty : mail.Title }
            });
        }

        public void GetMailData(Session s, Args a)
        {
            Mail mail = MailsOf(s).Find(m => m.Index == a.Int(0));
            Dictionary<string, object> answer = new Dictionary<string, object> { { "index", a.Int(0) }, { "istate", 100 } };
            if (mail != null)
            {
                if (mail.State == 0)
                {
                    mail.State = 1;
                }
                List<Dictionary<string, int>> items = new List<Dictionary<string, int>>();
                if (!mail.Taken)
                {
                    foreach (InterItem item in mail.Items)
                    {
                        items.Add(new Dictionary<string, int> { { "type_id", item.mTypeID }, { "num", item.mZipNum } });
                    }
                }
                SendItemDefs(s, mail.Items.ConvertAll(i => i.mTypeID));
                answer["istate"] = mail.State;
                answer["strContent"] = mail.Content;
                answer["recivetime"] = mail.Time;
                answer["items"] = items;
            }
            s.Send(InterRecEvent.MAIL_CONTENT, answer);
        }

        public void GetMailItem(Session s, Args a)
        {
            foreach (Mail mail in MailsOf(s))
            {
                if ((a.Int(0) != -1 && mail.Index != a.Int(0)) || mail.Taken || mail.Items.Count == 0)
                {
                    continue;
                }
                if (InterItemDef.BagSize() - CountBag(C(s)) < mail.Items.Count)
                {
                    s.Send(InterRecEvent.MAIL_ITEM_RESULT, new Dictionary<string, int> { { "openstate", 101 }, { "index", mail.Index }, { "mailnewstate", mail.State } });
                    return;
                }
                Give(s, mail.Items.ConvertAll(i => mState.NewItem(i.mTypeID, -1, i.mZipNum)));
                mail.Taken = true;
                mail.State = 2;
                s.Send(InterRecEvent.MAIL_ITEM_RESULT, new Dictionary<string, int> { { "openstate", 100 }, { "index", mail.Index }, { "mailnewstate", mail.State } });
            }
        }

        private static int CountBag(InterGhost c)
        {
            int count = 0;
            foreach (object value in c.mItems.Values)
            {
                if (InterItemDef.IsPosInBag(((InterItem)value).mPosition))
                {
                    count++;
                }
            }
            return count;
        }

        private Dictionary<object, object> Member(InterGhost c, int title)
        {
            return new Dictionary<object, object>
            {
                { "nick_name", c.mName }, { "title", title }, { "level", c.mLevel }, { "rebornlevel", c.mRebornLevel }, { "donation", c.MemberDonation }, { "lasttime", LastEntered(c) },
                { "job", c.mJob }, { "gender", c.mGender }
            };
        }

        private int LastEntered(InterGhost c)
        {
            DateTimeOffset entered;
            return mState.Entered.TryGetValue(c.mName, out entered) ? (int)entered.ToUnixTimeSeconds() : 0;
        }

        private void SendGuild(Session s, InterGuild guild)
        {
            guild.mMemberNumber = guild.mRealMembers.Count;
            guild.mMydonation = C(s).MemberDonation;
            s.Send(InterRecEvent.GUILD_INFO, guild);
        }

        private void SetGuildOf(Session s, string guild, int title)
        {
            Update(s, new Dictionary<string, object> { { "mGuildName", guild }, { "mGuildTitle", title } });
        }

        public void ListGuild(Session s, Args a)
        {
            s.Send(InterRecEvent.GUILD_LIST, new List<InterGuild>(mState.Guilds.Values));
        }

        public void GetGuildInfo(Session s, Args a)
        {
            InterGuild guild;
            if (mState.Guilds.TryGetValue(a.Str(0), out guild))
            {
                SendGuild(s, guild);
                s.Send(InterRecEvent.GET_GUILD_INFO, guild);
            }
        }

        public void ListGuildMember(Session s, Args a)
        {
            InterGuild guild;
            if (mState.Guilds.TryGetValue(a.Str(0), out guild))
            {
                foreach (object value in guild.mRealMembers.Values)
                {
                    Dictionary<object, object> member = (Dictionary<object, object>)value;
                    InterGhost c = mState.FindCharacter((string)member["nick_name"]);
                    if (c != null)
                    {
                        member["level"] = c.mLevel;
                        member["lasttime"] = LastEntered(c);
                    }
                }
                s.Send(InterRecEvent.GUILD_MEMBERS, guild);
                SendGuild(s, guild);
            }
        }

        public void CreateGuild(Session s, Args a)
        {
            string name = a.Str(0).Trim();
            if (name.Length == 0 || mState.Guilds.ContainsKey(name) || C(s).mGuildName.Length > 0)
            {
                return;
            }
            List<World.StartItem> cost = GuildCost();
            if (cost.Exists(i => BagCount(s, i.typeId) < i.count))
            {
                Notice(s, "创建公会所需物品不足", 1);
                return;
            }
            cost.ForEach(i => TakeFromBag(s, i.typeId, i.count));
            InterGuild guild = new InterGuild { mName = name, mMasterName = C(s).mName, mLevel = 1, Member_Max = 50 };
            guild.mRealMembers[C(s).mName] = Member(C(s), 1000);
            mState.Guilds[name] = guild;
            SetGuildOf(s, name, 1000);
            SendGuild(s, guild);
        }

        private List<World.StartItem> GuildCost()
        {
            string[] parts = Answers(mState.World.icons, "guild", "100").Find(x => x.window == 73).msg.TrimEnd('?').Split('_');
            List<World.StartItem> cost = new List<World.StartItem>();
            for (int i = 0; i + 1 < parts.Length; i += 2)
            {
                cost.Add(new World.StartItem { typeId = int.Parse(parts[i]), count = int.Parse(parts[i + 1]) });
            }
            return cost;
        }

        public void JoinGuild(Session s, Args a)
        {
            InterGuild guild;
            if (C(s).mGuildName.Length == 0 && mState.Guilds.TryGetValue(a.Str(0), out guild))
            {
                guild.mEnteringMembers[C(s).mName] = Member(C(s), 0);
                s.Send(InterRecEvent.CLIENT_STATE, new Dictionary<string, object> { { "applyGuildNameList", Applied(C(s).mName) } });
            }
        }

        private List<string> Applied(string name)
        {
            List<string> list = new List<string>();
            foreach (InterGuild guild in mState.Guilds.Values)
            {
                if (guild.mEnteringMembers.ContainsKey(name))
                {
                    list.Add(guild.mName);
                }
            }
            return list;
        }

        public void UnapplyGuild(Session s, Args a)
        {
            InterGuild guild;
            if (mState.Guilds.TryGetValue(a.Str(0), out guild))
            {
                guild.mEnteringMembers.Remove(C(s).mName);
                s.Send(InterRecEvent.CLIENT_STATE, new Dictionary<string, object> { { "applyGuildNameList", Applied(C(s).mName) } });
            }
        }

        public void LeaveGuild(Session s, Args a)
        {
            InterGuild guild;
            if (!mState.Guilds.TryGetValue(C(s).mGuildName, out guild))
            {
                return;
            }
            guild.mRealMembers.Remove(C(s).mName);
            if (guild.mRealMembers.Count == 0)
            {
                mState.Guilds.Remove(guild.mName);
            }
            else if (guild.mMasterName == C(s).mName)
            {
                foreach (object key in guild.mRealMembers.Keys)
                {
                    guild.mMasterName = (string)key;
                    ((Dictionary<object, object>)guild.mRealMembers[key])["title"] = 1000;
                    break;
                }
            }
            SetGuildOf(s, string.Empty, 0);
        }

        public void SetGuildInfo(Session s, Args a)
        {
            InterGuild guild;
            if (mState.Guilds.TryGetValue(a.Str(0), out guild) && guild.mMasterName == C(s).mName)
            {
                guild.mNotice = a.Str(2);
                SendGuild(s, guild);
            }
        }

        public void ChangeGuildSet(Session s, Args a)
        {
            InterGuild guild;
            if (mState.Guilds.TryGetValue(a.Str(0), out guild) && guild.mMasterName == C(s).mName)
            {
                guild.guild_set = a.Int(1);
                Update(s, new Dictionary<string, object> { { "mGuildSet", a.Int(1) } });
                SendGuild(s, guild);
            }
        }

        public void ChangeGuildMemberTitle(Session s, Args a)
        {
            InterGuild guild;
            if (!mState.Guilds.TryGetValue(a.Str(0), out guild) || guild.mMasterName != C(s).mName)
            {
                return;
            }
            string name = a.Str(1);
            int title = a.Int(2);
            InterGhost c = mState.FindCharacter(name);
            if (c == null)
            {
                return;
            }
            if (guild.mEnteringMembers.ContainsKey(name))
            {
                guild.mEnteringMembers.Remove(name);
                if (title > 0)
                {
                    title = (int)PlayerTitle.Member;
                    guild.mRealMembers[name] = Member(c, title);
                    c.mGuildName = guild.mName;
                }
            }
            else if (guild.mRealMembers.ContainsKey(name))
            {
                if (title > 0)
                {
                    title = title == 1 ? (int)PlayerTitle.Leader : title;
                    ((Dictionary<object, object>)guild.mRealMembers[name])["title"] = title;
                }
                else
                {
                    guild.mRealMembers.Remove(name);
                    c.mGuildName = string.Empty;
                }
            }
            c.mGuildTitle = guild.mRealMembers.ContainsKey(name) ? title : 0;
            Session member = mState.Online(name);
            if (member != null)
            {
                SetGuildOf(member, c.mGuildName, c.mGuildTitle);
            }
            s.Send(InterRecEvent.GUILD_MEMBERS, guild);
        }

        public void Donate(Session s, Args a)
        {
        }

        public void GuildBuy(Session s, Args a)
        {
        }

        public void ReqGuildShop(Session s, Args a)
        {
        }

        public void GetChartInfo(Session s, Args a)
        {
            int type = a.Int(0);
            List<InterGhost> all = new List<InterGhost>();
            foreach (Account account in mState.Accounts.Values)
            {
                all.AddRange(account.Characters);
            }
            Func<InterGhost, int> score = c => type == 106 ? c.mAllce : c.mLevel;
            Comparison<InterGhost> order = (x, y) => score(y) != score(x) ? score(y).CompareTo(score(x)) : string.CompareOrdinal(x.mName, y.mName);
            if (type >= 101 && type <= 103)
            {
                all = all.FindAll(c => c.mJob == type - 1);
            }
            all.Sort(order);
            List<Dictionary<object, object>> chart = new List<Dictionary<object, object>>();
            for (int i = 0; i < all.Count && i < 10; i++)
            {
                chart.Add(new Dictionary<object, object>
                {
                    { "DDType", type }, { "DDPage", a.Int(1) }, { "DDName", all[i].mName }, { "DDJob", all[i].mJob }, { "DDRebornLevel", all[i].mRebornLevel }, { "DDParam", score(all[i]) }
                });
            }
            s.Send(InterRecEvent.CLIENT_STATE, new Dictionary<string, object> { { "mChartMyRank", all.IndexOf(C(s)) + 1 } });
            s.Send(InterRecEvent.CHART_INFO, chart);
        }

        public void GetChartPlayerFacade(Session s, Args a)
        {
            InterGhost c = mState.FindCharacter(a.Str(0));
            if (c != null)
            {
                s.Send(InterRecEvent.CHART_PLAYER_FACADE, new Dictionary<string, int>
                {
                    { "cloth", c.mCloth }, { "wing", c.mWing }, { "weapon", c.mWeapon }, { "helmet", 0 }, { "addparam1", c.mJob }, { "addparam2", c.mGender }
                });
            }
        }

        public void OperatorMount(Session s, Args a)
        {
            if (a.Int(0) == 1 && a.Int(1) != 0)
            {
                if (C(s).IsMountActivated(a.Int(1)))
                {
                    ActivateMount(s, a.Int(1));
                }
                return;
            }
            Dictionary<string, int> state = new Dictionary<string, int> { { "id", (int)C(s).mID }, { "flags", a.Int(0) == 1 ? 0 : 1 } };
            s.Send(InterRecEvent.OPERATOR_MOUNT, state);
            Broadcast(s, InterRecEvent.OPERATOR_MOUNT, state, true);
        }

        private void MountTalk(Session s, string msg)
        {
            MountRule rule = mState.World.mount;
            switch (msg)
            {
                case "1":
                    TalkWindow(s, 45, 1, rule.GradeOf(C(s)).ToString() + "?");
                    break;
                case "3":
                case "4":
                    GradeUp(s, msg == "4");
                    TalkWindow(s, 45, 2, GradeInfo(C(s)) + "?");
                    break;
                case "2":
                    TalkWindow(s, 45, 2, GradeInfo(C(s)) + "?");
                    break;
                case "200":
                    TalkWindow(s, 45, 200, rule.GradeOf(C(s)).ToString() + "?");
                    break;
                case "300":
                    TalkWindow(s, 45, 300, rule.feedItem + "_1_" + rule.feed10 + "_" + rule.feed50 + "?");
                    break;
                case "5":
                case "2000":
                    s.Send(InterRecEvent.NOTIFY_MOUNT_SHOP_DATA, new MountShopInfo { goodList = rule.shop });
                    break;
                case "3000":
                    Feed(s, 1, 0);
                    break;
                case "3001":
                    Feed(s, 10, rule.feed10);
                    break;
                case "3002":
                    Feed(s, 50, rule.feed50);
                    break;
            }
        }


        private string GradeInfo(InterGhost c)
        {
            List<MountRule.Grade> grades = mState.World.mount.grades;
            int grade = mState.World.mount.GradeOf(c);
            if (grade == 0)
            {
                return "0_0_0";
            }
            MountRule.Grade now = grades[grade - 1];
            return grade + "_" + now.mount + "_" + (grade < grades.Count ? grades[grade].mount + "_" + now.item + "_" + now.count + "_" + now.vcoin : "0");
        }

        private void GradeUp(Session s, bool vcoinForLacking)
        {
            List<MountRule.Grade> grades = mState.World.mount.grades;
            int grade = mState.World.mount.GradeOf(C(s));
            if (grade == 0 || grade >= grades.Count)
            {
                return;
            }
            MountRule.Grade now = grades[grade - 1];
            int lacking = Math.Max(0, now.count - BagCount(s, now.item));
            if (lacking > 0 && (!vcoinForLacking || C(s).mVCoin < now.vcoin))
            {
                Notice(s, vcoinForLacking ? "您当前元宝不足，请充值！" : "材料不足，无法升阶", 1);
                return;
            }
            TakeFromBag(s, now.item, now.count - lacking);
            if (lacking > 0)
            {
                MoneyChanged(s, 0, -now.vcoin, 0, 0);
            }
            ActivateMount(s, grades[grade].mount);
        }

        private void Feed(Session s, int times, int vcoin)
        {
            MountRule rule = mState.World.mount;
            MountSystem mount = C(s).mMountSystem;
            if (mount.mLevel >= rule.levels.Count)
            {
                Notice(s, "坐骑已满级", 1);
                return;
            }
            if (vcoin == 0 ? BagCount(s, rule.feedItem) >= 1 : C(s).mVCoin >= vcoin)
            {
                if (vcoin == 0)
                {
                    TakeFromBag(s, rule.feedItem, 1);
                }
                else
                {
                    MoneyChanged(s, 0, -vcoin, 0, 0);
                }
                mount.mNowExp += times * rule.feedExp;
                while (mount.mNowExp >= mount.mNextExp && mount.mLevel < rule.levels.Count)
                {
                    mount.mNowExp -= mount.mNextExp;
                    mount.mLevel++;
                }
                mount.mNowExp = Math.Min(mount.mNowExp, mount.mNextExp);
                Update(s, new Dictionary<string, object> { { "mMountShowInfo", rule.Show(C(s), mState.World.mounts) } });
            }
            else if (vcoin == 0)
            {
                TalkWindow(s, 69, 0, rule.feedItem + "?");
            }
            else
            {
                Notice(s, "您当前元宝不足，请充值！", 1);
            }
            s.Send(InterRecEvent.MOUNT_EXP_CHANGE, mount);
        }

        private void ActivateMount(Session s, int mountDefId)
        {
            InterGhost c = C(s);
            InterMount mount;
            if (!c.mMounts.TryGetValue(mountDefId, out mount))
            {
                mount = c.mMounts[mountDefId] = new InterMount { mMountDefID = mountDefId };
            }
            c.mMountSystem.mActivatedMount = mountDefId;
            s.Send(InterRecEvent.ACTIVATED_MOUNT, mount);
            InterMountDef def = mState.World.mounts.Find(d => d.mTypeID == mountDefId);
            Update(s, new Dictionary<string, object> { { "mMount", def == null ? 0 : def.mResource_id }, { "mMountShowInfo", mState.World.mount.Show(c, mState.World.mounts) } });
            s.Send(InterRecEvent.PLAYER_CHANGE, c.mID);
        }

        public void UpgradeEquip(Session s, Args a)
        {
            InterItem item = ItemAt(s, a.Int(0));
            if (item == null)
            {
                return;
            }
            UpgradeRule rule = mState.World.upgrade;
            int stone = rule.stone + item.mUpgradeCount;
            int lacking = Math.Max(0, rule.stones - BagCount(s, stone));
            switch (a.Int(2))
            {
                case 2:
                    TalkWindow(s, 50, 10, UpgradeParams(s, item, 0));
                    return;
                case 0:
                case 4:
                    string after = UpgradeParams(s, item, 1) + "," + stone + "," + rule.stones + "," + rule.goldItem + "," + rule.gold + "," + NeedLevel(item) + ",100";
                    TalkWindow(s, 50, 0, lacking > 0 ? after + "," + lacking * rule.stonePrice : after);
                    return;
            }
            int vcoin = a.Int(2) == 5 ? lacking * rule.stonePrice : 0;
            bool enough = (lacking == 0 || (vcoin > 0 && C(s).mVCoin >= vcoin)) && C(s).mGameMoney >= rule.gold;
            if (enough)
            {
                TakeFromBag(s, stone, rule.stones - lacking);
                MoneyChanged(s, -rule.gold, -vcoin, 0, 0);
                item.mUpgradeCount++;
                item.mComat_effectiveness += rule.power;
                item.mStrongAc += rule.defence;
                item.mStrongAcMax += rule.defence;
                int job = C(s).mJob;
                item.mStrongDc += job == 100 ? rule.attack : 0;
                item.mStrongDcMax += job == 100 ? rule.attack : 0;
                item.mStrongMc += job == 101 ? rule.attack : 0;
                item.mStrongMcMax += job == 101 ? rule.attack : 0;
                item.mStrongSc += job == 102 ? rule.attack : 0;
                item.mStrongScMax += job == 102 ? rule.attack : 0;
                PutItem(s, item, item.mPosition);
            }
            TalkWindow(s, 50, 1, enough ? "1?" : "0?");
        }

        private int NeedLevel(InterItem item)
        {
            InterItemDef def = mState.World.Item(item.mTypeID);
            return def == null ? 0 : def.mNeedParam;
        }


        private string UpgradeParams(Session s, InterItem item, int levels)
        {
            UpgradeRule rule = mState.World.upgrade;
            int job = C(s).mJob;
            int attack = job == 101 ? item.mStrongMc : job == 102 ? item.mStrongSc : item.mStrongDc;
            int attackMax = job == 101 ? item.mStrongMcMax : job == 102 ? item.mStrongScMax : item.mStrongDcMax;
            return string.Join(",", item.mComat_effectiveness + levels * rule.power, item.mStrongHp,
                item.mStrongAc + levels * rule.defence, item.mStrongAcMax + levels * rule.defence, item.mStrongMac, item.mStrongMacMax,
                attack + levels * rule.attack, attackMax + levels * rule.attack);
        }

        private int BagCount(Session s, int typeId)
        {
            int count = 0;
            foreach (object value in C(s).mItems.Values)
            {
                InterItem item = (InterItem)value;
                if (item.mTypeID == typeId && InterItemDef.IsPosInBag(item.mPosition))
                {
                    count += item.mZipNum;
                }
            }
            return count;
        }

        private void TakeFromBag(Session s, int typeId, int count)
        {
            foreach (object value in new List<object>(C(s).mItems.Values))
            {
                InterItem item = (InterItem)value;
                if (count > 0 && item.mTypeID == typeId && InterItemDef.IsPosInBag(item.mPosition))
                {
                    int taken = Math.Min(count, item.mZipNum);
                    item.mZipNum -= taken;
                    count -= taken;
                    PutItem(s, item.mZipNum > 0 ? item : null, item.mPosition);
                }
            }
        }

        public void EquipPrayerUpgrade(Session s, Args a)
        {
            InterItem item = ItemAt(s, a.Int(0));
            InterItemDef def = item == null ? null : mState.World.Item(item.mTypeID);
            if (def == null || def.mCanPray <= 0)
            {
                return;
            }
            PrayRule rule = mState.World.pray;
            HashSet<int> locks;
            string key = C(s).mName + "/" + item.mPosition;
            if (!mState.PrayLocks.TryGetValue(key, out locks))
            {
                locks = mState.PrayLocks[key] = new HashSet<int>();
            }
            int index = a.Int(1);
            if (index != 0)
            {
                if (index > 0 && index <= 4)
                {
                    locks.Add(index);
                }
                locks.Remove(-index);
                TalkWindow(s, 309, 0, locks.Count * rule.lockPrice + "?");
                return;
            }
            int vcoin = locks.Count * rule.lockPrice;
            if (C(s).mGameMoney >= rule.gold && BagCount(s, rule.stone) >= rule.stones && C(s).mVCoin >= vcoin)
            {
                TakeFromBag(s, rule.stone, rule.stones);
                MoneyChanged(s, -rule.gold, -vcoin, 0, 0);
                for (int slot = 1; slot <= 4; slot++)
                {
                    if (!locks.Contains(slot))
                    {
                        FieldInfo flags = typeof(InterItem).GetField("mWashPrayflags" + slot);
                        int star = (int)flags.GetValue(item) % 100 % def.mCanPray + 1;
                        flags.SetValue(item, (2 * slot - 1) * 100 + star);
                        typeof(InterItem).GetField("mWashPrayAdd" + slot).SetValue(item, star);
                    }
                }
                PutItem(s, item, item.mPosition);
            }
            TalkWindow(s, 309, 1, "1?");
        }


        public void ExtractUpgradeStone(Session s, Args a)
        {
            InterItem item = ItemAt(s, a.Int(0));
            ExtractRule rule = mState.World.extract;
            if (item == null || item.mUpgradeCount <= 0)
            {
                return;
            }
            int stone = rule.stone + item.mUpgradeCount;
            if (a.Int(2) == 0)
            {
                SendItemDefs(s, new[] { rule.goldItem, stone });
                TalkWindow(s, 302, 2, string.Join("_", rule.rate, rule.goldItem, rule.gold, rule.level, stone) + "?");
                return;
            }
            bool enough = C(s).mGameMoney + C(s).mGameMoneyBind >= rule.gold && FreeBagSlot(C(s)) >= 0;
            if (enough)
            {
                int bind = Math.Min(rule.gold, C(s).mGameMoneyBind);
                MoneyChanged(s, bind - rule.gold, 0, -bind, 0);
                InterItemDef def = mState.World.Item(item.mTypeID);
                item.mComat_effectiveness = def == null ? 0 : def.mComatEffectiveness;
                item.mUpgradeCount = 0;
                item.mStrongHp = item.mStrongAc = item.mStrongAcMax = item.mStrongMac = item.mStrongMacMax = 0;
                item.mStrongDc = item.mStrongDcMax = item.mStrongMc = item.mStrongMcMax = item.mStrongSc = item.mStrongScMax = 0;
                PutItem(s, item, item.mPosition);
                Give(s, new List<InterItem> { mState.NewItem(stone, -1, 1) });
            }
            TalkWindow(s, 302, 3, enough ? "1?" : "0?");
        }


        public void SuperEquipComposite(Session s, Args a)
        {
            InterItem item = ItemAt(s, a.Int(0));
            if (item != null && mState.World.jinjie.ContainsKey(item.mTypeID))
            {
                Advance(s, a, item);
                return;
            }
            int target = Math.Abs(a.Int(6));
            Dictionary<string, int> from;
            Dictionary<string, int> to;
            if (item == null || !mState.World.shenqi.TryGetValue(item.mTypeID, out from) || !mState.World.shenqi.TryGetValue(target, out to)
                || to["level"] <= from["level"])
            {
                return;
            }
            RefineRule rule = mState.World.refine;
            int need = rule.perLevel * (to["level"] - from["level"]);
            InterItemDef def = mState.World.Item(target);
            if (a.Int(6) < 0)
            {
                SendItemDefs(s, new[] { target, rule.stone });
                TalkWindow(s, 59, 201, string.Join(",", target, def.mComatEffectiveness, rule.stone, need) + "?");
                return;
            }
            bool enough = BagCount(s, rule.stone) >= need;
            if (enough)
            {
                TakeFromBag(s, rule.stone, need);
                item.mTypeID = target;
                item.mComat_effectiveness = def.mComatEffectiveness;
                PutItem(s, item, item.mPosition);
            }
            TalkWindow(s, 59, 200, enough ? "1?" : "0?");
        }

        private void Advance(Session s, Args a, InterItem item)
        {
            int next = mState.World.jinjie[item.mTypeID];
            InterItemDef nextDef = mState.World.Item(next);
            SendItemDefs(s, new[] { next });
            if (a.Int(6) != mState.World.Item(item.mTypeID).mCanFusion)
            {
                TalkWindow(s, 59, 100, next + "_" + nextDef.mComatEffectiveness + "?");
                return;
            }
            HashSet<int> materials = new HashSet<int>();
            for (int i = 1; i <= 4; i++)
            {
                if (a.Int(i) != item.mPosition && ItemAt(s, a.Int(i)) != null)
                {
                    materials.Add(a.Int(i));
                }
            }
            if (materials.Count < 4)
            {
                TalkWindow(s, 59, 1, "0?");
                return;
            }
            foreach (int position in materials)
            {
                PutItem(s, null, position);
            }
            item.mTypeID = next;
            item.mComat_effectiveness = nextDef.mComatEffectiveness;
            PutItem(s, item, item.mPosition);
            TalkWindow(s, 59, 0, "1?");
        }


        public void DoGemStoneFusion(Session s, Args a)
        {
            int typeId = a.Int(4);
            int count = Math.Max(1, a.Int(7));
            int stones = 0;
            for (int i = 0; i < 4; i++)
            {
                InterItem stone = ItemAt(s, a.Int(i));
                if (stone != null && stone.mTypeID == typeId - 1)
                {
                    stones++;
                }
            }
            int have = 0;
            foreach (object value in C(s).mItems.Values)
            {
                InterItem item = (InterItem)value;
                have += item.mTypeID == typeId - 1 && InterItemDef.IsPosInBag(item.mPosition) ? item.mZipNum : 0;
            }
            bool enough = stones == FusionNeed(typeId) && have >= stones * count && FreeBagSlot(C(s)) >= 0;
            if (enough)
            {
                TakeFromBag(s, typeId - 1, stones * count);
                Give(s, new List<InterItem> { mState.NewItem(typeId, -1, count) });
            }
            TalkWindow(s, 48, 1, enough ? "1?" : "0?");
        }

        private int FusionNeed(int typeId)
        {
            Dictionary<string, int> state = mState.World.clientState;
            if (typeId >= 130000 && typeId <= 139000)
            {
                return state["mGemStoneFusionNum"];
            }
            return typeId > 10845 && typeId < 10900 ? state["mFeatherFusionNum"] : state["mUpStoneFusionNum"];
        }

        public void DoGemStoneInlay(Session s, Args a)
        {
            int bar = a.Int(4);
            if (mState.World.gemBars.Find(b => b.mPosID == bar) == null)
            {
                return;
            }
            EquipGemInfo holes = GemHoles(s, bar);
            for (int hole = 0; hole < 4; hole++)
            {
                InterItem gem = ItemAt(s, a.Int(hole));
                FieldInfo slot = typeof(EquipGemInfo).GetField("mHoldItemId" + (hole + 1));
                if (gem == null || !InterItemDef.IsGemStone(gem.mTypeID) || (int)slot.GetValue(holes) != 0)
                {
                    continue;
                }
                slot.SetValue(holes, gem.mTypeID);
                gem.mZipNum--;
                PutItem(s, gem.mZipNum > 0 ? gem : null, gem.mPosition);
            }
            Update(s, new Dictionary<string, object> { { "mEquipGemInfoDic", C(s).mEquipGemInfoDic } });
            TalkWindow(s, 306, 1, "10?");
        }

        private EquipGemInfo GemHoles(Session s, int bar)
        {
            EquipGemInfo holes;
            if (!C(s).mEquipGemInfoDic.TryGetValue(bar, out holes))
            {
                holes = new EquipGemInfo();
                C(s).mEquipGemInfoDic[bar] = holes;
            }
            return holes;
        }

        public void DestroyStone(Session s, Args a)
        {
            int bar = a.Int(0);
            FieldInfo slot = typeof(EquipGemInfo).GetField("mHoldItemId" + a.Int(1));
            int free = FreeBagSlot(C(s));
            if (slot == null || free < 0 || !C(s).mEquipGemInfoDic.ContainsKey(bar) || (int)slot.GetValue(GemHoles(s, bar)) == 0)
            {
                return;
            }
            int gem = (int)slot.GetValue(GemHoles(s, bar));
            slot.SetValue(GemHoles(s, bar), 0);
            PutItem(s, mState.NewItem(gem, free, 1), free);
            Update(s, new Dictionary<string, object> { { "mEquipGemInfoDic", C(s).mEquipGemInfoDic } });
            TalkWindow(s, 306, 2, "10?");
        }

        public void GetFromTreasuresDepot(Session s, Args a)
        {
            foreach (InterItem item in DepotItems(s, a.Int(1)))
            {
                int from = item.mPosition;
                int free = FreeBagSlot(C(s));
                if (free < 0)
                {
                    return;
                }
                if (a.Int(0) == 0 || a.Int(0) == from)
                {
                    PutItem(s, item, free);
                    PutDepotItem(s, null, from);
                }
            }
        }

        public void RecoverEquipmentFromTreasuresDepot(Session s, Args a)
        {
            int held = DepotItems(s, a.Int(0)).Count;
            if (held == 0)
            {
                return;
            }
            List<World.StartItem> rewards = mState.World.treasure.recover;
            string[] counts = new string[4];
            for (int i = 0; i < counts.Length; i++)
            {
                counts[i] = (i < rewards.Count ? rewards[i].count * held : 0).ToString();
            }
            TalkWindow(s, 54, 3, string.Join("_", counts) + "_Recover" + a.Int(0) + "?");
        }

        public void SortTreasureDepot(Session s, Args a)
        {
            List<InterItem> held = DepotItems(s, a.Int(0));
            foreach (int position in Repack(s, held, a.Int(0) * 1000))
            {
                ItemChanged(s, position);
                s.Send((InterRecEvent)16501, position);
            }
        }

        private List<InterItem> DepotItems(Session s, int depot)
        {
            List<InterItem> held = new List<InterItem>();
            for (int i = 0; (depot == 2 || depot == 3) && i < 49; i++)
            {
                InterItem item = ItemAt(s, depot * 1000 + i);
                if (item != null)
                {
                    held.Add(item);
                }
            }
            return held;
        }

        private void PutDepotItem(Session s, InterItem item, int position)
        {
            PutItem(s, item, position);
            s.Send((InterRecEvent)16501, position);
        }


        private void TreasureDig(Session s, string msg)
        {
            TreasureRule rule = mState.World.treasure;
            if (msg == "100" || msg == "200")
            {
                TreasureRule.Pool shown = msg == "100" ? rule.equip : rule.gem;
                TalkWindow(s, 54, msg == "100" ? 0 : 1, shown.one + "_" + shown.ten + ";" + string.Join("_", shown.items) + "?");
                return;
            }
            if (msg.StartsWith("Recover"))
            {
                int depot;
                int.TryParse(msg.Substring("Recover".Length), out depot);
                List<InterItem> held = DepotItems(s, depot);
                foreach (InterItem item in held)
                {
                    PutDepotItem(s, null, item.mPosition);
                }
                if (held.Count > 0)
                {
                    SendItemDefs(s, rule.recover.ConvertAll(r => r.typeId));
                    Give(s, rule.recover.ConvertAll(r => mState.NewItem(r.typeId, -1, r.count * held.Count)));
                }
                return;
            }
            TreasureRule.Pool pool = msg.EndsWith("Equip") ? rule.equip : rule.gem;
            int count = msg.StartsWith("Ten") ? 10 : 1;
            int cost = count == 1 ? pool.one : pool.ten;
            List<int> free = new List<int>();
            for (int i = 0; i < 98; i++)
            {
                int position = i < 49 ? 2000 + i : 3000 + i - 49;
                if (ItemAt(s, position) == null)
                {
                    free.Add(position);
                }
            }
            if ((!msg.StartsWith("One") && !msg.StartsWith("Ten")) || pool.items.Count == 0 || free.Count < count || C(s).mVCoin < cost)
            {
                return;
            }
            MoneyChanged(s, 0, -cost, 0, 0);
            List<int> won = new List<int>();
            for (int i = 0; i < count; i++)
            {
                won.Add(pool.items[(98 - free.Count + i) % pool.items.Count]);
            }
            SendItemDefs(s, won);
            for (int i = 0; i < count; i++)
            {
                PutItem(s, mState.NewItem(won[i], free[i], 1), free[i]);
            }
            TalkWindow(s, 54, 2, string.Join("_", won) + "?");
        }
    }
}
