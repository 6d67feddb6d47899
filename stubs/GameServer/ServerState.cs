// Stand-in for what the game servers remember: accounts, login tokens, characters with their bag and money, mail, tasks, claimed gifts, counted times spent (the dungeon), dungeons cleared, lottery wheels, guilds, who is online, when each character last entered and when the server started.
using System;
using System.Collections.Generic;
using InterMsg;

namespace GameServer
{
    public class ServerState
    {
        public readonly object Lock = new object();
        public readonly World World;
        public readonly ServerSettings Settings;
        public readonly Dictionary<string, Account> Accounts = new Dictionary<string, Account>();
        public readonly Dictionary<string, string> Tokens = new Dictionary<string, string>();
        public readonly Dictionary<string, List<Mail>> Mails = new Dictionary<string, List<Mail>>();
        public readonly Dictionary<string, Dictionary<int, bool>> Tasks = new Dictionary<string, Dictionary<int, bool>>();
        public readonly Dictionary<string, HashSet<string>> Claims = new Dictionary<string, HashSet<string>>();
        public readonly Dictionary<string, Dictionary<string, int>> Spent = new Dictionary<string, Dictionary<string, int>>();
        public readonly Dictionary<string, Dictionary<string, int>> Cleared = new Dictionary<string, Dictionary<string, int>>();
        public readonly Dictionary<string, HashSet<int>> PrayLocks = new Dictionary<string, HashSet<int>>();
        public readonly Dictionary<string, LuckWheelState> LuckWheels = new Dictionary<string, LuckWheelState>();
        public readonly List<string> LuckWheelWins = new List<string>();
        public readonly Dictionary<string, InterGuild> Guilds = new Dictionary<string, InterGuild>();
        public readonly Dictionary<string, string> MapOf = new Dictionary<string, string>();
        public readonly Dictionary<string, DateTimeOffset> Entered = new Dictionary<string, DateTimeOffset>();
        public readonly List<Session> Sessions = new List<Session>();
        public DateTimeOffset Started = DateTimeOffset.UtcNow;
        private uint mNextId = 10000;
        private int mNextGroup = 1;

        public ServerState(World world, ServerSettings settings)
        {
            World = world;
            Settings = settings;
        }

        public string IssueToken(string login)
        {
            lock (Lock)
            {
                string token = Guid.NewGuid().ToString("N");
                Tokens[token] = login;
                if (!Accounts.ContainsKey(login))
                {
                    Accounts[login] = new Account { Name = login };
                }
                return token;
            }
        }

        public int NextGroupId()
        {
            return mNextGroup++;
        }

        public LuckWheelState LuckWheel(string name)
        {
            LuckWheelState wheel;
            if (!LuckWheels.TryGetValue(name, out wheel))
            {
                wheel = LuckWheels[name] = new LuckWheelState { draws = World.luckWheel.draws };
            }
            return wheel;
        }

        public InterGhost FindCharacter(string name)
        {
            foreach (Account account in Accounts.Values)
            {
                InterGhost ghost = account.Characters.Find(c => c.mName == name);
                if (ghost != null)
                {
                    return ghost;
                }
            }
            return null;
        }

        public Session Online(string name)
        {
            return Sessions.Find(s => s.Character != null && s.Character.mName == name);
        }

        public InterGhost NewCharacter(string name, int job, int gender)
        {
            World.StartState start = World.start;
            InterGhost ghost = new InterGhost();
            ghost.mID = mNextId++;
            ghost.mName = name;
            ghost.mType = 501;
            ghost.mJob = ghost.mGhostJob = job;
            ghost.mGender = ghost.mGhostGender = gender;
            ghost.mLevel = start.level;
            ghost.mHp = ghost.mMaxHp = start.hp;
            ghost.mMp = ghost.mMaxMp = start.mp;
            ghost.mExperienceNext = start.experienceNext;
            ghost.mGameMoney = start.gameMoney;
            ghost.mVCoin = start.vcoin;
            ghost.mVCoinBind = start.vcoinBind;
            ghost.mX = start.x;
            ghost.mY = start.y;
            ghost.mDir = 4;
            ghost.mAttackMode = 101;
            ghost.mNameColor = 0xffffff;
            foreach (KeyValuePair<string, int> attribute in start.attributes)
            {
                typeof(InterGhost).GetField(attribute.Key).SetValue(ghost, attribute.Value);
            }
            foreach (World.StartItem item in start.items)
            {
                InterItem startItem = NewItem(item.woman != 0 && gender == 201 ? item.woman : item.typeId, item.position, item.count);
                startItem.mUpgradeCount = item.upgrade;
                ghost.mItems[item.position] = startItem;
            }
            List<int> skills;
            if (start.skills.TryGetValue(job.ToString(), out skills))
            {
                foreach (int skill in skills)
                {
                    ghost.mSkills[skill] = new InterSkill { mTypeID = skill, mLevel = 1 };
                }
            }
            World.mount.Start(ghost, World.mounts);
            List<Mail> mails = new List<Mail>();
            foreach (World.StartMail startMail in start.mails)
            {
                Mail mail = new Mail { Index = mails.Count + 1, Title = startMail.title, Content = startMail.content, Time = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds() };
                foreach (World.StartItem item in startMail.items)
                {
                    mail.Items.Add(NewItem(item.typeId, -1, item.count));
                }
                mails.Add(mail);
            }
            Mails[name] = mails;
            Tasks[name] = new Dictionary<int, bool>();
            foreach (int task in start.tasks)
            {
                Tasks[name][task] = false;
            }
            return ghost;
        }

        public InterItem NewItem(int typeId, int position, int count)
        {
            InterItem item = new InterItem();
            item.mTypeID = typeId;
            item.mPosition = position;
            item.mZipNum = count;
            InterItemDef def = World.Item(typeId);
            if (def != null)
            {
                item.mSubType = def.SubType;
                item.mQuality = def.mQuality;
                item.mDuration = item.mDuraMax = def.mDurationMax;
                item.mLuck = def.mLuck;
                item.mCritRate = def.mCritRate;
                item.mComat_effectiveness = def.mComatEffectiveness;
            }
            return item;
        }

        public static InterChar ToChar(InterGhost ghost)
        {
            return new InterChar { mName = ghost.mName, mJob = ghost.mJob, mGender = ghost.mGender, mLevel = ghost.mLevel };
        }
    }
}
