/// <summary>
/// Extension method that lets an int ID call ToolsID2String.tran as id.tran().
/// </summary>
public static class ToolsID2StringExtensions
{
    public static string tran(this int ID)
    {
        return ToolsID2String.tran(ID);
    }
}
