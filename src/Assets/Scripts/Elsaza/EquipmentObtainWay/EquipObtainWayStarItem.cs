/*
 * Fills one star-rated item from a content string such as "pic_name_3". The first field is a
 * sprite name, the second a label, and the third a star count that int.Parse must accept.
 */
using UnityEngine;
using System.Collections.Generic;

public class EquipObtainWayStarItem : MonoBehaviour
{
    public UISprite spritePicture;
    public List<UISprite> starList;
    public UILabel labelName;

    public void Init(string content)
    {
        string[] conArr = content.Split(new char[1] { '_' }, System.StringSplitOptions.RemoveEmptyEntries);
        ShowPicture(conArr[0]);
        ShowName(conArr[1]);
        ShowStar(int.Parse(conArr[2]));
    }

    private void ShowPicture(string spriteName)
    {
        spritePicture.spriteName = spriteName;
    }

    private void ShowName(string name)
    {
        labelName.text = name;
    }
    /// <summary>
    /// The first `number` stars get "xingL" and the rest "xingH". With five stars and number 3,
    /// that is three of each kind in order. A count of zero or less lights none; a count at or
    /// above the list size lights all.
    /// </summary>
    private void ShowStar(int number)
    {
        for (int i = 0; i < starList.Count; i++)
        {
            if (i < number)
            {
                starList[i].spriteName = "xingL";
            }
            else
            {
                starList[i].spriteName = "xingH";
            }
        }
    }
}
