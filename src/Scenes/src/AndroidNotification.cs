/*
 * Registers a fixed daily schedule of local notifications at startup, each titled with the product
 * name. When the app pauses or quits it also adds a one-off reminder timed from
 * Global.eightDiagramsLeftMin. Scheduling goes through SDKApi, and the two static helpers call
 * static methods on a Java class through Unity's Android bridge.
 */
using UnityEngine;

public class AndroidNotification : MonoBehaviour {
	const string SUPPORT_CLASS = "com.brivania.library.SupportClass";
	string mGame;
	void Start () {
		mGame = Application.productName;
		// Each entry gives an hour and minute in 24-hour form; the last entry uses hour 24, and
		// two entries share 20:05.
		SendInit(0,25,mGame,"三神降临摆下试炼,快来直面三神考验吧，通过即可获得极品装备哦！");
		SendInit(1,25,mGame,"八荒魔魁重返炙炎沙漠。英雄速来讨伐邪魔，还有稀有道具等你来拿！");
		SendInit(10,55,mGame,"财神爷携带大量金银财宝下凡了，还等什么？暴富就在今天！");
		SendInit(11,25,mGame,"七煞魔君降临九幽炼狱，英雄速来除魔夺宝！");
		SendInit(12,5,mGame,"武林争霸即将开始，快来争夺武林盟主，受万人膜拜吧！");
		SendInit(12,25,mGame,"烤火high翻天活动即将开启！全民升级狂欢。霸业城安全区，等你哦！");
		SendInit(13,25,mGame,"天降宝箱，开启就有珍贵道具，精彩不容错过");
		SendInit(14,25,mGame,"九幽魔主降临九幽炼狱，英雄速来除魔夺宝！");
		SendInit(15,55,mGame,"三神降临摆下试炼,快来直面三神考验吧，通过即可获得极品装备哦！");
		SendInit(18,25,mGame,"3倍挂机经验，激情PK，打怪夺宝，你想要的都在激情泡点了，快来参加吧！");
		SendInit(18,55,mGame,"公会副本即将开启，兄弟们已杀入副本夺取元神装备，就差你了！");
		SendInit(20,5,mGame,"皇城争霸即将开启，快来和兄弟们一起争夺皇城，坐拥天下");
		SendInit(20,5,mGame,"神魔大战，一触即发！成神还是入魔，就看你的选择！");
		SendInit(20,55,mGame,"八荒魔魁重返炙炎沙漠。英雄速来讨伐邪魔，还有稀有道具等你来拿！");
		SendInit(21,55,mGame,"天降宝箱，开启就有珍贵道具，精彩不容错过");
		SendInit(22,55,mGame,"九幽魔主降临九幽炼狱，英雄速来除魔夺宝！");
		SendInit(24,0,mGame,"新的一天到来，今天请继续努力哦");

	}

	void SendInit(int hour, int minute, string title, string message){
		SDKApi.addNotifyAt(hour, minute, title, message);
	}

	void OnApplicationPause(bool pauseStatus){
		SDKApi.setNotifyEnabled(pauseStatus);
		if(pauseStatus&&Global.eightDiagramsLeftMin>0) {
			// The one-off reminder is cleared before being re-added with the current minute count,
			// and a zero or negative count skips both steps.
			SDKApi.clearOnceTimeNotify ();
			SDKApi.addNotifyAfter (mGame,"八卦宝藏已聚满，请尽快领取！"
			                       ,Global.eightDiagramsLeftMin);
		}
	}
	void OnApplicationQuit(){
		Debug.Log ("leftmin:" + Global.eightDiagramsLeftMin);
		if (Global.eightDiagramsLeftMin > 0) {
			SDKApi.clearOnceTimeNotify();
			SDKApi.addNotifyAfter(mGame, "八卦宝藏已聚满，请尽快领取！", Global.eightDiagramsLeftMin);
		}
	}



	public static void U3D_SendToLibrary(string method, params object[] args) {
		// A new Java class handle is created and disposed on every call, so nothing is cached
		// between calls.
		using (AndroidJavaClass sc = new AndroidJavaClass(SUPPORT_CLASS)) {
			sc.CallStatic(method, args);
		}
	}
	
	/// <summary>
	/// T must match the Java method's return type for CallStatic&lt;T&gt; to convert the result.
	/// </summary>
	public static T U3D_GetFromLibrary<T>(string method, params object[] args) {
		using (AndroidJavaClass sc = new AndroidJavaClass(SUPPORT_CLASS)) {
			return sc.CallStatic<T>(method, args);
		}
	}
}
