/// <summary>
/// Derives from AFEngine.MsgDispatch without adding members, so calls through this name reach the
/// base class's members.
/// </summary>
public class MsgDispatch : AFEngine.MsgDispatch
{
}
