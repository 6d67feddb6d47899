/// <summary>
/// Display ghost state code; 7 also means death in ObjectandPlayerState and UserDefine.
/// </summary>
public enum eDisplayGhostState
{
	DS_DYING = 7,
}
