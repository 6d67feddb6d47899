/*
 * Integer message ids used with MsgDispatch. Several names share one value: 13314 has five names,
 * 32879 has three, and 33041 has two. Listeners registered under any of these names receive
 * messages sent under any of the others.
 */
namespace AFEngine
{
	public static class MsgID
	{
		public const int MsgID_connect = 12288;
		public const int MsgID_GatewayAuth = 12289;
		public const int MsgID_ListChar = 12305;
		public const int MsgID_Created_Char = 12321;
		public const int MsgID_EnterGame = 12353;
		public const int MsgID_UserEnterGame = 32768;
		public const int MsgID_ProcessEnter = 32769;
		public const int MsgID_connectServer = 32915;
		public const int MsgID_OpenLogin = 32839;
		public const int MsgID_OpenCreatePlayerPanel = 33002;
		public const int MsgID_ProcessEnterGame = 33001;
		public const int MsgID_ShowTipPanel = 32921;
		public const int MsgID_ShowUnusualTipsPanel = 32872;
		public const int MsgID_ShowConnectErrorPanel = 32846;
		public const int MsgID_OpenBullentin = 32918;
		public const int MsgID_CloseBullentin = 32847;
		public const int MsgID_AgainEnterBullenin = 33044;
		public const int MsgID_ShowStaticBg = 33046;
		public const int MsgID_HideStaticBg = 32923;
		public const int MsgID_Error = 33045;
		public const int MsgID_SLoginGameReady = 33047;
		/// <summary>
		/// Same value as ID_S2C_MapLoadingBegin; sending either one reaches the listeners of both.
		/// </summary>
		public const int MsgID_Loading = 33041;
		public const int ID_S2C_MapLoadingBegin = 33041;
		/// <summary>
		/// Equal to ActionDef.EnterMap and to MSG_CODE.MAP_ENTER.
		/// </summary>
		public const int ID_S2C_MapEnterBegin = 16128;
		/// <summary>
		/// NewDialogControllerSpecial listens on this id and closes itself while it is active.
		/// </summary>
		public const int ID_C2S_NewDialogSpecialMouseUpBegin = 33048;
		public const int MsgID_Property = 16137;
		public const int MsgID_ActiveFaintStateChange = 32898;
		/// <summary>
		/// These five constants are one id. A switch can use only one of them as a case label,
		/// because C# rejects duplicate case values.
		/// </summary>
		public const int MsgID_NpcTalk_Window = 13314;
		public const int MsgID_WindowNpcTalkClose = 13314;
		public const int NPCTALK_WINDOW = 13314;
		public const int NPC_Talk = 13314;
		public const int S2CNpcTalkMsgID = 13314;
		public const int IdMsgGetMainCharacterItem = 16134;
		public const int CEventClickPanelMsgID = 32897;
		public const int C2SFRIENDADD_MSG = 32804;
		/// <summary>
		/// Three names for 32879, which also equals EventType.UIConfirmSureCancle. MsgDispatch
		/// converts that enum member to the same key.
		/// </summary>
		public const int C2SConfirmWindow_OPEN = 32879;
		public const int UICommonConfirmWindow = 32879;
		public const int WINDOW_CONFIRM = 32879;
		public const int S2C_COMM_MSG = 32834;
		public const int S2C_COMM = 16431;
		public const int S2CProcessItemRetMsgID = 16416;
		public const int S2CProcessRollBackMsgID = 33049;
		public const int S2CCHARTINFO_TOP10_MSG = 16433;
		public const int S2CCHARTPLAYERFACADE_MSG = 16434;
		public const int UIUpdateBuffState = 33050;
		public const int BAOZANG_PICKOUT_ITEM = 16501;
		public const int GEMSTONE_POSDEF_DATA = 16502;
		public const int I2CTRAINER_USE = 301;
	}
}
