/// <summary>
/// Player state code; 7 marks death, as in UserDefine.CS_STATE.CS_DEATH.
/// </summary>
public enum ObjectandPlayerState
{
	ePlayerDie = 7,
}
