/// <summary>
/// One named constant, ActuallyMonsterNavigate, equal to 1; zero has no name.
/// </summary>
public enum TaskNavigation
{
	ActuallyMonsterNavigate = 1,
}
