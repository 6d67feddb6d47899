/// <summary>
/// Contract for a chat handler that supplies the face atlas and receives activated links along with
/// the ChatText that sent them.
/// </summary>
public interface ChatEventHandler
{
	UIAtlas GetFaceAtlas();

	void HadleLink(string link, ChatText sender);
}
