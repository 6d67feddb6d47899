/// <summary>
/// Static flag, shared across the game, for waiting on a new task.
/// </summary>
public static class TaskController
{
	public static bool IsWaitForNewTask;
}
