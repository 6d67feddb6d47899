/*
 * Places skill effects in depth by skill type. A static table, filled once by the static
 * constructor, maps skill types to target z values. ChangePosition sets an effect transform's
 * local z so that its parent's local z plus its own equals that value. Type 412, and any type not
 * in the table, gets a fixed local z of -0.15.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillPositionController
{
    static Dictionary<int, float> skillLayerDic;

    /// <summary>
    /// Dictionary.Add throws on a repeated key, so each skill type can appear only once here.
    /// </summary>
    static SkillPositionController()
    {
        Dictionary<int, float> tDic = new Dictionary<int,float>();
        tDic.Add(103, -150.01f); //地裂斩 
        tDic.Add(104, -150.02f); //召唤神兽
        tDic.Add(105, -150.03f); //灭天火

        tDic.Add(106, -150.04f); //万剑诀(龙魂)
        tDic.Add(107, -150.05f); // 轮回斩(烈火)
        tDic.Add(401, -151.01f); //风火轮
        tDic.Add(402, -151.02f); //金钟罩

        tDic.Add(405, -151.03f); //御力加持（光环7）
        tDic.Add(406, -151.04f); //技能瞬移
        tDic.Add(408, -151.05f); //技能伤害
        tDic.Add(409, -0.151f); //技能伤害
        tDic.Add(410, -151.07f); //御寒加持
        tDic.Add(411, -151.08f); //醇厚光环
        tDic.Add(414, -0.21f); // 招财小猪

        tDic.Add(501, -152.01f); // 阿修罗灭(现尸爆爆爆)
        tDic.Add(502, -152.02f); // 御前加持
        tDic.Add(503, -152.03f); // 雷霆碎影（骨旋斩）
        tDic.Add(504, -152.04f); // 招财小猪（debuff）

        tDic.Add(505, -152.05f); // 幻形
        tDic.Add(506, 0.151f); // 精彩光晕 <盘古> 的光晕特效（技能加强1）
        tDic.Add(507, 0.152f); // 精彩光晕 <镇西国> 的光晕特效（技能加强2）
        tDic.Add(508, -0.22f); // 浴火重生 <盘古> 的光晕特效（技能加强3）

        tDic.Add(509, -0.23f); // 浴火重生 <镇西国> 的光晕特效（技能加强4）
        tDic.Add(512, -153.1f); // 钟馗 墓石碎片 骨海  :-153.1
        tDic.Add(514, -153.11f); // 帝君敕令
        skillLayerDic = tDic;
    }

    public static void ChangePosition(int skillType ,Transform transform)
    {
        // 技能的空闲动画
        if (skillType == 412)
        {
            Vector3 position = transform.localPosition;
            position.z = -0.15f;
            transform.localPosition = position;
            return;
        }
        
        if (!skillLayerDic.ContainsKey(skillType))
		{
			Vector3 position = transform.localPosition;
            position.z = -0.15f;
            transform.localPosition = position;
            return;
		}
		
		// Example: type 103 maps to -150.01, so with a parent local z of -0.5 the effect gets
		// local z -149.51. The transform must have a parent.
		float posZ = skillLayerDic[skillType];
		float parentPosZ = transform.parent.localPosition.z;
		float newPosZ = posZ - parentPosZ;
		Vector3 newPos = transform.localPosition;
        newPos.z = newPosZ;
        transform.localPosition = newPos;
    }
}
