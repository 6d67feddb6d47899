/// <summary>
/// Value-type record of one wine entry's texts, button states, exp and page position; assigning it
/// copies it.
/// </summary>
public struct WineDetail
{
	public struct PageDetail
	{
		public int page;
		public int order;
		public int npcID;
		public int pageItemMaxNum;
	}

	public string name;
	public int btn_num;
	public string btn_drink_text;
	public int btn_drink_state;
	public string btn_cube_text;
	public int btn_cube_state;
	public int exp;
	public string descript;
	public PageDetail pgDetail;
}
