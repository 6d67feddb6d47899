/// <summary>
/// Carries a team member's name, state text and panel position to Team.Pitch_On.
/// </summary>
public class Getnameandpos
{
    public string name = string.Empty;
    public string state = string.Empty;
    public float xpos;
    public float ypos;
}
