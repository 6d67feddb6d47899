/*
 * Plain data holders for the login flow: ServerArea groups an array of ServerData entries under a
 * navigation name, ServerData keeps every field of one server as a string that starts out empty,
 * and BullentinData wraps one bulletin entry in get/set properties and makes its lists sortable by
 * ggID.
 */
using System;

public class ServerArea
{
	//服务器列表
	public ServerData[] servers;
	public string navName;
}

public class ServerData
{
	public string id = string.Empty;	
	public string gamearea = string.Empty;
	public string area_id= string.Empty;
	public string name = string.Empty;
	public string state = string.Empty;
	public string server = string.Empty;
	public string ip = string.Empty;
	public string port = string.Empty;
	public string res = string.Empty;
	public string serverhost = string.Empty;
	public string playerstate = string.Empty;
	public string recommend = string.Empty;
	public string errormsg = string.Empty;
	public string nav = string.Empty;
}

public class BullentinData : IComparable
{
	/// <summary>
	/// Starts at -1 until a real sequence number is assigned.
	/// </summary>
	private int _ggID = -1;		//序号
	private string _type = string.Empty;
	private string _textureUrl = string.Empty;	//图片地址
	private string _startTime = string.Empty;	//开始时间
	private string _endTime = string.Empty;		//离开时间
	private string _title = string.Empty;		//标题
	private string _content = string.Empty;		//内容

	public int ggID
	{
		set
		{
			_ggID = value;
		}
		get
		{
			return _ggID;
		}
	}
	
	public string Type
	{
		set
		{
			_type = value;
		}
		get
		{
			return _type;
		}
	}
	
	public string textureUrl
	{
		set
		{
			_textureUrl = value;
		}
		get
		{
			return _textureUrl;
		}
	}
	
	public string startTime
	{
		set
		{
			_startTime = value;
		}
		get
		{
			return _startTime;
		}
	}
	
	public string endTime
	{
		set
		{
			_endTime = value;
		}
		get
		{
			return _endTime;
		}
	}

	public string title
	{
		set
		{
			_title = value;
		}
		get
		{
			return _title;
		}
	}
	
	public string content
	{
		set
		{
			_content = value;
		}
		get
		{
			return _content;
		}
	}

    /// <summary>
    /// Compares right's ggID against this one, the reverse of the usual order, so a sort puts
    /// higher ids first: ids 1, 3, 2 sort as 3, 2, 1. A null or non-BullentinData argument fails
    /// the is test and throws ArgumentException.
    /// </summary>
    public int CompareTo(object right)
    {
        if (!(right is BullentinData))
        {
            throw new ArgumentException("参数必须为BullentinData类型");
        }

        return ((BullentinData)right).ggID.CompareTo(this.ggID);
    }
}
