/*
 * Keeps a TCP session with the game server and a client-side model of the player, map, item,
 * skill, mount and guild data built from its messages. TheInit starts a background thread that
 * connects, reads frames through InterWire.ReadFrame, parses each as JSON with an id and data, and
 * queues it. Update drains that queue, decodes each payload through InterWire.Decode, applies it
 * to the model in Apply, passes it to fdispatchmsg listeners, and then runs AfterDispatch.
 * Connection results and loss are queued like server messages, so listeners see them in order.
 * Requests leave through Send under mSendLock and are dropped while no stream is open.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using UnityEngine;

namespace InterMsg
{
    public class InterClient
    {
        /// <summary>
        /// Queued message. data holds a server JSON payload still to be decoded; value holds a
        /// ready-made value for connection events created locally. Update uses data when it is set.
        /// </summary>
        class Incoming
        {
            public int id;
            public JsonNode data;
            public object value;
        }

        /// <summary>
        /// Raised by Update for every message, with its id and the value returned by Apply.
        /// </summary>
        public event InterDispatch fdispatchmsg;

        /// <summary>
        /// Set by CHARACTER_LOAD; handlers that change the player do nothing while it is null.
        /// </summary>
        public InterGhost mMainCharacter;
        /// <summary>
        /// Replaced on each MAP_ENTER; ghost handlers do nothing before the first one.
        /// </summary>
        public InterMap mMap;
        public List<InterChar> mCharList = new List<InterChar>();
        /// <summary>
        /// These definition tables are keyed by type id. Their handlers merge new entries and
        /// overwrite repeats, but never clear old ones.
        /// </summary>
        public Dictionary<int, InterItemDef> mItemDesp2 = new Dictionary<int, InterItemDef>();
        public Dictionary<int, InterSkillDef> mSkillDesp = new Dictionary<int, InterSkillDef>();
        public Dictionary<int, InterMountDef> mMountDesp = new Dictionary<int, InterMountDef>();
        public Dictionary<string, object> mEnable_Window = new Dictionary<string, object>();
        /// <summary>
        /// Keyed by guild name; GUILD_LIST and the single-guild messages overwrite entries by name.
        /// </summary>
        public Dictionary<string, InterGuild> mGuildList = new Dictionary<string, InterGuild>();
        public List<string> applyGuildNameList = new List<string>();
        public Dictionary<string, List<string>> mMiniMapConn = new Dictionary<string, List<string>>();
        public InterNPC mVcoinShopNpc = new InterNPC();
        public uint mVcoinShopNpcID;
        public string mKingGuild = string.Empty;
        public string mBlackBoardMsg = string.Empty;
        /// <summary>
        /// These public scalars, like any public instance field of this class, can be set by name
        /// through a CLIENT_STATE message.
        /// </summary>
        public int mWarState;
        public int mChartMyRank;
        public int mMaxWarEmailNum;
        /// <summary>
        /// Step counter sent with each Walk, Run and SlowWalk request.
        /// </summary>
        public int mMoveStep;
        public int mWalkSpeedWarriorClientParam;
        public int mTradeLimitVcoinDay;
        public int mFeatherFusionNum;
        public int mFeatherMaxLevel;
        public int mGemStoneFusionNum;
        public int mGemStoneMaxLevel;
        public int mGemStoneTypeMax;
        public int mUpStoneFusionNum;
        public int mUpStoneMaxLevel;

        /// <summary>
        /// Filled by the reader thread and drained by Update; every access locks on the queue
        /// itself.
        /// </summary>
        private readonly Queue<Incoming> mIncoming = new Queue<Incoming>();
        /// <summary>
        /// Guards mTcp, mStream and mThread, and serialises writes to the stream.
        /// </summary>
        private readonly object mSendLock = new object();
        private TcpClient mTcp;
        private Stream mStream;
        private Thread mThread;
        private InterClientPump mPump;
        /// <summary>
        /// Volatile so the reader thread sees DestroyTheEnd or Lost without taking a lock.
        /// </summary>
        private volatile bool mClosed;

        /// <summary>
        /// Creates a DontDestroyOnLoad GameObject with an InterClientPump linked to this client,
        /// then starts the connect-and-read thread. mThread is replaced under the lock, so a thread
        /// from an earlier call sees it is no longer current and stops without touching state.
        /// </summary>
        public void TheInit(string ip, int port)
        {
            GameObject pump = new GameObject("InterClient");
            UnityEngine.Object.DontDestroyOnLoad(pump);
            mPump = pump.AddComponent<InterClientPump>();
            mPump.mClient = this;
            lock (mSendLock)
            {
                mClosed = false;
                mThread = new Thread(() => Run(ip, port));
            }
            // A background thread doesn't keep the process alive at exit.
            mThread.IsBackground = true;
            mThread.Name = "InterClient";
            mThread.Start();
        }

        /// <summary>
        /// mClosed is set first so that the reader thread, woken when the socket closes, stops and
        /// queues no SESSION_CLOSED. Pending messages are dropped. mThread is kept, so the old
        /// thread still counts as current until the next TheInit.
        /// </summary>
        public void DestroyTheEnd()
        {
            mClosed = true;
            if (mPump != null)
            {
                mPump.mClient = null;
                UnityEngine.Object.Destroy(mPump.gameObject);
                mPump = null;
            }
            lock (mSendLock)
            {
                if (mTcp != null)
                {
                    mTcp.Close();
                }
                mTcp = null;
                mStream = null;
            }
            lock (mIncoming)
            {
                mIncoming.Clear();
            }
        }

        /// <summary>
        /// Reader thread body. It queues CONNECT with -1 on failure or 0 on success, then queues
        /// each frame until ReadFrame returns null, the client closes, or a newer thread takes
        /// over.
        /// </summary>
        private void Run(string ip, int port)
        {
            TcpClient tcp = new TcpClient();
            try
            {
                tcp.NoDelay = true;
                tcp.Connect(ip, port);
            }
            catch (Exception)
            {
                tcp.Close();
                lock (mSendLock)
                {
                    // A stale thread from an earlier TheInit reports nothing.
                    if (mThread == Thread.CurrentThread)
                    {
                        Enqueue(new Incoming { id = (int)InterRecEvent.CONNECT, value = -1 });
                    }
                }
                return;
            }
            lock (mSendLock)
            {
                // If the client was closed or superseded during the connect, the new socket is
                // closed instead of installed.
                if (mClosed || mThread != Thread.CurrentThread)
                {
                    tcp.Close();
                    return;
                }
                mTcp = tcp;
                mStream = tcp.GetStream();
            }
            Enqueue(new Incoming { id = (int)InterRecEvent.CONNECT, value = 0 });
            // Local copy so the loop keeps reading its own stream even after DestroyTheEnd clears
            // the field.
            Stream stream = mStream;
            try
            {
                string frame;
                while (!mClosed && mThread == Thread.CurrentThread && (frame = InterWire.ReadFrame(stream)) != null)
                {
                    // Each frame is one JSON object. An unparsable frame, or one without a numeric
                    // id, throws and ends the session through the catch below.
                    JsonNode message = JsonNode.Parse(frame);
                    Enqueue(new Incoming { id = (int)message["id"], data = message["data"] });
                }
            }
            catch (Exception)
            {
            }
            lock (mSendLock)
            {
                // Only the current thread may declare the session lost.
                if (mThread == Thread.CurrentThread)
                {
                    Lost();
                }
            }
        }

        /// <summary>
        /// Runs at most once per session because mClosed guards it, so a failed send and the end of
        /// reading don't both report. After it runs, Send drops requests until TheInit resets
        /// mClosed. The queued value is a user-facing Chinese text saying the server connection was
        /// broken.
        /// </summary>
        private void Lost()
        {
            if (mClosed)
            {
                return;
            }
            mClosed = true;
            Enqueue(new Incoming { id = (int)InterRecEvent.SESSION_CLOSED, value = "与服务器的连接已断开" });
        }

        private void Enqueue(Incoming incoming)
        {
            lock (mIncoming)
            {
                mIncoming.Enqueue(incoming);
            }
        }

        /// <summary>
        /// Processes every queued message, including ones queued while it runs. The lock is held
        /// only for Dequeue, so decoding, Apply and listeners never block the reader thread. If
        /// Apply or a listener throws, the current message is lost and the rest stay queued for the
        /// next call.
        /// </summary>
        public void Update()
        {
            while (true)
            {
                Incoming incoming;
                lock (mIncoming)
                {
                    if (mIncoming.Count == 0)
                    {
                        return;
                    }
                    incoming = mIncoming.Dequeue();
                }
                // Local events carry value instead of JSON, e.g. CONNECT with 0 or -1.
                object data = incoming.data != null ? InterWire.Decode(incoming.data) : incoming.value;
                object param = Apply(incoming.id, data);
                // Copied to a local so a listener unsubscribing between the check and the call
                // can't cause a null call.
                InterDispatch dispatch = fdispatchmsg;
                if (dispatch != null)
                {
                    dispatch(incoming.id, param);
                }
                // Runs after the listeners so they can still find a ghost that MAP_BYE is about to
                // remove.
                AfterDispatch(incoming.id, data);
            }
        }

        /// <summary>
        /// Updates the cached model for known ids and returns what listeners receive: the decoded
        /// data itself, except for INTER_NOTIFY_ITEM. Each cast assumes Decode produced exactly
        /// that type; a mismatch throws out of Update.
        /// </summary>
        private object Apply(int id, object data)
        {
            switch ((InterRecEvent)id)
            {
                case InterRecEvent.LIST_CHARACTER:
                    // Replaces the whole list.
                    mCharList = (List<InterChar>)data;
                    break;
                case InterRecEvent.CREATE_CHARACTER:
                    {
                        Dictionary<string, object> result = (Dictionary<string, object>)data;
                        InterChar created = result.ContainsKey("char") ? result["char"] as InterChar : null;
                        // Added only if no character already has that name, so a repeated reply
                        // doesn't duplicate it.
                        if (created != null && !mCharList.Exists(c => c.mName == created.mName))
                        {
                            mCharList.Add(created);
                        }
                    }
                    break;
                case InterRecEvent.CHARACTER_LOAD:
                    mMainCharacter = (InterGhost)data;
                    break;
                case InterRecEvent.MAP_ENTER:
                    mMap = (InterMap)data;
                    if (mMainCharacter != null)
                    {
                        // Ghosts are keyed by their id as a string; the player is put into each
                        // new map's table.
                        mMap.mGhosts[mMainCharacter.mID.ToString()] = mMainCharacter;
                    }
                    break;
                case InterRecEvent.MAP_MEET:
                    {
                        InterGhost ghost = (InterGhost)data;
                        if (mMap != null)
                        {
                            mMap.mGhosts[ghost.mID.ToString()] = ghost;
                        }
                    }
                    break;
                case InterRecEvent.INJURY:
                case InterRecEvent.DIE:
                    {
                        Dictionary<object, object> hit = (Dictionary<object, object>)data;
                        InterGhost ghost;
                        // Convert.ToString gives the same string key whatever numeric type srcid
                        // decoded to, e.g. 1001 becomes "1001".
                        if (mMap != null && mMap.mGhosts.TryGetValue(Convert.ToString(hit["srcid"]), out ghost))
                        {
                            // A hit without newhp sets hp to 0; DIE also marks the ghost dead.
                            ghost.mHp = hit.ContainsKey("newhp") ? (int)hit["newhp"] : 0;
                            if (id == (int)InterRecEvent.DIE)
                            {
                                ghost.mDead = 1;
                            }
                        }
                    }
                    break;
                case InterRecEvent.PLAYER_STATUS:
                    {
                        Dictionary<string, object> change = (Dictionary<string, object>)data;
                        InterStatus status = (InterStatus)change["status"];
                        InterGhost ghost;
                        if (mMap != null && mMap.mGhosts.TryGetValue(Convert.ToString(change["ID"]), out ghost))
                        {
                            // Replaces any status with the same id on that ghost.
                            ghost.mStatus[status.id] = status;
                        }
                    }
                    break;
                case InterRecEvent.PLAYER_INFO:
                    {
                        Dictionary<object, object> info = (Dictionary<object, object>)data;
                        InterGhost ghost = info["ghost"] as InterGhost;
                        if (mMap != null && ghost != null)
                        {
                            // Mini-map ghosts are keyed by the numeric id, not a string.
                            mMap.mMiniGhosts[ghost.mID] = ghost;
                        }
                    }
                    break;
                case InterRecEvent.RES_RUN:
                    {
                        Dictionary<object, object> move = (Dictionary<object, object>)data;
                        if (mMainCharacter != null)
                        {
                            mMainCharacter.mX = (int)move["newx"];
                            mMainCharacter.mY = (int)move["newy"];
                            mMainCharacter.mDir = (int)move["dir"];
                        }
                    }
                    break;
                case InterRecEvent.INTER_NOTIFY_ITEM:
                    {
                        Dictionary<string, object> change = (Dictionary<string, object>)data;
                        int position = (int)change["position"];
                        InterItem item = change.ContainsKey("item") ? change["item"] as InterItem : null;
                        if (mMainCharacter != null)
                        {
                            // No item means the slot was emptied.
                            if (item == null)
                            {
                                mMainCharacter.mItems.Remove(position);
                            }
                            else if (mMainCharacter.mItems.ContainsKey(position) && ((InterItem)mMainCharacter.mItems[position]).mTypeID == item.mTypeID)
                            {
                                InterItem held = (InterItem)mMainCharacter.mItems[position];
                                // If the slot holds the same type, every public field is copied
                                // into the held object so anything referring to it sees the
                                // change; otherwise the new object replaces it.
                                foreach (System.Reflection.FieldInfo field in typeof(InterItem).GetFields())
                                {
                                    field.SetValue(held, field.GetValue(item));
                                }
                            }
                            else
                            {
                                mMainCharacter.mItems[position] = item;
                            }
                        }
                        // Listeners get the slot and show_flags (0 when absent), e.g. {position:
                        // 5, show_flags: 0}, rather than the item.
                        return new Dictionary<string, int> { { "position", position }, { "show_flags", change.ContainsKey("show_flags") ? (int)change["show_flags"] : 0 } };
                    }
                case InterRecEvent.ITEM_DESP:
                    foreach (InterItemDef def in (List<InterItemDef>)data)
                    {
                        mItemDesp2[def.mTypeID] = def;
                    }
                    break;
                case InterRecEvent.SKILL_DEFS:
                    foreach (InterSkillDef def in (List<InterSkillDef>)data)
                    {
                        mSkillDesp[def.mTypeID] = def;
                        if (def.mNear)
                        {
                            // Near skills are also added to the static InterSkill.mNearSkills.
                            InterSkill.mNearSkills.Add(def.mTypeID);
                        }
                    }
                    break;
                case InterRecEvent.MOUNT_DESP:
                    foreach (InterMountDef def in (List<InterMountDef>)data)
                    {
                        mMountDesp[def.mTypeID] = def;
                    }
                    break;
                case InterRecEvent.MOUNT_EXP_CHANGE:
                    if (mMainCharacter != null)
                    {
                        mMainCharacter.mMountSystem = (MountSystem)data;
                    }
                    break;
                case InterRecEvent.NOTIFY_MOUNT_SHOP_DATA:
                    if (mMainCharacter != null)
                    {
                        // Shop data is only ever stored under key 0.
                        mMainCharacter.mMountShopInfoDic[0] = (MountShopInfo)data;
                    }
                    break;
                case InterRecEvent.ACTIVATED_MOUNT:
                    if (mMainCharacter != null)
                    {
                        InterMount mount = (InterMount)data;
                        mMainCharacter.mMounts[mount.mMountDefID] = mount;
                        // Stores the mount by its definition id and marks that id active in
                        // mMountSystem.
                        mMainCharacter.mMountSystem.mActivatedMount = mount.mMountDefID;
                    }
                    break;
                case InterRecEvent.GAME_MONEY_CHANGE:
                    if (mMainCharacter != null)
                    {
                        Dictionary<object, object> money = (Dictionary<object, object>)data;
                        // The values are deltas: a gm_change of -50 on 200 gives 150.
                        mMainCharacter.mGameMoney += (int)money["gm_change"];
                        mMainCharacter.mVCoin += (int)money["vc_change"];
                        mMainCharacter.mGameMoneyBind += (int)money["gmb_change"];
                        mMainCharacter.mVCoinBind += (int)money["vcb_change"];
                    }
                    break;
                case InterRecEvent.CHARACTER_UPDATE:
                    if (mMainCharacter != null)
                    {
                        // Copies each key onto the public field of the same name; see SetFields.
                        SetFields(mMainCharacter, (Dictionary<string, object>)data);
                    }
                    break;
                case InterRecEvent.CLIENT_STATE:
                    SetFields(this, (Dictionary<string, object>)data);
                    if (((Dictionary<string, object>)data).ContainsKey("shenqi"))
                    {
                        // shenqi goes into a static on InterItemDef, not into a field here.
                        InterItemDef.shenqi = (Dictionary<int, Dictionary<string, int>>)((Dictionary<string, object>)data)["shenqi"];
                    }
                    break;
                case InterRecEvent.EXPERIENCE_CHANGE:
                    if (mMainCharacter != null)
                    {
                        // Delta added to the current experience.
                        mMainCharacter.mExperience += (int)((Dictionary<object, object>)data)["ExperienceChangeValue"];
                    }
                    break;
                case InterRecEvent.FRIEND_LIST:
                    if (mMainCharacter != null)
                    {
                        mMainCharacter.mFriends = (Dictionary<object, object>)data;
                    }
                    break;
                case InterRecEvent.GUILD_LIST:
                    foreach (InterGuild guild in (List<InterGuild>)data)
                    {
                        // Merges by name; guilds missing from this list stay in the table.
                        mGuildList[guild.mName] = guild;
                    }
                    break;
                case InterRecEvent.GUILD_INFO:
                case InterRecEvent.GUILD_MEMBERS:
                case InterRecEvent.GET_GUILD_INFO:
                    {
                        InterGuild guild = (InterGuild)data;
                        mGuildList[guild.mName] = guild;
                    }
                    break;
                case InterRecEvent.VCOIN_SHOP_LIST:
                    {
                        Dictionary<object, object> shop = (Dictionary<object, object>)data;
                        // A new NPC object is built for each list, holding the sender id and its
                        // goods.
                        mVcoinShopNpcID = (uint)shop["srcid"];
                        mVcoinShopNpc = new InterNPC { mID = mVcoinShopNpcID, mNpcGoods = (List<InterGoods>)shop["data"] };
                    }
                    break;
            }
            // Ids not handled above pass their data through unchanged.
            return data;
        }

        private void AfterDispatch(int id, object data)
        {
            if (id == (int)InterRecEvent.MAP_BYE && mMap != null)
            {
                // data is the departed ghost's id, converted to the string key that mGhosts uses.
                mMap.mGhosts.Remove(Convert.ToString(data));
            }
        }

        /// <summary>
        /// For each key, sets the public instance field with exactly that name; unknown keys are
        /// skipped. A value of another type goes through Convert.ChangeType, e.g. a long 5 into an
        /// int field; an unconvertible value throws.
        /// </summary>
        private static void SetFields(object target, Dictionary<string, object> values)
        {
            foreach (KeyValuePair<string, object> pair in values)
            {
                FieldInfo field = target.GetType().GetField(pair.Key, BindingFlags.Public | BindingFlags.Instance);
                if (field == null)
                {
                    continue;
                }
                object value = pair.Value;
                if (value != null && !field.FieldType.IsInstanceOfType(value))
                {
                    value = Convert.ChangeType(value, field.FieldType);
                }
                field.SetValue(target, value);
            }
        }

        /// <summary>
        /// The frame is built before taking the lock. The write and flush happen inside it, so
        /// frames sent from different threads never interleave. Requests are dropped silently when
        /// no stream is open or the session is closed, and a write failure marks the session lost.
        /// </summary>
        private void Send(InterRequest request, params object[] args)
        {
            byte[] frame = InterWire.Frame(InterWire.Request((int)request, args));
            lock (mSendLock)
            {
                if (mStream == null || mClosed)
                {
                    return;
                }
                try
                {
                    mStream.Write(frame, 0, frame.Length);
                    mStream.Flush();
                }
                catch (Exception)
                {
                    Lost();
                }
            }
        }

        public void Authenticate(int type, string token, int version, int param)
        {
            // Like every request below, it does nothing until the connection is open.
            Send(InterRequest.Authenticate, type, token, version, param);
        }

        public void ListCharacter(int gameArea)
        {
            Send(InterRequest.ListCharacter, gameArea);
        }

        public void CreateCharacter(string name, int job, int gender, int area, string extra)
        {
            Send(InterRequest.CreateCharacter, name, job, gender, area, extra);
        }

        public void DeleteCharacter(string name)
        {
            Send(InterRequest.DeleteCharacter, name);
        }

        public void EnterGame(string name)
        {
            Send(InterRequest.EnterGame, name);
        }

        public void Ping(object param1, object param2)
        {
            Send(InterRequest.Ping, param1, param2);
        }

        public void UpdateChinaLimit(string name, string idCard, int isChild)
        {
            Send(InterRequest.UpdateChinaLimit, name, idCard, isChild);
        }

        public void Walk(int dir, int x, int y)
        {
            // Pre-incremented, so with mMoveStep at 0 the first move sends 1; Run and SlowWalk
            // share this counter.
            Send(InterRequest.Walk, dir, x, y, ++mMoveStep);
        }

        /// <summary>
        /// Request method, separate from the private Run(string, int) that the reader thread uses.
        /// </summary>
        public void Run(int dir, int x, int y)
        {
            Send(InterRequest.Run, dir, x, y, ++mMoveStep);
        }

        public void SlowWalk(int dir, int x, int y)
        {
            Send(InterRequest.SlowWalk, dir, x, y, ++mMoveStep);
        }

        public void Turn(int dir)
        {
            Send(InterRequest.Turn, dir);
        }

        public void MainPlayerLocalPosition(int x, int y, int dir)
        {
            Send(InterRequest.MainPlayerLocalPosition, x, y, dir);
        }

        public void Fly(string map, int x, int y, int type, string target, int param)
        {
            Send(InterRequest.Fly, map, x, y, type, target, param);
        }

        /// <summary>
        /// param defaults to 0 when the caller leaves it out.
        /// </summary>
        public void UseSkill(int skill, int x, int y, uint target, int param = 0)
        {
            Send(InterRequest.UseSkill, skill, x, y, target, param);
        }

        public void ChangeAttackMode(int mode)
        {
            Send(InterRequest.ChangeAttackMode, mode);
        }

        public void PickUp(uint id)
        {
            Send(InterRequest.PickUp, id);
        }

        public void CollectPlant(uint id)
        {
            Send(InterRequest.CollectPlant, id);
        }

        public void BagUseItem(int position, int typeId, int count)
        {
            Send(InterRequest.BagUseItem, position, typeId, count);
        }

        public void DropItem(int position, int typeId)
        {
            Send(InterRequest.DropItem, position, typeId);
        }

        public void DestoryItem(int position, int typeId)
        {
            Send(InterRequest.DestoryItem, position, typeId);
        }

        public void DivideItem(int position, int count)
        {
            Send(InterRequest.DivideItem, position, count);
        }

        public void ItemPositionExchange(int from, int to)
        {
            Send(InterRequest.ItemPositionExchange, from, to);
        }

        public void UndressItem(int position)
        {
            Send(InterRequest.UndressItem, position);
        }

        public void SortItem(int bagType)
        {
            Send(InterRequest.SortItem, bagType);
        }

        public void GetItemDesp(int typeId, string name = "")
        {
            Send(InterRequest.GetItemDesp, typeId, name);
        }

        public void GetSkillDesp(int typeId, int level)
        {
            Send(InterRequest.GetSkillDesp, typeId, level);
        }

        public void GetMountDesp(int typeId)
        {
            Send(InterRequest.GetMountDesp, typeId);
        }

        public void NpcTalk(int npcId, string msg)
        {
            Send(InterRequest.NpcTalk, npcId, msg);
        }

        public void IconTalk(string name, string param, string msg)
        {
            Send(InterRequest.IconTalk, name, param, msg);
        }

        public void ServerScript(string script)
        {
            Send(InterRequest.ServerScript, script);
        }

        public void PlayerTalk(int seed, string msg)
        {
            Send(InterRequest.PlayerTalk, seed, msg);
        }

        public void NpcShop(uint npcId, int page)
        {
            Send(InterRequest.NpcShop, npcId, page);
        }

        public void NpcBuy(uint shopId, int page, int position, int goodId, int typeId, int count)
        {
            Send(InterRequest.NpcBuy, shopId, page, position, goodId, typeId, count);
        }

        public void NpcRepair(uint shopId, int position, int typeId, int type)
        {
            Send(InterRequest.NpcRepair, shopId, position, typeId, type);
        }

        public void BatchNpcSell(uint shopId, int[] typeIds)
        {
            // The whole array is sent as a single argument.
            Send(InterRequest.BatchNpcSell, shopId, typeIds);
        }

        public void VcoinShopList(int type, int page)
        {
            Send(InterRequest.VcoinShopList, type, page);
        }

        public void FreshVcoin()
        {
            // Sends the request id with an empty argument list.
            Send(InterRequest.FreshVcoin);
        }

        public void ReqToBuyVip(int type)
        {
            Send(InterRequest.ReqToBuyVip, type);
        }

        public void GetVipinfo(int vip)
        {
            Send(InterRequest.GetVipinfo, vip);
        }

        public void GetGift(int type)
        {
            Send(InterRequest.GetGift, type);
        }

        public void NormalChat(string text, int itemPosition)
        {
            Send(InterRequest.NormalChat, text, itemPosition);
        }

        public void WorldChat(string text, int itemPosition)
        {
            Send(InterRequest.WorldChat, text, itemPosition);
        }

        public void GroupChat(string text, int itemPosition)
        {
            Send(InterRequest.GroupChat, text, itemPosition);
        }

        public void GuildChat(string text, int itemPosition)
        {
            Send(InterRequest.GuildChat, text, itemPosition);
        }

        public void HornChat(string text, int itemPosition)
        {
            Send(InterRequest.HornChat, text, itemPosition);
        }

        public void PrivateChat(string target, string text, int itemPosition)
        {
            Send(InterRequest.PrivateChat, target, text, itemPosition);
        }

        public void FriendChange(string name, int operation)
        {
            Send(InterRequest.FriendChange, name, operation);
        }

        public void FriendFresh()
        {
            Send(InterRequest.FriendFresh);
        }

        public void InfoPlayer(string name)
        {
            Send(InterRequest.InfoPlayer, name);
        }

        public void FastTeam(string name)
        {
            Send(InterRequest.FastTeam, name);
        }

        public void AgreeInviteGroup(string name, int inviteId)
        {
            Send(InterRequest.AgreeInviteGroup, name, inviteId);
        }

        public void AgreeJoinGroup(string name)
        {
            Send(InterRequest.AgreeJoinGroup, name);
        }

        public void TradeInvite(string name)
        {
            Send(InterRequest.TradeInvite, name);
        }

        public void AgreeTradeInvite(string name)
        {
            Send(InterRequest.AgreeTradeInvite, name);
        }

        public void TradeAddItem(int position, int typeId)
        {
            Send(InterRequest.TradeAddItem, position, typeId);
        }

        public void TradeAddGameMoney(int money)
        {
            Send(InterRequest.TradeAddGameMoney, money);
        }

        public void TradeAddVcoin(int vcoin)
        {
            Send(InterRequest.TradeAddVcoin, vcoin);
        }

        public void TradeSubmit()
        {
            Send(InterRequest.TradeSubmit);
        }

        public void CloseTrade()
        {
            Send(InterRequest.CloseTrade);
        }

        public void OpenMail()
        {
            Send(InterRequest.OpenMail);
        }

        public void GetMailTitle(int index)
        {
            Send(InterRequest.GetMailTitle, index);
        }

        public void GetMailData(int index)
        {
            Send(InterRequest.GetMailData, index);
        }

        public void GetMailItem(int index)
        {
            Send(InterRequest.GetMailItem, index);
        }

        public void ListGuild(int page)
        {
            Send(InterRequest.ListGuild, page);
        }

        public void GetGuildInfo(string guild, int type)
        {
            Send(InterRequest.GetGuildInfo, guild, type);
        }

        public void ListGuildMember(string guild, int type)
        {
            Send(InterRequest.ListGuildMember, guild, type);
        }

        public void CreateGuild(string name, int type)
        {
            Send(InterRequest.CreateGuild, name, type);
        }

        public void JoinGuild(string name, int type)
        {
            Send(InterRequest.JoinGuild, name, type);
        }

        public void UnapplyGuild(string name)
        {
            Send(InterRequest.UnapplyGuild, name);
        }

        public void LeaveGuild()
        {
            Send(InterRequest.LeaveGuild);
        }

        public void SetGuildInfo(string guild, string desp, string notice)
        {
            Send(InterRequest.SetGuildInfo, guild, desp, notice);
        }

        public void ChangeGuildSet(string guild, int set)
        {
            Send(InterRequest.ChangeGuildSet, guild, set);
        }

        public void ChangeGuildMemberTitle(string guild, string member, int title)
        {
            Send(InterRequest.ChangeGuildMemberTitle, guild, member, title);
        }

        public void Donate(int type)
        {
            Send(InterRequest.Donate, type);
        }

        public void GuildBuy(int page, int position, int count)
        {
            Send(InterRequest.GuildBuy, page, position, count);
        }

        public void ReqGuildShop(int page)
        {
            Send(InterRequest.ReqGuildShop, page);
        }

        public void GetChartInfo(int type, int page)
        {
            Send(InterRequest.GetChartInfo, type, page);
        }

        public void GetChartPlayerFacade(string name)
        {
            Send(InterRequest.GetChartPlayerFacade, name);
        }

        public void OperatorMount(int operation, int param)
        {
            Send(InterRequest.OperatorMount, operation, param);
        }

        public void UpgradeEquip(int position, int stoneTypeId, int type)
        {
            Send(InterRequest.UpgradeEquip, position, stoneTypeId, type);
        }

        public void EquipPrayerUpgrade(int position, int index = 0)
        {
            Send(InterRequest.EquipPrayerUpgrade, position, index);
        }

        public void ExtractUpgradeStone(int position, int luckPosition, int typeId)
        {
            Send(InterRequest.ExtractUpgradeStone, position, luckPosition, typeId);
        }

        public void SuperEquipComposite(int position1, int position2, int position3, int position4, int position5, int luckPosition, int count)
        {
            Send(InterRequest.SuperEquipComposite, position1, position2, position3, position4, position5, luckPosition, count);
        }

        public void DoGemStoneFusion(int position1, int position2, int position3, int position4, int typeId, int position, int typeId2, int count)
        {
            Send(InterRequest.DoGemStoneFusion, position1, position2, position3, position4, typeId, position, typeId2, count);
        }

        public void DoGemStoneInlay(int stone1, int stone2, int stone3, int stone4, int barId)
        {
            Send(InterRequest.DoGemStoneInlay, stone1, stone2, stone3, stone4, barId);
        }

        /// <summary>
        /// Sends the DestroyStone request.
        /// </summary>
        public void netReqDestroyStone(int barId, int hole, int param)
        {
            Send(InterRequest.DestroyStone, barId, hole, param);
        }

        public void GetFromTreasuresDepot(int position, int depot)
        {
            Send(InterRequest.GetFromTreasuresDepot, position, depot);
        }

        public void RecoverEquipmentFromTreasuresDepot(int depot)
        {
            Send(InterRequest.RecoverEquipmentFromTreasuresDepot, depot);
        }

        public void SortTreasureDepot(int depot)
        {
            Send(InterRequest.SortTreasureDepot, depot);
        }

        /// <summary>
        /// Maps an upgrade count to a fraction: 35 gives 0.35, since the division is done in float.
        /// </summary>
        public float GetCompleteUpgradePercent(int upgradeCount)
        {
            return upgradeCount / 100f;
        }

        /// <summary>
        /// Builds tooltip strings keyed by field name, and returns an empty dictionary without a
        /// definition. item may be null, in which case only definition values are shown. Attribute
        /// lines end with &lt;br&gt;.
        /// </summary>
        public Dictionary<string, string> ItemTip(InterItem item, InterItemDef def, InterItem compareItem, InterItemDef compareDef, bool showStrong, bool shop, bool strong, int targetId)
        {
            Dictionary<string, string> tip = new Dictionary<string, string>();
            if (def == null)
            {
                return tip;
            }
            tip["Name"] = def.mName;
            // The item's own power is used when positive, otherwise the definition's.
            tip["Power"] = item != null && item.mComat_effectiveness > 0 ? item.mComat_effectiveness.ToString() : def.mComatEffectiveness.ToString();
            // Need and SellPrice hold empty strings when zero, whereas UpgradeCount, Dissipative
            // and Strengthen are left out entirely.
            tip["Need"] = def.mNeedParam > 0 ? "需要等级: " + def.mNeedParam : string.Empty;
            if (item != null && item.mUpgradeCount > 0)
            {
                tip["UpgradeCount"] = "+" + item.mUpgradeCount;
            }
            if (item != null && InterItemDef.IsDissipative(def.mTypeID))
            {
                // The stack count comes from mZipNum, and only for types that IsDissipative
                // accepts.
                tip["Dissipative"] = "数量: " + item.mZipNum;
            }
            StringBuilder attr = new StringBuilder();
            // Each range adds the item's bonuses to the definition's values; see AppendRange.
            AppendRange(attr, "攻击", def.mDC, def.mDCMax, item == null ? 0 : item.mAddDC, item == null ? 0 : item.mAddDCMax);
            AppendRange(attr, "魔法", def.mMC, def.mMCMax, item == null ? 0 : item.mAddMC, item == null ? 0 : item.mAddMCMax);
            AppendRange(attr, "道术", def.mSC, def.mSCMax, item == null ? 0 : item.mAddSC, item == null ? 0 : item.mAddSCMax);
            AppendRange(attr, "防御", def.mAC, def.mACMax, item == null ? 0 : item.mAddAC, item == null ? 0 : item.mAddACMax);
            AppendRange(attr, "魔御", def.mMAC, def.mMACMax, item == null ? 0 : item.mAddMAC, item == null ? 0 : item.mAddMACMax);
            if (def.mMaxHp > 0)
            {
                // Shown only when the definition has HP; the item's bonus is added but never
                // appears on its own.
                attr.Append("生命: ").Append(def.mMaxHp + (item == null ? 0 : item.mAddHp)).Append("<br>");
            }
            if (def.mMaxMp > 0)
            {
                attr.Append("魔法值: ").Append(def.mMaxMp + (item == null ? 0 : item.mAddMp)).Append("<br>");
            }
            tip["Attribute"] = attr.ToString();
            // Requires the strong flag and a positive sum of the five strength values; the text
            // lists only HP, defence and attack.
            if (strong && item != null && item.mStrongHp + item.mStrongAc + item.mStrongDc + item.mStrongMc + item.mStrongSc > 0)
            {
                tip["Strengthen"] = "强化: 生命+" + item.mStrongHp + " 防御+" + item.mStrongAc + " 攻击+" + item.mStrongDc;
            }
            tip["SellPrice"] = def.mPrice > 0 ? "售价: " + def.mPrice : string.Empty;
            tip["Desp"] = def.mDesp2;
            return tip;
        }

        /// <summary>
        /// Writes "name: min-max&lt;br&gt;" with bonuses added, so 5-10 with bonuses 1 and 2 gives
        /// 6-12. Skipped when all four values sum to zero.
        /// </summary>
        private static void AppendRange(StringBuilder text, string name, int min, int max, int addMin, int addMax)
        {
            if (min + max + addMin + addMax == 0)
            {
                return;
            }
            text.Append(name).Append(": ").Append(min + addMin).Append("-").Append(max + addMax).Append("<br>");
        }
    }
}
