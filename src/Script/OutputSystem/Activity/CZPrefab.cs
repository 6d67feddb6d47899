/*
 * Fills one recharge-tier tile from an underscore-separated entry. When the tile is clicked, it
 * shows the loading object and calls Recieve.ChargeCoin with the tile's ingot amount.
 * ChongZhi.PostBMPData creates the tiles and calls SetDate with each entry's index. Start must
 * have looked up the "AF_Recieve" object before any click.
 */
using System;
using UnityEngine;

public class CZPrefab : MonoBehaviour
{
    public UISprite mBG1;
    public UISprite mBG2;
    public UISprite mBOXBG;
    public UILabel mYuanBaoLabel;       //原价     
    public UILabel mMoneyLabel;         //打几折
    public UILabel mMoreLabel;           //加赠
    public GameObject mAddObj;              //加赠GameObject

    private int mYuanBao = 0;            //元宝    
    private int mAdd = 0;                //额度
    private float mMoney = 0f;           //金额

    private Recieve m_Recieve;

    void Start()
    {
        // Looked up by object name once, so that object must exist when the tile starts.
        m_Recieve = GameObject.Find("AF_Recieve").GetComponent<Recieve>();
    }

    public void SetDate(int index,string msg)
    {
        // Index 0 gets one background sprite, and every other index gets the other.
        if (index == 0)
        {
            mBG1.spriteName = mBG2.spriteName = "landi_cz";
        }
        else
        {
            mBG1.spriteName = mBG2.spriteName = "lvdi_cz";
        }
        string str = "yuanbao" + (index + 1).ToString();
        // The box sprite follows the index but is capped: index 2 gives "yuanbao3", and index 7
        // gives "yuanbao6".
        if (index > 5)
        {
            str = "yuanbao6";
        }
        mBOXBG.spriteName = str;
        mBOXBG.MakePixelPerfect();
        // An entry such as "￥_30.00_300_30" gives the price label "￥30.00", 300 ingots and a bonus
        // of 30. Each later field is read only when it is present.
        string[] data = msg.Split('_');
        if (data.Length > 1)
        {
            float.TryParse(data[1],out mMoney);
            mMoneyLabel.fontSize = 26;
            mMoneyLabel.text = data[0]+ data[1];
            mMoneyLabel.color = Color.white;
            if (data.Length > 2)
            {
                int.TryParse(data[2], out mYuanBao);
                mYuanBaoLabel.text = data[2];
                mYuanBaoLabel.color = new Color(254f / 255f, 176f / 255f, 25f / 255f);

                if (data.Length > 3)
                {
                    int.TryParse(data[3], out mAdd);
                    // A zero or unparsable bonus hides the bonus object.
                    if (mAdd > 0)
                    {
                        mAddObj.SetActive(true);
                        mMoreLabel.text = "另赠 [00ff00]" + mAdd.ToString() + "[-] 元宝";
                        mMoreLabel.color = Color.white;
                    }
                    else
                    {
                        mAddObj.SetActive(false);
                    }
                }
            }
        }
    }

    public void ChongZhi_Click()
    {
        Global.uiMsgReceive.JiaZai.SetActive(true);
        // Sends mYuanBao, which stays 0 when field 2 is missing or cannot be parsed.
        m_Recieve.ChargeCoin(mYuanBao);
    }

    public void ButtonSound()
    {
        Global.OpenCloseSound();
    }
}
