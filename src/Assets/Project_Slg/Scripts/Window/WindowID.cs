/// <summary>
/// Window ids; only one member, WindowID_Prayequipt = 309, is defined.
/// </summary>
public enum WindowID
{
	WindowID_Prayequipt = 309,
}
