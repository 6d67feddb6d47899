/// <summary>
/// 聊天界面-能够选择的聊天Tag
/// </summary>
using UnityEngine;

/// <summary>
/// Chat channel ids as int constants. No constant uses 7, so ALLCHANEL is 8 rather than the value
/// after SYSTEM.
/// </summary>
public class ChatType : MonoBehaviour
{
    public const int INVALID = -1;							/// <summary> 非法聊天窗口(操作失败)  </summary>  

    public const int PERSONAL = 0;							/// <summary> 个人聊天  </summary>  

    public const int COMMON = 1;							/// <summary> (地图)附近聊天  </summary> 

    public const int TEAM = 2;								/// <summary> 组队聊天  </summary>

    public const int GUILD = 3;							    /// <summary> 公会聊天  </summary> 

    public const int WORLD = 4;							    /// <summary>  (全局)世界聊天  </summary>

    public const int TRUMPET = 5;                           /// <summary>  有限队列(走马灯）</summary>

    public const int SYSTEM = 6;							/// <summary> 系统聊天  </summary>

    public const int ALLCHANEL = 8;							/// <summary>  所有聊天</summary>



}
