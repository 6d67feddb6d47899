/*
 * Fills the quick-chat panel's seven phrase labels and sends the chosen phrase through the Chat
 * instance given to Init. On the first run, when there is no isFirst flag in PlayerPrefs, Awake
 * writes the default phrases to PlayerPrefs keys Label0 to Label6; later runs read the labels back
 * from those keys. Init enables the repeat and personal buttons only when Global holds a last
 * message or a last name. Each click handler sends through Chat and then closes the panel.
 */
using UnityEngine;
/// <summary>
/// 聊天窗口高速聊天
/// </summary>
public class HighSpeed : MonoBehaviour
{
    public BoxCollider RepeatButton;                                        //重复最后一条消息的按钮（用于启动或关闭这个按钮）
    public BoxCollider PersonalButton;                                      //移动喊话的按钮（用于启动或关闭这个按钮）
    public UILabel[] ShowLabel;                                             //每个内容发送的文字
    /// <summary>
    /// Holds seven defaults. Awake indexes labels 0 to 6, and Init indexes up to ShowLabel.Length,
    /// so ShowLabel needs exactly seven labels.
    /// </summary>
    string[] text = new string[]{"跟我来！","快！攻击！","危险！快跑！","稍等一会儿！","对不起，我错了。。。","兄弟，我先行一步，告辞！","大恩不言谢，自当铭记于心！"};//预备的喊话内容（如果玩家没有设置过内容就让玩家选择这些）

    Chat _chat;
    void Awake()
    {
        // PlayerPrefs.GetInt returns 0 when the key is absent, so a fresh install takes this
        // branch once and then sets the flag.
        if (PlayerPrefs.GetInt ("isFirst") == 0)
        {
            for (int i = 0; i < 7; i++)
            {
                ShowLabel[i].text = text[i];                                    //给每个按钮的目标设置为玩家选择的喊话内容
                PlayerPrefs.SetString("Label" + i.ToString(), text[i]);         //给玩家的自定义文件中写入下玩家选择的喊话内容
            }
            PlayerPrefs.SetInt("isFirst", 1);                                   //保存玩家设置过喊话内容的标志位
        }
        else
        {
            for (int i = 0; i < 7; i++)
            {
                ShowLabel[i].text = PlayerPrefs.GetString("Label" + i.ToString());//给每个按钮的目标设置为玩家自定义文件里面存的内容
            }
        }
    }
    /// <summary>
    /// 聊天解鎖八卦(判斷聊天所在窗口----以決定是否開啟八卦顯示文字)
    /// </summary>
    /// <param name="chat">Chatript</param>
    public void Init(Chat chat)
    {
        // Every click handler dereferences _chat, so Init must run before any button is pressed.
        _chat = chat;
        if (string.IsNullOrEmpty(Global.saveLastWords))
        {
            RepeatButton.enabled = false;                               //如果你没在玩家字典文件里面存指定的内容，那么按钮失效
        }
        else
        {
            RepeatButton.enabled = true;                                //否则，按钮有效，将激活确定这个按钮的脚本方法中的指令
        }
        if (string.IsNullOrEmpty(Global.saveLastName))
        {
            PersonalButton.enabled = false;                             //如果你没在玩家字典文件里面存指定的内容，那么按钮失效
        }
        else
        {
            PersonalButton.enabled = true;                              //否则，按钮有效，将激活确定这个按钮的脚本方法中的指令
        }
        // Any saved key or label that is empty gets its default phrase back, so buttons never send
        // empty text.
        for (int i = 0; i < ShowLabel.Length; i++)
        {
            if (PlayerPrefs.GetString("Label" + i.ToString()) == string.Empty)
                PlayerPrefs.SetString("Label" + i.ToString(), text[i]);
            if (ShowLabel[i].text == string.Empty)
                ShowLabel[i].text =text[i];
        }
    }
    /// <summary>
    /// -点击個人頭像訊息發送   ----兼容(保存喊话指令和喊话目标) ----聊天代碼能夠接受信息
    /// </summary>
    public void Personal_Click()
    {
        // Passes false and the last name to Chat's channel selection instead of sending text.
        _chat.SelectTalkChanel(false, Global.saveLastName);    //给聊天界面发送喊话目标
        _chat.CloseHighSpeed();
    }
    /// <summary>
    /// -點擊再次發送按鈕   ----兼容(保存喊话指令和喊话目标) ----聊天代碼能夠接受信息
    /// </summary>
    public void Repeat_Click()
    {
        // Resends Global.saveLastWords. This button is only enabled by Init when that value is
        // non-empty.
        _chat.HighSpeedTalk(Global.saveLastWords);                  //执行聊天界面的发送喊话命令
        _chat.CloseHighSpeed();
    }

    public void Label1_Click()
    {
        _chat.HighSpeedTalk(ShowLabel[0].text);                     //发送对应的内容（每个脚本中的文字框内容不是一样的）
        _chat.CloseHighSpeed();
    }
    public void Label2_Click()
    {
        _chat.HighSpeedTalk(ShowLabel[1].text);                     //发送对应的内容（每个脚本中的文字框内容不是一样的）
        _chat.CloseHighSpeed();
    }
    public void Label3_Click()
    {
        _chat.HighSpeedTalk(ShowLabel[2].text);                     //发送对应的内容（每个脚本中的文字框内容不是一样的）
        _chat.CloseHighSpeed();
    }
    public void Label4_Click()
    {
        _chat.HighSpeedTalk(ShowLabel[3].text);                     //发送对应的内容（每个脚本中的文字框内容不是一样的）
        _chat.CloseHighSpeed();
    }
    public void Label5_Click()
    {
        _chat.HighSpeedTalk(ShowLabel[4].text);                     //发送对应的内容（每个脚本中的文字框内容不是一样的）
        _chat.CloseHighSpeed();
    }
    public void Label6_Click()
    {
        _chat.HighSpeedTalk(ShowLabel[5].text);                     //发送对应的内容（每个脚本中的文字框内容不是一样的）
        _chat.CloseHighSpeed();
    }
    public void Label7_Click()
    {
        _chat.HighSpeedTalk(ShowLabel[6].text);                     //发送对应的内容（每个脚本中的文字框内容不是一样的）
        _chat.CloseHighSpeed();
    }
    /// <summary>
    /// 播放按鈕音效
    /// </summary>
    public void ButtonSound()
    {
        Global.OpenCloseSound();                //播放极速聊天对应的脚本点击按钮所发发出来的音效
    }
}
