using UnityEngine;

/// <summary>
/// Holds one action code from the constants below, its x/y parameters, a facing direction (-1 means
/// unset), relocation coordinates and an optional relocation effect.
/// </summary>
public class Action
{
	//动作集合
	public const int noAction = 0;//无动作
	public const int walk = 1;    //走
	public const int run = 2;     //跑步
	public const int prepare = 3; //攻击攻击备动作
	public const int attack = 4;  //攻击
	public const int magic = 5;   //读条动作
	public const int injury = 6; //受伤动作
	public const int die = 7;    //死亡
	public const int mount_idle = 8;      //骑乘待机    
	public const int mount_run = 9;     // 骑乘跑步
    public const int turn = 10;     // 转身

	//动作
	public int action        ; //动作
	public int nx;  //动作参数x
	public int ny;  //动作参数y
    public int dir = -1; // -1代表无效值
	
	public float newx  ; //重定位参数x
	public float newy  ; //重定位参数y
	//重定位效果
	public Eff eff;
}

public class Eff
{
	 public int skill_type;
	 public int skill_type2;
	public int paramX;
	public int paramY;
	public int resID;
	public int turnDir;
	public uint paramID;
	
	public uint ownerID;
	public bool local;
	
	public string skill_name = string.Empty;
}
