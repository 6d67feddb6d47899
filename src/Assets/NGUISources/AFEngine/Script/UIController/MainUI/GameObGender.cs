/// <summary>
/// Two gender codes, Boy = 200 and Girl = 201.
/// </summary>
public enum GameObGender
{
	Boy = 200,
	Girl = 201,
}
