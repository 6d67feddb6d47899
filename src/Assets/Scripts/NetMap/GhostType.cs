/// <summary>
/// Ghost type codes for owner and slave ghosts.
/// </summary>
public enum GhostType
{
	GT_OWNER = 501,
	GT_SLAVE = 504,
}
