/*
 * Builds one on-screen notice for a newly opened feature or activity from a JSON string. ParseXml
 * uses LitJson to read NewFunction.Function.name and NewFunction.Function.label.text, stores the
 * name as Key, then sets the label, an icon sprite and an optional caption sprite. The icon and
 * caption are found by looking the name up in three name-to-sprite dictionaries that Awake fills,
 * so ParseXml must run after Awake. Icons are then sized so that one side is 84 pixels. The notice
 * destroys itself when a map starts loading, and Close passes it to the controller singleton,
 * which animates it out.
 */
using System.Collections.Generic;
using UnityEngine;
using AFEngine;
using LitJson;

public class NewFunctionNotice : MonoBehaviour
{
    public const int ICON_WIDTH = 84;
    public const int ICON_HEIGHT = 84;

    /// <summary>
    /// The feature name read from the JSON, or empty if it was absent or unreadable; the controller
    /// compares it with the Keys it has already seen to drop duplicate notices and removes it again
    /// on close.
    /// </summary>
    public string Key {
        get;
        private set;
    }

    public ClickPanelItems clickPanelItems;
    public UIAtlas _ActivityAtlas;
    public UIAtlas _NewFunctionAtlas;

    /// <summary>
    /// Each of the three maps has JSON feature names as keys and sprite names as values: the first
    /// in _NewFunctionAtlas, the second in _ActivityAtlas, the third a caption sprite in
    /// _NewFunctionAtlas.
    /// </summary>
    private Dictionary<string, string> _NewFunctionAtlasParam = new Dictionary<string, string>();
    private Dictionary<string, string> _ActivityAtlasParam = new Dictionary<string, string>();
    private Dictionary<string, string> _IconTextParam = new Dictionary<string, string>();


    private void Awake()
    {
        // The listener is removed again in OnDestroy, so a notice that is destroyed for any reason
        // no longer receives map-loading messages.
        MsgDispatch.AddListener(MsgID.ID_S2C_MapLoadingBegin, OnMapLoading);

        // Dictionary.Add throws on a repeated key, so every name listed in a single Init method
        // must be unique; the same name may still appear in more than one map.
        InitNewNoticeUIAtlas();
        InitActivityAtlas();
        InitIconText();
    }

    private void OnDestroy()
    {
        MsgDispatch.RemoveListener(MsgID.ID_S2C_MapLoadingBegin, OnMapLoading);
    }

    private void OnMapLoading(object param)
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// Only names listed here get a caption sprite; for any other name the iconText sprite keeps
    /// whatever the prefab had. Two names may share one sprite, as both guild entries do here.
    /// </summary>
    private void InitIconText()
    {
        _IconTextParam.Add("技能", "jineng_zi");
        _IconTextParam.Add("锻造", "qianghua_zi");
        _IconTextParam.Add("公会", "gonghui_zi");
        _IconTextParam.Add("加入公会", "gonghui_zi");
        _IconTextParam.Add("坐骑", "Mount_zi");
        _IconTextParam.Add("排行", "paihang_zi");
        _IconTextParam.Add("元神", "yuanshen_zi");
        _IconTextParam.Add("翅膀", "chibang_zi");
        _IconTextParam.Add("勋章", "xunzhang_zi");
        _IconTextParam.Add("三足鼎立", "szdl_zi");
        _IconTextParam.Add("经验副本", "jyfb_zi");
        _IconTextParam.Add("降妖除魔", "xycm_zi");
        _IconTextParam.Add("BOSS挑战", "bosstz_zi");
        _IconTextParam.Add("神识之塔", "sszt_zi");
        _IconTextParam.Add("屠魔战场", "tmzc_zi");
        _IconTextParam.Add("混沌战场", "hdzc_zi");
    }

    /// <summary>
    /// Names listed here take their icon from the new-function atlas; names listed only in
    /// InitActivityAtlas take it from the activity atlas.
    /// </summary>
    private void InitNewNoticeUIAtlas()
    {
        _NewFunctionAtlasParam.Add("技能", "Skill");
        _NewFunctionAtlasParam.Add("锻造", "qianghua");
        _NewFunctionAtlasParam.Add("公会", "gonghui");
        _NewFunctionAtlasParam.Add("加入公会", "gonghui");
        _NewFunctionAtlasParam.Add("坐骑", "Mount");
        _NewFunctionAtlasParam.Add("排行", "paihangbang");
        _NewFunctionAtlasParam.Add("元神", "yuanshen");
        _NewFunctionAtlasParam.Add("翅膀", "chibang");
        _NewFunctionAtlasParam.Add("勋章", "Medal");
        _NewFunctionAtlasParam.Add("三足鼎立", "szdl");
        _NewFunctionAtlasParam.Add("经验试炼", "jyfb");
        _NewFunctionAtlasParam.Add("降妖除魔", "xycm");
        _NewFunctionAtlasParam.Add("BOSS挑战", "bosstz");
        _NewFunctionAtlasParam.Add("神识之塔", "sszt");
        _NewFunctionAtlasParam.Add("屠魔战场", "tmzc");
        _NewFunctionAtlasParam.Add("一键出售", "sell");
        _NewFunctionAtlasParam.Add("混沌战场", "hdzc");
        _NewFunctionAtlasParam.Add("至尊VIP地图", "vdt");
        _NewFunctionAtlasParam.Add("坐骑圣地", "zqsd");
    }

    private void InitActivityAtlas()
    {
        _ActivityAtlasParam.Add("在线奖励", "zxjl");
        _ActivityAtlasParam.Add("等级礼包", "djlb");
        _ActivityAtlasParam.Add("每日签到", "mrqd");
        _ActivityAtlasParam.Add("七日豪礼", "qrhl");
        _ActivityAtlasParam.Add("活跃度", "hyd");
        _ActivityAtlasParam.Add("聚宝八卦", "jbbg");
        _ActivityAtlasParam.Add("离线经验", "lxjy");
        _ActivityAtlasParam.Add("首充礼包", "sclb");
        _ActivityAtlasParam.Add("至尊会员", "zzhy");
        _ActivityAtlasParam.Add("VIP福利", "zzhy");
        _ActivityAtlasParam.Add("神器神甲", "sqsj");
        _ActivityAtlasParam.Add("珠光宝气", "zgbq");
        _ActivityAtlasParam.Add("百万富翁", "bwfw");
        _ActivityAtlasParam.Add("千万富翁", "qwfw");
        _ActivityAtlasParam.Add("七日充值", "qrczdl");
        _ActivityAtlasParam.Add("基金", "jj");
        _ActivityAtlasParam.Add("强化石礼包", "qhlb");
        _ActivityAtlasParam.Add("累计充值", "ljcz");
        _ActivityAtlasParam.Add("功勋挑战", "gxtz");
        _ActivityAtlasParam.Add("试炼之塔", "slzt");
        _ActivityAtlasParam.Add("天羽幻境", "tyhj");
    }

    /// <summary>
    /// Returns null for null or empty input and leaves Key unchanged. Any other input returns this
    /// gameObject, even when the JSON is invalid, in which case Key and the label are empty.
    /// Example: {"NewFunction":{"Function":{"name":"坐骑","label":{"text":"x"}}}} gives Key "坐骑",
    /// icon "Mount" and caption "Mount_zi".
    /// </summary>
    public GameObject ParseXml(string xml)
    {
        if (string.IsNullOrEmpty(xml))
        {
            return null;
        }

        ItemData data = InitData(xml);
        Key = data.iconName;

        InitObject(data);

        return gameObject;
    }

    static void NewFunctionSpecialOpen(ItemData data)
    {
        if (data.iconName == "翅膀" || data.iconName == "勋章")
        {
        }
        else if (data.iconName == "坐骑")
        {
        }

    }

    /// <summary>
    /// clickPanelItems and its label must be assigned, because SetLabel does no null check; only
    /// the icon path checks for a null sprite.
    /// </summary>
    private void InitObject(ItemData data)
    {
        SetLabel(clickPanelItems.label, data.label);
        SetSprite(clickPanelItems.icon, data.iconName);
        SetIconText(clickPanelItems.iconText, data.iconName);
    }

    /// <summary>
    /// A caption is scaled by width only (isPicture false), so it is always 84 wide whatever its
    /// native height.
    /// </summary>
    private void SetIconText(UISprite sprite, string iconName)
    {
        if (_IconTextParam.ContainsKey(iconName))
        {
            sprite.atlas = _NewFunctionAtlas;
            sprite.spriteName = _IconTextParam[iconName];
            ApplyWidthAndHeight(sprite, false);
        }
    }

    /// <summary>
    /// Walks down NewFunction → Function → name / label.text, checking each key with
    /// LoginController.JsonDataContainsKey before indexing. The empty catch keeps any field already
    /// read: if name is read but the cast of label.text throws, iconName stays set and label stays
    /// empty.
    /// </summary>
    private ItemData InitData(string doc)
    {
        ItemData data = new ItemData();
        data.iconName = string.Empty;
        data.label = string.Empty;
        if (!string.IsNullOrEmpty(doc))
        {
            try
            {
                JsonData jd = LitJson.JsonMapper.ToObject(doc);
                if (jd != null)
                {
                    if (LoginController.JsonDataContainsKey(jd, "NewFunction"))
                    {
                        JsonData panel = jd["NewFunction"];
                        if (panel != null)
                        {
                            if (LoginController.JsonDataContainsKey(panel, "Function"))
                            {
                                JsonData action = panel["Function"];
                                if (action != null)
                                {
                                    if (LoginController.JsonDataContainsKey(action, "name"))
                                    {
                                        data.iconName = (string)action["name"];
                                    }
                                    if (LoginController.JsonDataContainsKey(action, "label"))
                                    {
                                        JsonData label = action["label"];
                                        if (label != null)
                                        {
                                            if (LoginController.JsonDataContainsKey(label, "text"))
                                            {
                                                data.label = (string)label["text"];
                                            }
                                        }
                                    }
                                }
                            }

                        }
                    }
                }
            }
            catch
            {
            }
        }
        return data;
    }

    private void LoadPrefabs()
    {
        _ActivityAtlas = Resources.Load("ActivityIcon/ActivityIcon Atlas", typeof(UIAtlas)) as UIAtlas;
        _NewFunctionAtlas = Resources.Load("NewFunctionNotice/NewFunctionNotice Atlas", typeof(UIAtlas)) as UIAtlas;
    }

    private void SetSprite(UISprite sprite, string spritename)
    {
        if (sprite != null)
        {
            SetSpriteByIcon(sprite, spritename);
        }
    }

    /// <summary>
    /// Both maps are checked in turn, so a name present in both would end with the activity atlas
    /// sprite; a name in neither leaves the icon sprite as it was.
    /// </summary>
    private void SetSpriteByIcon(UISprite sprite, string icon)
    {
        if (_NewFunctionAtlasParam.ContainsKey(icon))
        {
            setAtlasAndSpriteName(sprite, _NewFunctionAtlas, _NewFunctionAtlasParam, icon);
        }

        if (_ActivityAtlasParam.ContainsKey(icon))
        {
            setAtlasAndSpriteName(sprite, _ActivityAtlas, _ActivityAtlasParam, icon);
        }
    }

    private void setAtlasAndSpriteName(UISprite sprite, UIAtlas atlas, Dictionary<string, string> atlasParam, string icon)
    {
        sprite.atlas = atlas;
        sprite.spriteName = atlasParam[icon];

        ApplyWidthAndHeight(sprite, true);
    }

    /// <summary>
    /// MakePixelPerfect first resets the sprite to its native size, then one side is forced to 84
    /// while the aspect ratio is kept. Example: a 100×60 picture becomes 84×~50, because its width
    /// is not smaller than its height; a 60×100 picture becomes ~50×84.
    /// </summary>
    private void ApplyWidthAndHeight(UISprite sprite, bool isPicture) // 设置新功能提示图片大小
    {
        sprite.MakePixelPerfect();
        if (!isPicture) // 如果不是图片的话只用宽度
        {
            ScaleBaseOnWidth(sprite);
        }
        else
        {
            if (sprite.height > sprite.width) // 如果高比宽大就用高来修改
            {
                ScaleBaseOnHeight(sprite);
            }
            else
            {
                ScaleBaseOnWidth(sprite);
            }
        }
    }

    private static void ScaleBaseOnWidth(UISprite sprite)//根据宽度修改
    {
        sprite.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
        sprite.width = ICON_WIDTH;
    }

    private static void ScaleBaseOnHeight(UISprite sprite)//根据长度修改
    {
        sprite.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
        sprite.height = ICON_HEIGHT;
    }

    private void SetLabel(UILabel label, string text)
    {
        label.text = text;
    }

    /// <summary>
    /// An attached iTween means the notice is still moving, so a close request during an animation
    /// is ignored instead of starting a second one.
    /// </summary>
    public void Close()
    {
        if (gameObject.GetComponent<iTween>() == null)
        {
            NewFunctionNoticeController.Instance.CloseTween(gameObject);
        }
    }
}
