/*
 * Static hub for shared game state: the network client, UI receiver objects, paths, server
 * settings, sounds, atlases and fonts. Most of these fields are public and start unassigned, so
 * they must be filled before the helpers that read them run. The helpers play UI sounds through
 * one shared AudioSource and map screen points to pixel and tile coordinates. They also decode hex
 * control strings into bit lists, read and write whole files, and post debug or alert text through
 * MsgDispatch. Constant tables for floors, jobs, genders and auto-connect steps sit alongside.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Text;

using System;
using InterMsg;
using AFEngine;

using InterSource;

public class Global
{
		/// <summary>
		/// checkBagFull locks and enumerates this client's main character item collection, so it
		/// must be assigned before that call.
		/// </summary>
		public static InterMsg.InterClient mInterClient;
        public static GameObject mGameReceive;
       
        public static GameObject mUIReceive;
    	public static GameObject SelectItemEffect;
    	public static UIAnchor mRTAnchor;
        public static UIMsgReceive uiMsgReceive;
		/// <summary>
		/// All four sound helpers share this single source, and each one stops whatever is playing
		/// first, so a new UI sound cuts off the previous one.
		/// </summary>
		public static AudioSource UIOpen;

		public static NetLoadData netload = new NetLoadData ();

        public static string APP_Path;
        public static string AF_PATH;//总路径
        public static string ASSERT_PATH; //资源路径
        public static string INTER_ASSET_PATH; // 精灵路径

        public static TextureFormat TextureFormatMode;

        public static string server;
        public static string serverIP;
        public static int serverPort;
        public static string serverkey;
        public static string serverRes;
        public static string platAsset;


        public static Texture2D BlankBg;
        public static AudioClip buttonsound;
        public static AudioClip interfacesound;
        public static AudioClip mTabClickSound;
        public static AudioClip skillPageSound;

        public static UIAtlas ItemAtlas;
        public static UIAtlas gameUI2;

        public static UIFont  mFont14;
        public static UIFont RankFont;
        public static UIFont ShouChongFont;
        public static UIFont LiBaoMoney;
        public static UIFont QiangHuaFont;
        public static UIFont UpGradeFont;
        public static UIFont ZDLFont;
    	
    	
    	public static int eightDiagramsLeftMin = 0;
		public static string FindRoadTips1 = "请先离开副本！";
		public static string FindRoadTips2 = "无法到达指定地点，请先传送回城！";
		public static string FindRoadTips3 = "对不起，无法自动寻路到该目的地，请重新选择目的地！";
		public static string FindRoadTips4 = "此区域无法移动！";
		public static string FindRoadTips5 = "该地图不能通过定位自动到达！";
        public static string FindRoadTips6 = "该地图禁止传送！";
		
		public static bool ReplaceWelcomeName = true;

		public static string saveLastWords;
		public static string saveLastName;
		public static int lastChatType;

		/// <summary>
		/// Only a non-empty alert reaches Alert; the default empty argument shows nothing.
		/// </summary>
		public static void FindRoadTip(string alert = ""){
       		if(!string.IsNullOrEmpty(alert)) {
       		   Alert(alert);
       		}
		}
        /// <summary>
        /// Returns the stored "the_best_ip" preference when it exists and is non-empty; otherwise
        /// it returns config.defaultIP.
        /// </summary>
        public static string GetBestIP()
        {
            string bestIP = config.defaultIP;
            if (PlayerPrefs.HasKey("the_best_ip") && !String.IsNullOrEmpty(PlayerPrefs.GetString("the_best_ip")))
            {
                bestIP = PlayerPrefs.GetString("the_best_ip");
            }
            return bestIP;
        }

        /// <summary>
        /// Plays the button clip at half volume as fully 2D sound (spatialBlend 0). When the
        /// "isIncidentalMusicOn" preference is 1, it returns after the stop step, so the current
        /// sound is silenced and nothing new starts.
        /// </summary>
        public static void OpenCloseSound()
        {
            if (UIOpen != null)
            {
                if (UIOpen.isPlaying)
                {
                    UIOpen.Stop();
                }

                if (PlayerPrefs.GetInt("isIncidentalMusicOn") == 1)
                {
                    return;
                }

                UIOpen.clip = buttonsound;
                UIOpen.volume = 0.5f;
                UIOpen.spatialBlend = 0.0f;
                if (UIOpen.enabled)
                {
                    UIOpen.Play();
                }
            }
        }
        /// <summary>
        /// Same steps as OpenCloseSound but with the interface clip, including the early return
        /// when "isIncidentalMusicOn" is 1.
        /// </summary>
        public static void UIOpenSound()
        {
            if (UIOpen != null)
            {
                if (UIOpen.isPlaying)
                {
                    UIOpen.Stop();
                }

                if (PlayerPrefs.GetInt("isIncidentalMusicOn") == 1)
                {
                    return;
                }

                UIOpen.clip = interfacesound;
                UIOpen.volume = 0.5f;
                UIOpen.spatialBlend = 0.0f;
                if (UIOpen.enabled)
                {
                    UIOpen.Play();
                }
            }
        }

        /// <summary>
        /// Unlike OpenCloseSound and UIOpenSound, this does not read the "isIncidentalMusicOn"
        /// preference, so it plays whenever the source exists and is enabled.
        /// </summary>
        public static void PlayTabSound()
        {
            if (UIOpen != null)
            {
                if (UIOpen.isPlaying)
                {
                    UIOpen.Stop();
                }

                UIOpen.clip = mTabClickSound;
                UIOpen.volume = 0.5f;
                UIOpen.spatialBlend = 0.0f;
                if (UIOpen.enabled)
                {
                    UIOpen.Play();
                }
            }
        }
        /// <summary>
        /// Same as PlayTabSound with the skill page clip, and also ignores the preference.
        /// </summary>
        public static void PlaySkillPageSound()
        {
            if (UIOpen != null)
            {
                if (UIOpen.isPlaying)
                {
                    UIOpen.Stop();
                }

                UIOpen.clip = skillPageSound;
                UIOpen.volume = 0.5f;
                UIOpen.spatialBlend = 0.0f;
                if (UIOpen.enabled)
                {
                    UIOpen.Play();
                }
            }
        }
    	
    	/// <summary>
    	/// Starts from a 0x0 RGB24 texture, which LoadImage resizes to the decoded PNG or JPG.
    	/// Clamp wrap keeps edge pixels from tiling. Null input gives null.
    	/// </summary>
    	public static Texture2D byte2texture(byte[] bytes)
        {
            if (bytes == null)
            {
                return null;
            }
            Texture2D localTexture2D = new Texture2D(0, 0, TextureFormat.RGB24, false);
            localTexture2D.LoadImage(bytes);
            localTexture2D.wrapMode = TextureWrapMode.Clamp;
            return localTexture2D;
        }
        /// <summary>
        /// Loads raw image bytes stored as a TextAsset under Resources and decodes them with
        /// byte2texture; a missing asset gives null.
        /// </summary>
        public static Texture TextAssetToTexture(string path)
        {
            var textAsset = Resources.Load(path, typeof(TextAsset)) as TextAsset;
            if (textAsset != null)
                return byte2texture(textAsset.bytes);
            return null;
        }
    	
    	/// <summary>
    	/// Milliseconds since startup, with the fraction truncated by the uint cast; for example
    	/// 12.3456 s becomes 12345.
    	/// </summary>
    	public static uint getTime() {
			float time;
			time = Time.realtimeSinceStartup;
			time = time*1000;
			return (uint)time;
		}

        /// <summary>
        /// Loads the texture on first call and caches it. If the load fails, BlankBg stays null and
        /// the next call tries again.
        /// </summary>
        public static Texture2D getBlankBg()
        {
            if (BlankBg == null)
            {
                BlankBg = Resources.Load("GameController/default", typeof(Texture2D)) as Texture2D;
                return BlankBg;
            }
            return BlankBg;
        }

        /// <summary>
        /// Converts a screen point to world space with the main camera, then divides by
        /// GameMsgReceive.GameScale; for example, with GameScale 0.01, world x 4.8 becomes pixel x
        /// 480.
        /// </summary>
        public static Vector2 ScreenToPiex(float x, float y) {
			Vector2 piexPos;
			float scale = 1.0f / GameMsgReceive.GameScale;
			Vector3 m_P = Camera.main.ScreenToWorldPoint(new Vector3(x, y, 0)); //屏幕转世界坐标
			piexPos = new Vector2(m_P.x * scale, m_P.y * scale);  //世界坐标转像素坐标
			return piexPos;
		}

		/// <summary>
		/// Same pixel conversion, then divides by 48 horizontally and 32 vertically, so pixel (480,
		/// 320) becomes (10, 10). The result is not rounded, so callers get fractional tile
		/// positions.
		/// </summary>
		public static Vector2 ScreenToLogic(float x, float y) {
			Vector2 Pos;
			float scale = 1.0f / GameMsgReceive.GameScale;
			Vector3 m_P = Camera.main.ScreenToWorldPoint(new Vector3(x, y, 0));
			Vector2 piexPos = new Vector2(m_P.x * scale, m_P.y * scale);  //世界坐标转像素坐标
			
			Pos = new Vector2(piexPos.x / 48, piexPos.y / 32); 
			return Pos;
		}



		/// <summary>
		/// Walks the hex string from its last character to its first and appends four entries per
		/// digit, lowest bit first, so index 0 is the least significant bit of the whole number.
		/// For "A1": '1' gives 1,0,0,0 and 'A' gives 0,1,0,1. An empty string gives an empty list,
		/// and a non-hex character makes Convert.ToInt32 throw.
		/// </summary>
		public static List<int> ControlList(string control) {
			List<int> ShowButton = new List<int>();

			int mask = 0x1;
			int byt = 0;

			for (int pos = 0; pos < control.Length; pos++) {
				string s = control.Substring(control.Length - 1 - pos, 1);
				int htox = System.Convert.ToInt32(s, 16);  //转16进制数
				for(int i = 0; i <= 3 ;i++){
					if((mask & htox) != 0){
						byt = 1;
					}
					else {
						byt = 0;
					}
					ShowButton.Add( byt);
					htox = htox >> 1;
				}
			}
			return ShowButton;
		}
		
		
		/// <summary>
		/// Reads conut entries from start and treats the first entry as the most significant bit.
		/// On the "A1" list above, start 4 and conut 4 read 0,1,0,1, which gives 0→1→2→5. The
		/// nibble therefore comes back in reverse bit order ('A' yields 5). An index past the list
		/// end throws.
		/// </summary>
		public static int getControlList(List<int> showlist, int start, int conut) {
			
			int show = 0;
			for(int i = 0; i < conut; i++){
				show = show * 2 + showlist[start + i];
			}
			return show;		
		}

       /// <summary>
       /// Posts the text through MsgDispatch under a fixed message id.
       /// </summary>
       public static void AFDebug(string msg)
       {
            AFEngine.MsgDispatch.SendMsg(32861, msg, false);
   
       }
       /// <summary>
       /// Posts the text through MsgDispatch under a different fixed id; FindRoadTip routes its
       /// tips here.
       /// </summary>
       public static void Alert(string msg)
       {
           AFEngine.MsgDispatch.SendMsg(32834, msg, false);
       }

       /// <summary>
       /// Opens the "afmenu" UI with a message whose menu is the window name; the message carries
       /// no option.
       /// </summary>
       public static void OpenAFMenuWindow(string windowName)
       {
           AFUIManager.GetInstance().Open("afmenu", new FullShieldWindowMsg(windowName, null, null), null);
       }


       /// <summary>
       /// Keeps key up to and including its last non-digit character. For "ab12c3", RemoveNumber
       /// gives "abc", the last 'c' is at index 4, and the result is "ab12c". An empty or all-digit
       /// key returns an empty string.
       /// </summary>
       public static string RemoveLastNum(string key)
       {
           string getNum = Global.RemoveNumber(key);
           if (getNum == string.Empty)
           {
               return string.Empty;
           }

           string lastNumStr = getNum.Substring(getNum.Length - 1);
           int lastNumIndex = key.LastIndexOf(lastNumStr);
           return key.Substring(0,lastNumIndex+1);
       }

        /// <summary>
        /// Deletes every character that matches \d, for example "a1b2" becomes "ab".
        /// </summary>
        public static string RemoveNumber(string key)
        {
            return System.Text.RegularExpressions.Regex.Replace(key, @"\d", string.Empty);
        }

        /// <summary>
        /// Keeps only the \d characters, for example "a1b2" becomes "12".
        /// </summary>
        public static string RemoveNotNumber(string key)
        {
            return System.Text.RegularExpressions.Regex.Replace(key, @"[^\d]*", string.Empty);
        }


		/// <summary>
		/// Copies the file in 1024-byte chunks until the counted bytes reach the stream length. Any
		/// exception, such as a missing file, is logged and the method returns null.
		/// </summary>
		public static byte[] ReadBytes(string filePath){
			try {  
				using (FileStream fsRead = new FileStream(filePath, FileMode.Open, FileAccess.Read))  
				{ 
					using (BinaryReader br = new BinaryReader(fsRead)) {
						using (MemoryStream ms = new MemoryStream()) {
							int reads = 0;
							byte[] buffer = new byte[1024];
							while (reads < fsRead.Length) {
								int n = br.Read(buffer, 0, buffer.Length);
								reads += n;
								ms.Write(buffer, 0, n);
							}
							
							return ms.ToArray();
							
						}
					}
				}  
			}  
			catch (Exception e)  
			{  
				Debug.Log(e.Message);
			}  
			return null;
		}
		
		/// <summary>
		/// The directory is everything before the last '/', so paths must use forward slashes. With
		/// no '/', Substring throws and the error is only logged. FileMode.Create overwrites an
		/// existing file, and because errors are swallowed, callers cannot tell whether the write
		/// succeeded.
		/// </summary>
		public static void WriteBytes(string filePath, byte[] bytes) {
			
			try {
				
				string pathDir = filePath.Substring(0, filePath.LastIndexOf('/'));
				if(!Directory.Exists(pathDir)){
					Directory.CreateDirectory(pathDir);
				}
				
				using (FileStream fsWrite = new FileStream(filePath, FileMode.Create, FileAccess.Write)) {
					using (BinaryWriter bw = new BinaryWriter (fsWrite)) {
						bw.Write(bytes);
					}
				}
				
			} catch (Exception e) {
				Debug.Log (e.Message);
			}
		}


        /// <summary>
        /// True only for a height-to-width ratio strictly between 0.73 and 0.78. For example,
        /// 1536/2048 = 0.75 passes, while 1080/1920 = 0.5625 fails. A portrait screen gives a ratio
        /// above 1, so it always fails.
        /// </summary>
        public static bool IsIpadScreen()
        {
            float ratio = (float)Screen.height / Screen.width;

            return ratio > 0.73f && ratio < 0.78f;
        }

        /// <summary>
        /// Empty pieces are dropped, so "a,,b" split on ',' gives ["a", "b"].
        /// </summary>
        public static string[] SplitString(string src, char c)
        {
            return src.Split(new char[] { c }, System.StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// 检查二进制标记，从右往左数
        /// </summary>
        /// <param name="intFlag"></param>
        /// <param name="rightPosition"></param>
        /// <returns></returns>
        public static bool CheckBinary(int intFlag, int rightPosition)
        {
            // Position 1 is the lowest bit. For intFlag 6 ("110"), position 1 reads '0', position
            // 2 reads '1', and position 4 exceeds the length and returns false. Position 0 indexes
            // past the end and throws. A negative flag gives a 32-character string.
            string binaryFlag = Convert.ToString(intFlag, 2);
            if (binaryFlag.Length< rightPosition)
                return false;

            return binaryFlag[binaryFlag.Length - rightPosition] == '1';
        }

        /// <summary>
        /// Counts items whose position falls inside the bag while holding the lock on the item
        /// collection. The bag counts as full once that count reaches BagSize.
        /// </summary>
        public static bool checkBagFull()
        {
            int count = 0;
            lock (mInterClient.mMainCharacter.mItems)
            {
                foreach (InterMsg.InterItem item in mInterClient.mMainCharacter.mItems.Values)
                {
                     if (InterItemDef.IsPosInBag(item.mPosition))
                            count++;
                }
            }
            return count >= InterItemDef.BagSize();
 
        }
        
        public static class TmzcState //天马之城楼层状态
        {
            public const string NO_FLOOR = "";
            public const string FIRST_FLOOR = "event:talk_jinru";
            public const string SECOND_FLOOR = "event:talk_jinru1";
            public const string THIRD_FLOOR = "event:talk_jinru2";
            public const string FOURTH_FLOOR = "event:talk_jinru3";
            public const string FIFTH_FLOOR = "event:talk_jinru4";
            public const string SIXTH_FLOOR = "event:talk_jinru5";
            public const string SEVENTH_FLOOR = "event:talk_jinru6";
            public const string EIGHTH_FLOOR = "event:talk_jinru7";
            public const string NINTH_FLOOR = "event:talk_jinru8";
            public const string TENTH_FLOOR = "event:talk_jinru9";
        }
        public const int INT_THREE = 3;
        public const int INT_FOUR = 4;
        public const int INT_5 = 5;
        public const int INT_6 = 6;
        public const int INT_SIX = 6;
        public const int INT_ONE_HUNDERED = 100;
        /// <summary>
        /// These enum values reuse the Job indexes (100–102) and Sex values (200/201), so casts
        /// between those ints and the enums line up.
        /// </summary>
        public enum job { job_zhanshi = Job.ZHANSHI_INDEX, job_fashi = Job.FASHI_INDEX, job_daoshi = Job.DAOSHI_INDEX }
        public enum gender { gender_male = Sex.NAN, gender_female = Sex.NV }
        public enum itemQuality { itemQuality_baise, itemQuality_lanse, itemQuality_zise, itemQuality_huangse, itemQuality_cheng, itemQuality_hong }
        public enum NpcBuyType { paytype_coin, paytype_vcoin, paytype_vcoin_bind, paytype_coin_bind }
        public enum NpcWindowId { shop = enNpcTalkStyle.enShop }
        public enum UseToolBuyPrice { price_vipfirst = 100 }
        public static string DetectCacheParam = string.Empty;
        /// <summary>
        /// Cached value returned by isChild whenever the SDK returns nothing; it starts as "100".
        /// </summary>
        private static string mIsChild = "100";
        /// <summary>
        /// Asks the SDK on every read and caches any non-empty answer. Otherwise it falls back to
        /// the last cached string. Non-numeric SDK text makes Convert.ToInt32 throw.
        /// </summary>
        public static int isChild
        {
            get
            {
                string temp = Recieve.GetSDKValue("Game_Role_Is_Child");
                if (!String.IsNullOrEmpty(temp))
                {
                    mIsChild = temp;
                }

                return Convert.ToInt32(mIsChild);
            }
        }
        public static long LoginTime = 0;

}

/// <summary>
/// The index constants back Global.job. Each string constant has a _DISABLE partner that adds the
/// suffix "_1".
/// </summary>
class Job {

    public const int ZHANSHI_INDEX = 100;
    public const int FASHI_INDEX = 101;
    public const int DAOSHI_INDEX = 102;

    public const string NAN_FASHI= "nanfashi";
    public const string NAN_FASHI_DISABLE = "nanfashi_1";

    public const string NAN_ZHANSHI = "nanzhanshi";
    public const string NAN_ZHANSHI_DISABLE = "nanzhanshi_1";

    public const string NAN_DAOSHI = "nandaoshi";
    public const string NAN_DAOSHI_DISABLE = "nandaoshi_1";

    public const string Nv_FASHI= "nvfashi";
    public const string Nv_FASHI_DISABLE = "nvfashi_1";

    public const string Nv_ZHANSHI = "nvzhanshi";
    public const string Nv_ZHANSHI_DISABLE = "nvzhanshi_1";

    public const string Nv_DAOSHI = "nvdaoshi";
    public const string Nv_DAOSHI_DISABLE = "nvdaoshi_1";
    
    public const string JOB_FASHI = "fashi";
    public const string JOB_FASHI_DISABLE = "fashi_1";
    
    public const string JOB_DAOSHI = "daoshi";
    public const string JOB_DAOSHI_DISABLE = "daoshi_1";

    public const string JOB_ZHANSHI = "zhanshi";
    public const string JOB_ZHANSHI_DISABLE = "zhanshi_1";
 
}

/// <summary>
/// Backs Global.gender.
/// </summary>
class Sex {
    public const int NAN =200;
    public const int NV = 201;
}


class AutoConnectState {
    public const int NONE = 0;                                    //不自动登陆                 
    public const int NOTICE = 1;                                  //要登陆的时候先关闭公告
    public const int SELECTSERVER = 2;                            //自动选择区
    public const int SELECTCHAR = 3;                              //自动选择角色
    public const int CREATECHAR = 4;                              //自动新建角色
    public const int ENTERGAME = 5;                               //自动登陆到游戏客户端界面
}
