/// <summary>
/// Message codes for login, map and character-select events.
/// </summary>
public enum NGUIMsgConstant
{
	LoginExitGame = 32857,
	MapOpenGroud = 33042,
	MapPlayerUpdatePlayerTXY = 33005,
	SelectCloseChar = 33058,
	MapPlayerPlayerUpdateAll = 33059,
}
