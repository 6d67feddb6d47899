/*
 * Runs a login panel with two modes: creating a character or choosing an existing one. AFUIInit
 * turns an int parameter into a mode, and InitType re-enters that mode by resetting the selection,
 * toggling the create and select objects, and repositioning the anchors. In create mode the job,
 * sex and name are rolled at random, and job changes animate ZhuanPan before SetCharTexture swaps
 * the artwork. In select mode Char_Click copies a slot's data into the same mJob, mSex and
 * mCharacterName fields. Create and delete requests disable the colliders and arm an 8-second
 * timeout, and the message callbacks registered in Awake undo both.
 */
using UnityEngine;
using System.Collections;
using System;
using InterMsg;
using AFEngine;
using System.Collections.Generic;
/// <summary>
/// A panel behaviour built on AFUI whose public fields are wired up outside this code. The lists
/// are read at fixed indexes: AllCharTexture 0-8, mWingTexture 0-1, ShowJobButton, ZhuanEffect and
/// JobEffect 0-2, mFireEffect 2-3, and mChars 0. Each list must therefore hold at least that many
/// entries.
/// </summary>
public class NewCharacter:AFUI
{
    //转盘转动的时间
    private const float RoundTime = 0.5f;
    
    /// <summary>
    /// Creat and Select are the modes the switches act on. InitEffect treats any value other than
    /// Creat like Select, while the other switches on mType have no case for ShowJob and do nothing
    /// for it.
    /// </summary>
    public enum CharPanelType
    {
        Creat, //创建
        Select,//选择
        ShowJob,
    }
    /// <summary>
    /// 面板类型
    /// </summary>
    public CharPanelType mType;
    /// <summary>
    /// 删除角色的按钮
    /// </summary>
    public Transform DeleCharButton;
    /// <summary>
    /// 创建人物面板
    /// </summary>
    public GameObject CreatObj;
    /// <summary>
    /// 选择人物面板
    /// </summary>
    public GameObject SelectObj;
    /// <summary>
    /// 转盘
    /// </summary>
    public GameObject ZhuanPan;
    /// <summary>
    /// 翅膀Obj
    /// </summary>
    public GameObject WingObj;
    /// <summary>
    /// 文字
    /// </summary>
    public UILabel EnterButtonText;
    /// <summary>
    /// 性别按钮男
    /// </summary>
    public UISprite SexNan;
    /// <summary>
    /// 性别按钮女
    /// </summary>
    public UISprite SexNv;
    /// <summary>
    /// 力量等级
    /// </summary>
    public UISprite LeftParamSprite;
    /// <summary>
    /// 快捷转换职业背景
    /// </summary>
    public UISprite QuickChangeJobButtonBG;
    /// <summary>
    /// 人物图片
    /// </summary>
    public UITexture mCharTexture;
    /// <summary>
    /// 角色输入框
    /// </summary>
    public UIInput CreatName;
    /// <summary>
    /// 角色名
    /// </summary>
    public UILabel mNameLabel;
    /// <summary>
    /// 人物提示面板
    /// </summary>
    public Tips mTipPanel;
    /// <summary>
    /// 选人物特效
    /// </summary>
    public ParticleRenderQ SelectCharEffect;
    /// <summary>
    /// 创人物特效
    /// </summary>
    public ParticleRenderQ CreatCharEffect;
    /// <summary>
    /// 火焰特效
    /// </summary>
    public ParticleRenderQ FireEffect;
    /// <summary>
    /// 音效
    /// </summary>
    public AudioSource mAudio;
    /// <summary>
    /// 锚点
    /// </summary>
    public Transform RTAnchor;
    /// <summary>
    /// 公告的位置
    /// </summary>
    public Transform GG;
    /// <summary>
    /// 防沉迷位置
    /// </summary>
    public Transform FH;
    /// <summary>
    /// 选人界面的左按钮
    /// </summary>
    public Transform SelectLeft;
    /// <summary>
    /// 选人界面的右按钮
    /// </summary>
    public Transform SelectRight;
    /// <summary>
    /// 创建界面左按钮
    /// </summary>
    public Transform CreatLeft;
    /// <summary>
    /// 创建界面右按钮
    /// </summary>
    public Transform CreatRight;
    /// <summary>
    /// 进入游戏按钮
    /// </summary>
    public Transform EnterGameButton;
    /// <summary>
    /// 当前所选角色
    /// </summary>
    public int SelectChar = -1;
    /// <summary>
    /// 翅膀
    /// </summary>
    public List<UITexture> mWingTexture = new List<UITexture>();
    /// <summary>
    /// 火焰特效
    /// </summary>
    public List<GameObject> mFireEffect = new List<GameObject>();
    /// <summary>
    /// 职业按钮
    /// </summary>
    public List<UISprite> ShowJobButton = new List<UISprite>();
    /// <summary>
    /// 碰撞
    /// </summary>
    public List<BoxCollider> Colliders = new List<BoxCollider>();
    /// <summary>
    /// 所有的Texture
    /// </summary>
    public List<Texture> AllCharTexture = new List<Texture>();
    /// <summary>
    /// 所有角色
    /// </summary>
    public List<Char> mChars = new List<Char>();
    /// <summary>
    /// 职业特效预设
    /// </summary>
    public List<GameObject> JobEffect = new List<GameObject>();
    /// <summary>
    /// 转盘特效预设
    /// </summary>
    public List<GameObject> ZhuanEffect = new List<GameObject>();
    /// <summary>
    /// 当前显示职业
    /// </summary>
    private int CurShowJob = 0;
    /// <summary>
    /// 区ID
    /// </summary>
    private int mAreaNum = 0;
    /// <summary>
    /// 角色职业
    /// </summary>
    private int mJob = 100;
    /// <summary>
    /// 角色性别
    /// </summary>
    private int mSex = 200;
    /// <summary>
    /// 角色名
    /// </summary>
    private string mCharacterName = string.Empty;
    /// <summary>
    /// 姓
    /// </summary>
    private List<string> mSurnameList = new List<string>()
    {
        #region 姓
        "赵","钱","孙","李","周","吴","郑","王","冯","陈","褚","卫","蒋","沈","韩","杨","朱","秦","尤","许",
        "何","吕","施","张","孔","曹","严","华","金","魏","陶","姜","戚","谢","邹","喻","柏","水","窦","章",
        "云","苏","潘","葛","奚","范","彭","郎","鲁","韦","苗","凤","花","方","宁","仇","栾","甘","厉","戎",
        "万俟","司马","上官","欧阳","夏侯","诸葛","闻人","东方","赫连","皇甫","尉迟","公羊","澹台",
        "公冶","宗政","濮阳","淳于","单于","太叔","申屠","公孙","仲孙","轩辕","令狐","钟离","宇文","长孙",
        "慕容","呼延","归海","端木","左丘","宗政","司城","司空","司寇","司鸿","司马","司徒","司士",
        "落难","寂寞","流浪","奔跑","帅帅","傲娇","骄傲","卖萌","风流","隐者","神将","天尊","罗刹",
        "默默","风云","拽拽","叨叨","淡淡","无聊","酷酷","可爱","女王","萝莉","正太","大叔","御姐",
        "呱呱","乖乖","怪怪","归来","飘逸","胭脂","小小","大大","笑笑","萧萧","凹凸","轩轩","萱萱",
        "喵喵","汪汪","旺旺","姗姗","山山","淡定","风风","疯疯","圆圆","方方","冷冷","等等","晴天","嬉游",
        "默默","晨晨",
        "凌霄","凌霄","凌霄",
        "子夜","琉璃","云裳","皇","第一","第二","第三","归海","星瞳","老板","绿茶","苹果","雪梨","疯疯","夜雨",
        "低调","安静","倾世","倾城","昆仑","蓬莱","玄都","萌","奇奇","芊芊","浅浅","淡定","君子",
        "北方","小北","神殇","天师","流落","修罗","柠檬","猪头","虔诚","低语","夏至","轻狂","勇敢","年少",
        "蔡","郁","洪","乌","计","温","麦麦","东东","阳阳","霸道","亮亮","明明","温暖","冷眼","欢乐","轩辕",
        "离别","猪猪","猴头","呆子","上仙","大神","菜鸟","水货","搞笑","悲伤","高手","少年","侠者","富贵",
        "帅气","沧桑","忧伤","文","狂傲","疯狂","美女","买醉","坏坏","微笑","熙","红尘","霍","宁静","吵闹",
        "荭人","裴","栾","穆","尚","耿","彭","燕","瞿","荣","谭","申","北方","山人","常","余","纪","唠叨",
        "轻萧","尹","贝","乔","西门","文","蒋","武","席","盛","祝","景","洪","邢","关","甄","辛","章","温",
        "祁","齐","岳","欧","卫","东","信","冷","车","杭","郦","师","帅","荆","乐正","拓拔","谷粱","赫连",
        #endregion 
    };
    /// <summary>
    /// //男名
    /// </summary>
    private List<string> mForenameList_Man = new List<string>()
    {
        #region 男
        "从寒","慕青","从安","冰枫","元风","忆山","以寒","寒凡","冷安","采文","乐之","笑白","之山","如天",
        "沛文","访风","天亦","乐松","涵山","恨寒","问枫","以柳","辰逸","浩宇","瑾瑜","皓轩","擎苍","擎宇",
        "致远","烨磊","晟睿","文博","天佑","英杰","致远","俊驰","雨泽","烨磊","伟奇","文昊","修洁","黎昕",
        "旭尧","圣杰","俊楠","鸿涛","伟祺","荣轩","越泽","浩宇","瑾瑜","皓轩","志泽","子轩","睿渊","弘文",
        "哲瀚","雨泽","楷瑞","建辉","晋鹏","天磊","绍辉","浩南","泽洋","鑫磊","鹏煊","博文","昊强","越泽",
        "旭尧","伟宸","志泽","博超","君浩","子骞","鹏涛","炎彬","鹤轩","伟泽","越彬","风华","靖琪","明辉",
        "伟诚","明轩","绍辉","健柏","英杰","修杰","弘文","峻熙","嘉懿","煜城","君轩","烨伟","苑博","鹏涛",
        "炎彬","鹤轩","伟泽","君昊","熠彤","鸿煊","博涛","苑杰","黎昕","烨霖","烨华","煜祺","智宸","正豪",
        "昊然","明杰","立诚","立轩","立辉","峻熙","嘉懿","懿轩","明杰","荭人","苑博","鹏涛","炎彬","鹤轩",
        "伟泽","君昊","熠彤","鸿煊","博涛","苑杰","黎昕","烨霖","哲瀚","雨泽","楷瑞","建辉","雨泽","烨磊",
        "国豪","黎昕","旭尧","圣杰","鑫鹏","俊楠","鸿涛","伟祺","荣轩","浩宇","晋鹏","瑾瑜","昊天","思聪",
        "展鹏","笑愚","志强","炫明","雪松","思源","智渊","思淼","晓啸","天宇","浩然","文轩","鹭洋","振家",
        "乐驹","晓博","文博","昊焱","立果","金鑫","锦程","嘉熙","鹏飞","子默","思远","浩轩","语堂","聪健",
        "可乐","雪碧","迟景","北至","冷仓","云烁","青瞳","妖夜","依海","不群","彦锐","枫落","毅哲","毅哲",
        "笑雨","康昊","思卿","黎夜","以陌","子乔","小贤","神奇","夜然","清扬","林畅","白夜","莫易","凌澈",
        "凌洛","清扬","清一","亦凌","霄寒","漠谦","唐果","临渊","千赫","律泽","羽凉","子诺","少瞳","雨恒",
        "凯伦","子瑜","寒杰","莫宏","远洛","小洛","小凡","阳阳","洋洋","畅","洛","澈","翎","杰","智","寒",
        "综畅","少商","清","嘉","骄","漠","谦","非墨","天畅","睿","卿","炎","楚","吟","天寒","洛翊","黎夜",
        "彦锐","朔","羽凉","白辰","景天","逸","宇","影","伦","泽","瞳","落","瑞","霖","逸熙","沐","寒染",
        "墨皓","皓","晴","宏","冷军","云烁","艺轩","轩","倚哲","少齐","夜","铭","渊","野","安邦","安翔",
        "彬郁","简","才哲","承泽","德海","才艺","博艺","博远","博远","波鸿","博明","成济","德曜","德佑",
        "德庸","高翰","高轩","光熙","浩歌","弘盛","宏浚","鸿博","鸿哲","华藏","华皓","华翰","宏恺","涵涵",
        "涵煦","光启","冠玉","风华","飞文","嘉佑","景同","俊茂","俊语","俊喆","景明","建明","嘉致","康德",
        "凯乐","立轩","明喆","浦泽","鹏天","鹏海",
        #endregion 
    };
    /// <summary>
    /// 女名
    /// </summary>
    private List<string> mForenameList_Woman = new List<string>()
    {
        #region 女
        "雅静","梦洁","梦璐","惠茜","漫妮","语嫣","桑榆","倩雪","香怡","灵芸","玉珍","茹雪","美琳","欢馨",
        "优璇","雨嘉","娅楠","明美","可馨","惠茜","漫妮","香茹","月婵","嫦曦","静香","梦洁","凌薇","美莲",
        "雅静","雪依","依娜","雅芙","雨婷","怡香","珺瑶","婉婷","雅琳","静琪","彦妮","馨蕊","静宸","雪慧",
        "淑颖","乐姗","玥怡","芸熙","钰彤","璟雯","天瑜","婧琪","梦瑶","诗琪","美萱","雪雁","笑怡","优璇",
        "雨嘉","芸萱","馨彤","语嫣","凌菲","羽馨","靖瑶","瑾萱","漫妮","灵芸","欣妍","韵寒","莉姿","梦琪",
        "问兰","尔岚","初夏","沛菡","傲珊","曼文","乐菱","惜文","香寒","新柔","语蓉","夜蓉","涵柏","醉蓝",
        "春儿","语琴","从彤","傲晴","语兰","又菱","碧彤","元霜","怜梦","紫寒","妙彤","曼易","紫翠","雨寒",
        "易烟","如萱","若南","寻真","晓亦","慕灵","寻雁","雪柳","孤岚","笑霜","海云","凝天","沛珊","寒云",
        "冰旋","宛儿","绿真","盼儿","晓霜","碧凡","夏菡","曼香","若烟","半梦","雅绿","冰蓝","灵槐","平安",
        "书翠","翠风","香巧","代云","梦曼","幼翠","友巧","听寒","梦柏","醉易","访旋","亦玉","凌萱","怀亦",
        "笑蓝","春翠","靖柏","夜蕾","冰夏","梦松","书雪","乐枫","念薇","寻春","忆香","静曼","凡旋","以亦",
        "念露","芷蕾","千兰","雁玉","冷卉","紫山","千琴","恨天","傲芙","盼山","怀蝶","冰兰","翠萱","问旋",
        "从南","白易","问筠","如霜","半芹","丹珍","冰彤","亦寒","寒雁","怜云","寻文","乐丹","翠柔","谷山",
        "之瑶","冰露","尔珍","谷雪","乐萱","涵菡","海莲","傲蕾","青槐","冬儿","易梦","惜雪","宛海","之柔",
        "夏青","亦瑶","妙菡","春竹","痴梦","紫蓝","访蕊","芷蕊","凡蕾","凡柔","安蕾","天荷","含玉","书兰",
        "雅琴","书瑶","春雁","夏槐","念芹","怀萍","代曼","幻珊","谷丝","秋翠","白晴","海露","代荷","含玉",
        "书蕾","听白","访琴","灵雁","秋春","雪青","乐瑶","含烟","涵双","平蝶","雅蕊","傲之","灵薇","绿春",
        "含蕾","从梦","从蓉","初丹","听兰","听蓉","语芙","夏彤","凌瑶","忆翠","幻灵","怜菡","紫南","依珊",
        "妙竹","访烟","怜蕾","映寒","友绿","冰萍","惜霜","凌香","芷蕾","雁卉","迎梦","元柏","代萱","紫真",
        "千青","凌寒","紫安","寒安","怀蕊","秋荷","涵雁","以山","凡梅","盼曼","翠彤","谷冬","新巧","冷安",
        "千萍","冰烟","雅阳","友绿","南松","诗云","飞风","寄灵","书芹","幼蓉","以蓝","笑寒","忆寒","秋烟",
        "芷巧","水香","映之","醉波","幻莲","夜山","芷卉","向彤","小玉","幼南","凡梦","尔曼","念波","迎松",
        "青寒","笑天","涵蕾","碧菡","映秋","盼烟","寒香","小凡","代亦","梦露","映波","友蕊","寄凡","怜蕾",
        "雁枫","水绿","曼荷","笑珊","寒珊","谷南","慕儿","夏岚","友儿","小萱","紫青","妙菱","冬寒","曼柔",
        "语蝶","青筠","夜安","觅海","问安","晓槐","雅山","访云","翠容","晓绿","以菱","冬云","含玉","访枫",
        "含卉","夜白","灵竹","醉薇","元珊","幻波","盼夏","元瑶","迎曼","水云","访琴","妙海","紫霜","平夏",
        "凌旋","孤丝","怜寒","向萍","凡松","青丝","翠安","凌雪","绮菱","代云","寻南","春文","香薇","冬灵",
        "凌珍","紫槐","雪旋","盼海","映梦","安雁","映容","凝阳","盼香","雪萍","半雪","谷雪","白薇","梦菡",
        "如波","又晴","香菱","冰淇","琉璃","玉晓","艺雅","云曦","洛清","菱悦","颜玉","凌雪","秦紫","蓝晴",
        "雨茉","浅夜","紫沫","诺希","青澄","朔月","影沙","冬亦","落夏","苏雅",
        #endregion 
    };
    /// <summary>
    /// 翅膀动画次数
    /// </summary>
    private int AnimCount = 0;
    /// <summary>
    /// 翅膀摆动角度
    /// </summary>
    private float AnimeEA = 16f;
    /// <summary>
    /// 人物贴图显示速度
    /// </summary>
    private float ShowSpeed = 0.05f;

    public override void AFUIInit(object param)
    {
        // The param must be a boxed int, or the unboxing cast throws InvalidCastException. A value
        // of 0 opens the create page, and any other value, such as 1 or -1, opens the select page.
        int type = (int)param;
        switch (type)
        {
            case 0:
                InitType(CharPanelType.Creat);
                break;
            default:
                InitType(CharPanelType.Select);
                break;
        }
    }

    #region 生命周期方法
    void Awake()
    {
        // Both handlers are registered here and removed in OnDestroy with the same delegates, so
        // the reply callbacks only reach this panel while it exists.
        MsgDispatch.AddListener(12321, Process_CREATE_CHARACTER);
        MsgDispatch.AddListener(12337, Process_DELETE_CHARACTER);

        // Indexed assignment on a List does not grow it, so AllCharTexture must already hold nine
        // slots. Slots 0-2 are the bodies for sex 200 with jobs 100, 101 and 102, slots 3-5 are
        // the same jobs for sex 201, and slots 6-8 are the wings per job, matching the lookups in
        // SetCharTexture.
        AllCharTexture[0] = Global.TextAssetToTexture("Login/RoleTexture/nanzhanshi_s");
        AllCharTexture[1] = Global.TextAssetToTexture("Login/RoleTexture/nanfashi_s");
        AllCharTexture[2] = Global.TextAssetToTexture("Login/RoleTexture/nandaoshi_s");
        AllCharTexture[3] = Global.TextAssetToTexture("Login/RoleTexture/nvzhanshi_s");
        AllCharTexture[4] = Global.TextAssetToTexture("Login/RoleTexture/nvfashi_s");
        AllCharTexture[5] = Global.TextAssetToTexture("Login/RoleTexture/nvdaoshi_s");

        AllCharTexture[6] = Global.TextAssetToTexture("Login/RoleTexture/wing_zhanshi");
        AllCharTexture[7] = Global.TextAssetToTexture("Login/RoleTexture/wing_fashi");
        AllCharTexture[8] = Global.TextAssetToTexture("Login/RoleTexture/wing_daoshi");

        // Each render queue is the panel's startingRenderQueue plus a widget depth. FireEffect
        // sits one below mCharTexture: a start of 3000 and a depth of 5 give 3004.
        int renderQ = base.GetComponent<UIPanel>().startingRenderQueue + mCharTexture.depth - 1;
        FireEffect.SetRenderQ(renderQ, false);

        // The two selection effects go one queue above the first slot's title and the first job
        // button. This reads mChars[0] and ShowJobButton[0], so both lists must be non-empty when
        // Awake runs.
        renderQ = base.GetComponent<UIPanel>().startingRenderQueue + mChars[0].CharTitle.depth + 1;
        SelectCharEffect.SetRenderQ(renderQ, false);

        renderQ = base.GetComponent<UIPanel>().startingRenderQueue + ShowJobButton[0].depth + 1;
        CreatCharEffect.SetRenderQ(renderQ, false);
    }

    void Start()
    {
        // InitType also calls InitPos, so the anchors are recomputed again on every mode change.
        // InitWingAnim is started only here and then keeps itself going through Finish.
        InitPos();
        InitWingAnim();
    }

    #endregion

    #region 初始化方法

    /// <summary>
    /// 初始化面板
    /// </summary>
    /// <param name="type"></param>
    public void InitType(CharPanelType type)
    {
        this.mType = type;
        // On a failed parse, TryParse sets mAreaNum to 0. That value is the area argument passed
        // to CreateCharacter.
        int.TryParse(DisplayMap.mGameArea, out mAreaNum);
        // FireEffCtr is called with its default of false: the first two fire effects are shown,
        // and the third and fourth are hidden.
        FireEffCtr();
        // Clearing to -1 makes the next Char_Click on any slot, index 0 included, count as a new
        // selection.
        SelectChar = -1;
        // This call can re-enter InitType. In select mode with an empty character list, InitChar
        // switches to create mode, so by the time the following InitPos runs, mType is already
        // Creat.
        SetShowObj();
        InitPos();
    }
    /// <summary>
    /// 设置显示物体
    /// </summary>
    private void SetShowObj()
    {
        switch (mType)
        {
            case CharPanelType.Creat:
                CreatObj.SetActive(true);
                SelectObj.SetActive(false);
                // Each entry into create mode re-rolls the job, sex and name. The shared enter
                // button's text follows the mode.
                EnterButtonText.text = "创建人物";
                RandomAll();
                break;
            case CharPanelType.Select:
                CreatObj.SetActive(false);
                SelectObj.SetActive(true);
                EnterButtonText.text = "进入游戏";
                InitChar();
                break;
        }
    }

    #endregion 

    #region 页面公用按钮

    /// <summary>
    /// 进入游戏/创建角色
    /// </summary>
    public void CreatOrEnter_Click()
    {
        // Passing true shows all four fire effects and schedules HideFireEff two seconds later.
        // The sound is started only if it is not already playing.
        FireEffCtr(true);
        if (!mAudio.isPlaying)
        {
            mAudio.Play();
        }
        // Cancelling before re-invoking means repeated clicks within 1.5 seconds restart the
        // delay. Only one EnterGame then runs, 1.5 seconds after the last click.
        CancelInvoke("EnterGame");
        Invoke("EnterGame", 1.5f);
    }
    /// <summary>
    /// 进入游戏
    /// </summary>
    private void EnterGame()
    {
        // This message goes out in both modes before the mode-specific step.
        MsgDispatch.SendMsg(32847, null, false);

        switch (mType)
        {
            case CharPanelType.Creat:

                // Colliders are switched off and an 8-second connectTimeout is armed before the
                // request is sent. Process_CREATE_CHARACTER cancels the timeout and turns the
                // colliders back on when the reply arrives.
                SetCollider(false);
                showloadingPanel();
                CancelInvoke("connectTimeout");
                Invoke("connectTimeout", 8);
                // Sends the name last stored by SetRandomName or Input_Submit, together with the
                // current job, sex and area, and an empty string as the last argument.
                Global.mInterClient.CreateCharacter(mCharacterName, mJob, mSex, mAreaNum, string.Empty);
                break;
            case CharPanelType.Select:
                // In select mode the name is the one Char_Click copied from the clicked slot. The
                // panel is closed first, and then that name is sent with the same message
                // SuccessCreate uses.
                AFUIManager.GetInstance().Close("characterpanel");
                MsgDispatch.SendMsg(32768, mCharacterName, false);
                break;
        }
    }

    /// <summary>
    /// 点击公告
    /// </summary>
    public void Bullentin_Click()
    {
        MsgDispatch.SendMsg(32918, null, false);
    }

    /// <summary>
    /// 返回按钮
    /// </summary>
    public void Back_Click()
    {
        switch (mType)
        {
            case CharPanelType.Creat:
                // From create mode, Back returns to the select page only if the client already
                // holds characters. Otherwise it sends the same message that Back sends from the
                // select page.
                if (Global.mInterClient.mCharList.Count > 0)
                {
                    InitType(CharPanelType.Select);
                }
                else
                {
                    MsgDispatch.SendMsg(32839, null, false);
                }
                break;
            case CharPanelType.Select:
                MsgDispatch.SendMsg(32839, null, false);
                break;
        }
    }

    #endregion 

    #region  创建页面按钮

    /// <summary>
    /// 仙/百
    /// </summary>
    public void Job100_Click()
    {
        // Clicking the job that is already chosen does nothing. mJob changes at once, while
        // CurShowJob keeps the job being shown until ChangeComplete copies mJob into it.
        if (mJob == 100)
        {
            return;
        }
        mJob = 100;
        // StartRound runs only when the shown job differs, and it turns from CurShowJob toward the
        // new mJob.
        if (this.CurShowJob != this.mJob)
        {
            StartRound();
        }
    }

    /// <summary>
    /// 魔/千
    /// </summary>
    public void Job101_Click()
    {
        if (mJob == 101)
        {
            return;
        }
        mJob = 101;
        if (this.CurShowJob != this.mJob)
        {
            // Same pattern as Job100_Click, for job 101.
            StartRound();
        }
    }

    /// <summary>
    /// 佛/万
    /// </summary>
    public void Job102_Click()
    {
        if (mJob == 102)
        {
            return;
        }
        mJob = 102;

        // Same pattern as Job100_Click, for job 102.
        if (this.CurShowJob != this.mJob)
        {
            this.StartRound();
        }
    }

    /// <summary>
    /// 快捷选择职业
    /// </summary>
    public void QuickSelectJob()
    {
        // Cycles 100→101→102→100 based on the job shown, not on mJob. Any other CurShowJob value
        // does nothing.
        switch (CurShowJob)
        {
            case 100:
                Job101_Click();
                break;
            case 101:
                Job102_Click();
                break;
            case 102:
                Job100_Click();
                break;
        }
    }

    /// <summary>
    /// 性别男按钮
    /// </summary>
    public void Sex200_Click()
    {
        if (mSex == 200)
        {
            return;
        }
        mSex = 200;
        // The two sex sprites swap their highlighted names. A new name is rolled because the
        // forename list depends on mSex, and SetCharTexture picks the body texture for the new
        // sex.
        SexNan.spriteName = "nan_a";
        SexNv.spriteName = "nv_b";
        SetRandomName();
        SetCharTexture();
    }

    /// <summary>
    /// 性别按钮女
    /// </summary>
    public void Sex201_Click()
    {
        if (mSex == 201)
        {
            return;
        }
        mSex = 201;
        // Mirror of Sex200_Click for sex 201, with the highlighted sprite names reversed.
        SexNan.spriteName = "nan_b";
        SexNv.spriteName = "nv_a";
        SetRandomName();
        SetCharTexture();
    }

    /// <summary>
    /// 随机名字
    /// </summary>
    public void RandomName_Click()
    {
        SetRandomName();
    }

    /// <summary>
    /// 输入框回掉
    /// </summary>
    public void Input_Submit()
    {
        // The chained assignment copies mNameLabel.text into CreatName.value, its label and
        // mCharacterName in one statement.
        mCharacterName = CreatName.value = CreatName.label.text = mNameLabel.text;

        // Length counts UTF-16 chars. A 9-character entry raises the alert and keeps characters
        // 0-6, which are written back to all three places.
        if (mNameLabel.text.Length > 7)
        {
            Global.Alert("角色名限7字以内!");
            mCharacterName = CreatName.value = CreatName.label.text = mNameLabel.text.Substring(0, 7);
        }    

    }

    #endregion 

    #region 选择页面按钮

    /// <summary>
    /// 选择角色
    /// </summary>
    /// <param name="mchar"></param>
    public void Char_Click(Char mchar)
    {
        // Clicking the slot that is already selected returns early. Otherwise the slot's sex, job
        // and name become the values that SetCharTexture, EnterGame and SureDele use.
        if (SelectChar == mchar.mIndex)
        {
            return;
        }
        SelectChar = mchar.mIndex;
        mSex = mchar.mSex;
        mJob = mchar.mJob;
        mCharacterName = mchar.mName;
        mNameLabel.text = mchar.CharName.text;
        // Only y changes: the delete button lines up vertically with the clicked slot and keeps
        // its x and z.
        DeleCharButton.localPosition = new Vector3(DeleCharButton.localPosition.x, mchar.transform.localPosition.y, DeleCharButton.localPosition.z);
        SetCharTexture();
        // Only slots that hold a character get ChangeState. Empty slots are skipped.
        for (int i = 0; i < mChars.Count; i++)
        {
            if (mChars[i].HasChar)
            {
                mChars[i].ChangeState();
            }
        }

    }

    /// <summary>
    /// 删除人物按钮
    /// </summary>
    public void DeleChar_Click()
    {
        // The mode and SelectChar, which is -1 when no slot is picked, are handed to the tip panel
        // together with the prompt text.
        mTipPanel.ShowTips(mType, "请输入验证码以确认删除角色，已删除的角色无法重新使用", SelectChar);
    }

    /// <summary>
    /// Follows the same request pattern as the create path: colliders off, an 8-second timeout,
    /// then the delete by the name the last Char_Click stored. Process_DELETE_CHARACTER cancels the
    /// timeout and turns the colliders back on.
    /// </summary>
    public void SureDele()
    {
        SetCollider(false);
        showloadingPanel();
        CancelInvoke("connectTimeout");
        Invoke("connectTimeout", 8);
        Global.mInterClient.DeleteCharacter(mCharacterName);
    }

    #endregion

    #region 其他方法

    /// <summary>
    /// 设置左侧Param
    /// </summary>
    private void SetLeftParam()
    {
        // Picks the sprite from mJob; a job outside 100-102 keeps the previous sprite.
        // MakePixelPerfect then resizes the widget to the sprite's own size.
        switch (mJob)
        {
            case 100:
                LeftParamSprite.spriteName = "zhanli";
                break;
            case 101:
                LeftParamSprite.spriteName = "fali";
                break;
            case 102:
                LeftParamSprite.spriteName = "daoli";
                break;
        }
        LeftParamSprite.MakePixelPerfect();
        // Moves the parents of both widgets under the current mode's anchor transforms, which
        // InitPos positions. In select mode both go under SelectRight, with the param group placed
        // 220 units above.
        switch (mType)
        {
            case CharPanelType.Creat:
                LeftParamSprite.transform.parent.transform.parent = CreatLeft;
                LeftParamSprite.transform.parent.transform.localPosition = Vector3.zero;

                QuickChangeJobButtonBG.transform.parent.transform.parent = CreatRight;
                QuickChangeJobButtonBG.transform.parent.transform.localPosition = Vector3.zero; ;
                break;
            case CharPanelType.Select:
                LeftParamSprite.transform.parent.transform.parent = SelectRight;
                LeftParamSprite.transform.parent.transform.localPosition = new Vector3(0, 220, 0);

                QuickChangeJobButtonBG.transform.parent.transform.parent = SelectRight;
                QuickChangeJobButtonBG.transform.parent.transform.localPosition = Vector3.zero; ;

                break;
        }
    }

    /// <summary>
    /// 初始化位置
    /// </summary>
    private void InitPos()
    {
        // Each position mirrors RTAnchor across the origin. With RTAnchor at (640, 360), GG lands
        // at (-591, 311), FH at (591, 311) and EnterGameButton at (601, -291).
        GG.localPosition = new Vector3(49 - RTAnchor.localPosition.x, RTAnchor.localPosition.y - 49, 0);
        FH.localPosition = new Vector3(RTAnchor.localPosition.x - 49, RTAnchor.localPosition.y - 49, 0);
        EnterGameButton.localPosition = new Vector3(RTAnchor.localPosition.x - 39, 69 - RTAnchor.localPosition.y, 0);

        // The create and select anchors share one position per side. With the same RTAnchor, left
        // is (-441, 121) and right is (458, -99).
        SelectLeft.localPosition = CreatLeft.localPosition = new Vector3(199 - RTAnchor.localPosition.x, RTAnchor.localPosition.y - 239, 0);
        SelectRight.localPosition = CreatRight.localPosition = new Vector3(RTAnchor.localPosition.x - 182, RTAnchor.localPosition.y - 459, 0);
    }

    /// <summary>
    /// 全随机
    /// </summary>
    private void RandomAll()
    {
        // The order matters. SetRandomName reads mSex, and SetCharTexture reads both mJob and
        // mSex, so the job and sex must be rolled first.
        SetRandomJob();
        SetRandomSex();
        SetRandomName();
        SetCharTexture();
    }

    /// <summary>
    /// 随机职业
    /// </summary>
    private void SetRandomJob()
    {
        // Random.Range with int arguments excludes the upper bound, giving 100, 101 or 102.
        // CurShowJob is set as well, so the wheel starts matched without running StartRound.
        this.CurShowJob = mJob = UnityEngine.Random.Range(100, 103);
        switch (mJob)
        {
            case 100:
                // The wheel snaps to 0, -120 or 120 degrees around z, and each job button takes
                // the opposite angle. This is the same counter-rotation ShowJobButtonChange
                // applies while animating.
                ZhuanPan.transform.localEulerAngles = new Vector3(0, 0, 0);
                foreach (UISprite spr in this.ShowJobButton)
                {
                    spr.gameObject.transform.localEulerAngles = new Vector3(0, 0, 0);
                }
                break;
            case 101:
                ZhuanPan.transform.localEulerAngles = new Vector3(0, 0, -120);
                foreach (UISprite spr in this.ShowJobButton)
                {
                    spr.gameObject.transform.localEulerAngles = new Vector3(0, 0, 120);
                }
                break;
            case 102:
                ZhuanPan.transform.localEulerAngles = new Vector3(0, 0, 120);
                foreach (UISprite spr in this.ShowJobButton)
                {
                    spr.gameObject.transform.localEulerAngles = new Vector3(0, 0, -120);
                }
                break;
        }

    }

    /// <summary>
    /// 随机性别
    /// </summary>
    private void SetRandomSex()
    {
        // The upper bound is excluded, so the result is 200 or 201.
        mSex = UnityEngine.Random.Range(200, 202);
        switch (mSex)
        {
            case 200:
                SexNan.spriteName = "nan_a";
                SexNv.spriteName = "nv_b";
                break;
            case 201:
                SexNan.spriteName = "nan_b";
                SexNv.spriteName = "nv_a";
                break;
        }
    }

    /// <summary>
    /// 随机名字
    /// </summary>
    private void SetRandomName()
    {
        // The surname and forename are drawn independently, and the exclusive upper bound makes
        // every index reachable. Entries listed more than once are proportionally more likely, and
        // any mSex other than 200 draws from mForenameList_Woman.
        int xingIndex = UnityEngine.Random.Range(0, mSurnameList.Count);
        int nameIndex = 0;
        if (mSex == 200)
        {
            nameIndex = UnityEngine.Random.Range(0, mForenameList_Man.Count);
            mCharacterName = mSurnameList[xingIndex] + mForenameList_Man[nameIndex];
        }
        else
        {
            nameIndex = UnityEngine.Random.Range(0, mForenameList_Woman.Count);
            mCharacterName = mSurnameList[xingIndex] + mForenameList_Woman[nameIndex];
        }
        // The name is written to the input and its label. mCharacterName keeps the same value for
        // EnterGame.
        CreatName.value = CreatName.label.text = mCharacterName;
    }

    /// <summary>
    /// 初始化角色
    /// </summary>
    private void InitChar()
    {
        // With no characters, the panel falls back to create mode. Otherwise each slot gets its
        // index before Init, and Char_Click compares that index with SelectChar.
        if (Global.mInterClient.mCharList.Count <= 0)
        {
            InitType(CharPanelType.Creat);
            return;
        }
        for (int i = 0; i < mChars.Count; i++)
        {
            mChars[i].mIndex = i;
            mChars[i].Init();
        }
    }

    /// <summary>
    /// 通过性别与职业设置贴图
    /// </summary>
    private void SetCharTexture()
    {
        // The alphas drop to 0.1 before the swap, and ShowmCharTexture fades them back up. At 0.05
        // per call, that takes about 18 to 19 calls to pass 1.
        mCharTexture.alpha = 0.1f;
        mWingTexture[1].alpha = 0.1f;
        mWingTexture[0].alpha = 0.1f;
        // Each of the six sex and job combinations sets the highlighted job button, the
        // quick-change background, the body texture, both wing textures and hand-tuned positions.
        // A sex outside 200-201 or a job outside 100-102 leaves the previous artwork in place.
        switch (mSex)
        {
            case 200:
                switch (mJob)
                {
                    case 100:
                        ShowJobButton[0].spriteName = "jian_a";
                        ShowJobButton[1].spriteName = "shu_b";
                        ShowJobButton[2].spriteName = "fo_b";
                        QuickChangeJobButtonBG.spriteName = "zhanshi";

                        mCharTexture.mainTexture = AllCharTexture[0];
                        mWingTexture[0].mainTexture = 
                        mWingTexture[1].mainTexture = 
                        AllCharTexture[6];

                        mCharTexture.transform.localPosition = new Vector3(-30, -4, 0);
                        WingObj.transform.localPosition = new Vector3(10, 90, 0);
                        WingObj.transform.eulerAngles = new Vector3(0, 354, 0);

                        break;
                    case 101:
                        ShowJobButton[0].spriteName = "jian_b";
                        ShowJobButton[1].spriteName = "shu_a";
                        ShowJobButton[2].spriteName = "fo_b";
                        QuickChangeJobButtonBG.spriteName = "fashi";

                        mCharTexture.mainTexture = AllCharTexture[1];
                        mWingTexture[1].mainTexture = AllCharTexture[7];
                        mWingTexture[0].mainTexture = AllCharTexture[7];

                        mCharTexture.transform.localPosition = new Vector3(73, -25, 0);
                        WingObj.transform.localPosition = new Vector3(-2, 50, 0);
                        WingObj.transform.eulerAngles = new Vector3(0, 8, 0);

                        break;
                    case 102:
                        ShowJobButton[0].spriteName = "jian_b";
                        ShowJobButton[1].spriteName = "shu_b";
                        ShowJobButton[2].spriteName = "fo_a";
                        QuickChangeJobButtonBG.spriteName = "daoshi";

                        mCharTexture.mainTexture = AllCharTexture[2];
                        mWingTexture[1].mainTexture = AllCharTexture[8];
                        mWingTexture[0].mainTexture = AllCharTexture[8];

                        mCharTexture.transform.localPosition = new Vector3(2, -20, 0);
                        WingObj.transform.localPosition = new Vector3(10, 70, 0);
                        WingObj.transform.eulerAngles = new Vector3(0, 352, 0);
                        break;
                }
                break;
            case 201:
                switch (mJob)
                {
                    case 100:
                        ShowJobButton[0].spriteName = "jian_a";
                        ShowJobButton[1].spriteName = "shu_b";
                        ShowJobButton[2].spriteName = "fo_b";
                        QuickChangeJobButtonBG.spriteName = "zhanshi";

                        mCharTexture.mainTexture = AllCharTexture[3];
                        mWingTexture[1].mainTexture = AllCharTexture[6];
                        mWingTexture[0].mainTexture = AllCharTexture[6];

                        mCharTexture.transform.localPosition = new Vector3(-4, -64, 0);
                        WingObj.transform.localPosition = new Vector3(-8, 50, 0);
                        WingObj.transform.eulerAngles = new Vector3(0, 2, 0);

                        break;
                    case 101:
                        ShowJobButton[0].spriteName = "jian_b";
                        ShowJobButton[1].spriteName = "shu_a";
                        ShowJobButton[2].spriteName = "fo_b";
                        QuickChangeJobButtonBG.spriteName = "fashi";

                        mCharTexture.mainTexture = AllCharTexture[4];
                        mWingTexture[1].mainTexture = AllCharTexture[7];
                        mWingTexture[0].mainTexture = AllCharTexture[7];

                        mCharTexture.transform.localPosition = new Vector3(-16, -22, 0);
                        WingObj.transform.localPosition = new Vector3(-10, 20, 0);
                        WingObj.transform.eulerAngles = new Vector3(0, 4, 0);

                        break;
                    case 102:
                        ShowJobButton[0].spriteName = "jian_b";
                        ShowJobButton[1].spriteName = "shu_b";
                        ShowJobButton[2].spriteName = "fo_a";
                        QuickChangeJobButtonBG.spriteName = "daoshi";

                        mCharTexture.mainTexture = AllCharTexture[5];
                        mWingTexture[1].mainTexture = AllCharTexture[8];
                        mWingTexture[0].mainTexture = AllCharTexture[8];

                        mCharTexture.transform.localPosition = new Vector3(-5, -8, 0);
                        WingObj.transform.localPosition = new Vector3(8, 80, 0);
                        WingObj.transform.eulerAngles = new Vector3(0, 6, 0);
                        break;
                }
                break;
        }
        // MakePixelPerfect resizes each widget to its new texture, so body and wing textures of
        // different sizes still show at native scale.
        mCharTexture.MakePixelPerfect();
        mWingTexture[0].MakePixelPerfect();
        mWingTexture[1].MakePixelPerfect();
        // InitEffect and SetLeftParam also depend on mJob and mType, so they are refreshed on
        // every swap.
        InitEffect();
        SetLeftParam();
        // Cancelling first stops a fade left running by an earlier swap, so only one repeating
        // fade is active at a time.
        CancelInvoke("ShowmCharTexture");
        InvokeRepeating("ShowmCharTexture", 0, 0.01f);
    }

    /// <summary>
    /// 安装特效
    /// </summary>
    private void InitEffect()
    {
        // Create mode shows only the ZhuanEffect entry at job minus 100. Any other mode moves the
        // matching JobEffect under SelectCharEffect at a per-job offset and hides the other two.
        if (mType == CharPanelType.Creat)
        {
            switch (mJob)
            {
                case 100:
                    ZhuanEffect[0].SetActive(true);
                    ZhuanEffect[1].SetActive(false);
                    ZhuanEffect[2].SetActive(false);
                    break;
                case 101:
                    ZhuanEffect[0].SetActive(false);
                    ZhuanEffect[1].SetActive(true);
                    ZhuanEffect[2].SetActive(false);
                    break;
                case 102:
                    ZhuanEffect[0].SetActive(false);
                    ZhuanEffect[1].SetActive(false);
                    ZhuanEffect[2].SetActive(true);
                    break;
            }
        }
        else
        {
            switch (mJob)
            {
                case 100:
                    // The parent is set before localPosition, so the offset, such as (1, 177, 0),
                    // is relative to SelectCharEffect.
                    JobEffect[0].transform.parent = SelectCharEffect.transform;
                    JobEffect[0].transform.localPosition = new Vector3(1, 177, 0);
                    JobEffect[0].SetActive(true);
                    JobEffect[1].SetActive(false);
                    JobEffect[2].SetActive(false);
                    break;
                case 101:
                    JobEffect[0].SetActive(false);
                    JobEffect[1].transform.parent = SelectCharEffect.transform;
                    JobEffect[1].transform.localPosition = new Vector3(0, 62, 0);
                    JobEffect[1].SetActive(true);
                    JobEffect[2].SetActive(false);
                    break;
                case 102:
                    JobEffect[0].SetActive(false);
                    JobEffect[1].SetActive(false);
                    JobEffect[2].transform.parent = SelectCharEffect.transform;
                    JobEffect[2].transform.localPosition = new Vector3(0, -41, 0);
                    JobEffect[2].SetActive(true);
                    break;
            }
        }
    }

    /// <summary>
    /// 初始化翅膀动画
    /// </summary>
    private void InitWingAnim()
    {
        Vector3 rota_a;
        Vector3 rota_b;
        Vector3 scale_a;
        Vector3 scale_b;
        float Year = 1.4f;
        float Anima_a = 0.15f;
        float Anima_b = 0.25f;
        // Even AnimCount swings from -AnimeEA to +AnimeEA, which is ±16 degrees around y, while
        // scaling from 0.99 to 1.01. Odd counts reverse both, so the cycles alternate.
        if (AnimCount % 2 == 0)
        {
            rota_a = new Vector3(0, -AnimeEA, 0);
            rota_b = new Vector3(0, AnimeEA, 0);
            scale_a = new Vector3(0.99f, 0.99f, 1);
            scale_b = new Vector3(1.01f, 1.01f, 1);
        }
        else
        {
            rota_a = new Vector3(0, AnimeEA, 0);
            rota_b = new Vector3(0, -AnimeEA, 0);
            scale_a = new Vector3(1.01f, 1.01f, 1);
            scale_b = new Vector3(0.99f, 0.99f, 1);
        }
        for (int i = 0; i < 2; i++)
        {
            // Wing 0 turns from rota_a to rota_b and wing 1 the other way. The from and to values
            // set after Begin decide the swing.
            if (i == 0)
            {
                TweenRotation Midian_a = TweenRotation.Begin(mWingTexture[i].gameObject, Year, new Quaternion(rota_b.x, rota_b.y, rota_b.z, 0));
                Midian_a.from = rota_a;
                Midian_a.to = rota_b;
                Midian_a.style = UITweener.Style.Once;
                Midian_a.duration = Year;
                Midian_a.delay = Anima_a;

            }
            else
            {
                TweenRotation Midian_b = TweenRotation.Begin(mWingTexture[i].gameObject, Year, new Quaternion(rota_a.x, rota_a.y, rota_a.z, 0));
                Midian_b.from = rota_b;
                Midian_b.to = rota_a;
                Midian_b.style = UITweener.Style.Once;
                Midian_b.duration = Year;
                Midian_b.delay = Anima_a;
                // Only the second wing's rotation tween gets the Finish callback, so Finish runs
                // once per cycle. Rotations start after 0.15 s and end at 1.55 s; scaling starts
                // after 0.25 s and would end at 1.65 s.
                EventDelegate Midian_c = new EventDelegate(this, "Finish");
                EventDelegate.Add(Midian_b.onFinished, Midian_c);
            }
            // Both wings get the same scale tween from scale_a to scale_b over 1.4 seconds after
            // the 0.25-second delay.
            TweenScale Midian_d = TweenScale.Begin(mWingTexture[i].gameObject, Year, scale_b);
            Midian_d.from = scale_a;
            Midian_d.to = scale_b;
            Midian_d.style = UITweener.Style.Once;
            Midian_d.duration = Year;
            Midian_d.delay = Anima_b;

        }
    }

    /// <summary>
    /// 结束后再启动动画
    /// </summary>
    private void Finish()
    {
        // Finish removes both tween components from each wing and snaps it to the end pose of the
        // cycle just played. For an even AnimCount, wing 0 ends at +16 degrees, wing 1 at -16 and
        // both at scale 1.01.
        for (int i = 0; i < 2; i++)
        {
            TweenRotation Midian_a = mWingTexture[i].GetComponent<TweenRotation>();
            if (Midian_a != null)
            {
                Destroy(Midian_a);
            }
            TweenScale Midian_b = mWingTexture[i].GetComponent<TweenScale>();
            if (Midian_b != null)
            {
                Destroy(Midian_b);
            }

            if (AnimCount % 2 == 0)
            {
                if (i == 0)
                {
                    mWingTexture[i].transform.localEulerAngles = new Vector3(0, AnimeEA, 0);
                }
                else
                {
                    mWingTexture[i].transform.localEulerAngles = new Vector3(0, -AnimeEA, 0);
                }
                mWingTexture[i].transform.localScale = new Vector3(1.01f, 1.01f, 1);
            }
            else
            {
                if (i == 0)
                {
                    mWingTexture[i].transform.localEulerAngles = new Vector3(0, -AnimeEA, 0);
                }
                else
                {
                    mWingTexture[i].transform.localEulerAngles = new Vector3(0, AnimeEA, 0);
                }
                mWingTexture[i].transform.localScale = new Vector3(0.99f, 0.99f, 1);
            }
        }
        // The parity flips, so the next cycle plays in reverse. The restart waits 0.025 s after an
        // even cycle and 0.035 s after an odd one.
        AnimCount++;
        float Delay = 0;
        if (AnimCount % 2 == 1)
        {
            Delay = 0.025f;
        }
        else
        {
            Delay = 0.035f;
        }
        Invoke("InitWingAnim", Delay);
    }

    /// <summary>
    /// 显示人物贴图
    /// </summary>
    private void ShowmCharTexture()
    {
        // Each call raises the body alpha by ShowSpeed and copies it to both wings. Once it passes
        // 1, all three are clamped to 1 and the repetition is cancelled.
        mCharTexture.alpha += ShowSpeed;
        mWingTexture[0].alpha =
        mWingTexture[1].alpha = mCharTexture.alpha;

        if (mCharTexture.alpha > 1)
        {
            mWingTexture[0].alpha =
            mWingTexture[1].alpha = mCharTexture.alpha = 1;
            CancelInvoke("ShowmCharTexture");
        }
    }

    #endregion 

    #region 回掉方法

    /// <summary>
    /// 创角色的回掉
    /// </summary>
    /// <param name="param"></param>
    private void Process_CREATE_CHARACTER(object param)
    {
        // First undoes the request state from EnterGame: timeout cancelled, loading stopped,
        // colliders back on. The param must be a Dictionary<string, object> with an int "result"
        // and, for 100, a string "resname".
        CancelInvoke("connectTimeout");
        hideloadingPanel();
        SetCollider(true);
        Dictionary<string, object> dict = (Dictionary<string, object>)param;
        int result = (int)dict["result"];
        // 100 counts as success; every other code goes to FailCreate.
        switch (result)
        {
            case 100:
                SuccessCreate((string)dict["resname"]);
                break;
            default:
                FailCreate((int)dict["result"]);
                break;
        }
    }

    /// <summary>
    /// 删除角色回掉
    /// </summary>
    /// <param name="param"></param>
    private void Process_DELETE_CHARACTER(object param)
    {
        CancelInvoke("connectTimeout");
        hideloadingPanel();
        SetCollider(true);
        // For deletes, the param is a boxed int itself: 100 means success, and anything else means
        // failure.
        int result = (int)param;
        switch (result)
        {
            case 100:
                SuccessDelete();
                break;
            default:
                FailedDelete();
                break;
        }
    }

    /// <summary>
    /// 创建角色成功
    /// </summary>
    /// <param name="charName"></param>
    public void SuccessCreate(String charName)
    {
        // mIsFirstInGame is set before the panel closes and the name is sent on. The name comes
        // from the reply's resname, not from mCharacterName.
        DisplayMap.mIsFirstInGame = true;
        AFUIManager.GetInstance().Close("characterpanel");
        MsgDispatch.SendMsg(32768, (string)charName, false);
        // The object named AF_Recieve is found by name on each success and given the created name.
        GameObject.Find("AF_Recieve").GetComponent
            <Recieve>().OnRoleCreate(charName);
    }

    /// <summary>
    /// 创建角色失败
    /// </summary>
    /// <param name="error_type"></param>
    public void FailCreate(int error_type)
    {
        // 103 and both 101 and 104 show a tip with index 0. Any other code is only logged.
        switch (error_type)
        {
            case 103:
                mTipPanel.ShowTips(mType, "你输入的名字已被占用，请重新输入！", 0);
                break;
            case 101:
            case 104:
                mTipPanel.ShowTips(mType, "名字不能包含非法字符，请重新输入！", 0);
                break;
            default:
                Debug.Log("FailCreate:" + error_type.ToString());
                break;
        }

    }

    /// <summary>
    /// 删除角色成功
    /// </summary>
    public void SuccessDelete()
    {
        // Removes the first entry whose name matches. The break right after Remove is needed,
        // because changing a List during foreach makes the enumerator throw on its next step.
        foreach (InterChar j in Global.mInterClient.mCharList)
        {
            if (j.mName == mCharacterName)
            {
                Global.mInterClient.mCharList.Remove(j);
                break;
            }
        }
        Global.Alert("角色已删除");
        // If characters remain, the selection is cleared and each slot re-Inits from the updated
        // list. If none remain, the panel switches to create mode.
        if (Global.mInterClient.mCharList.Count > 0)
        {
            SelectChar = -1;
            for (int i = 0; i < this.mChars.Count; i++)
            {
                mChars[i].Init();
            }
        }
        else
        {
            InitType(CharPanelType.Creat);
        }
    }

    /// <summary>
    /// 删除角色失败
    /// </summary>
    public void FailedDelete()
    {
        Global.Alert("角色删除失败");
    }

    /// <summary>
    /// 显示请求页面
    /// </summary>
    private void showloadingPanel()
    {
        // The coroutine is started and stopped by name. Unity's StopCoroutine with a string only
        // stops coroutines that were started with that same string.
        StartCoroutine("loadingAnimartion");
    }

    /// <summary>
    /// 隐藏请求页面
    /// </summary>
    private void hideloadingPanel()
    {
        StopCoroutine("loadingAnimartion");
    }

    private IEnumerator loadingAnimartion()
    {
        while (true)
        {
            yield return null;
        }
    }

    private void connectTimeout()
    {
        // Only sends the timeout message. The colliders the request disabled are left as they are.
        MsgDispatch.SendMsg(32872, null, false);
    }

    /// <summary>
    /// 设置按钮碰撞
    /// </summary>
    /// <param name="OpenOrClose"></param>
    private void SetCollider(bool OpenOrClose)
    {
        // Null entries are skipped, so unassigned or destroyed colliders do not throw.
        foreach (BoxCollider collider in Colliders)
        {
            if (collider != null)
            {
                collider.enabled = OpenOrClose;
            }
        }
    }

    #endregion

    #region 转盘动画相关

    /// <summary>
    /// 夺魔转动
    /// </summary>
    private void StartRound()
    {
        // The colliders stay off until ChangeComplete. Every transition turns the wheel the same
        // way: -120 degrees over 0.5 s for 100→101, 101→102 and 102→100, and -240 degrees over 1 s
        // for the reverse steps.
        SetCollider(false);
        switch (CurShowJob)
        {
            case 100:
                switch (mJob)
                {
                    case 102:
                        // Only the wheel's tween carries oncomplete, which calls ChangeComplete on
                        // this object. The button tweens have no callback.
                        iTween.RotateAdd(this.ZhuanPan, iTween.Hash(
                              "amount", new Vector3(0, 0, -240),
                              "time", RoundTime * 2,
                              "islocal", true,
                              "EaseType", iTween.EaseType.linear,
                              "oncomplete", "ChangeComplete",
                              "oncompletetarget", this.gameObject));
                        ShowJobButtonChange(2);
                        break;
                    case 101:
                        iTween.RotateAdd(this.ZhuanPan, iTween.Hash(
                              "amount", new Vector3(0, 0, -120),
                              "time", RoundTime,
                              "islocal", true,
                              "EaseType", iTween.EaseType.linear,
                              "oncomplete", "ChangeComplete",
                              "oncompletetarget", this.gameObject));
                        ShowJobButtonChange(1);
                        break;
                    default:
                        break;
                }
                break;
            case 102:
                switch (mJob)
                {
                    case 100:
                        iTween.RotateAdd(this.ZhuanPan, iTween.Hash(
                              "amount", new Vector3(0, 0, -120),
                              "time", RoundTime,
                              "islocal", true,
                              "EaseType", iTween.EaseType.linear,
                              "oncomplete", "ChangeComplete",
                              "oncompletetarget", this.gameObject));
                        ShowJobButtonChange(1);
                        break;
                    case 101:
                        iTween.RotateAdd(this.ZhuanPan, iTween.Hash(
                              "amount", new Vector3(0, 0, -240),
                              "time", RoundTime * 2,
                              "islocal", true,
                              "EaseType", iTween.EaseType.linear,
                              "oncomplete", "ChangeComplete",
                              "oncompletetarget", this.gameObject));
                        ShowJobButtonChange(2);
                        break;
                    default:
                        break;
                }
                break;
            case 101:
                switch (mJob)
                {
                    case 102:
                        iTween.RotateAdd(this.ZhuanPan, iTween.Hash(
                             "amount", new Vector3(0, 0, -120),
                              "time", RoundTime,
                              "islocal", true,
                              "EaseType", iTween.EaseType.linear,
                              "oncomplete", "ChangeComplete",
                              "oncompletetarget", this.gameObject));
                        ShowJobButtonChange(1);
                        break;
                    case 100:
                        iTween.RotateAdd(this.ZhuanPan, iTween.Hash(
                              "amount", new Vector3(0, 0, -240),
                              "time", RoundTime * 2,
                              "islocal", true,
                              "EaseType", iTween.EaseType.linear,
                              "oncomplete", "ChangeComplete",
                              "oncompletetarget", this.gameObject));
                        ShowJobButtonChange(2);
                        break;
                    default:
                        break;
                }
                break;
        }
    }

    /// <summary>
    /// 人物显示按钮转盘动画
    /// </summary>
    /// <param name="index"></param>
    private void ShowJobButtonChange(int index)
    {
        foreach (UISprite spr in this.ShowJobButton)
        {
            // The buttons turn +120 degrees per step over the same time as the wheel. Index 2
            // gives +240 in 1 s, cancelling the wheel's -240.
            iTween.RotateAdd(spr.gameObject, iTween.Hash(
                              "amount", new Vector3(0, 0, 120 * index),
                              "time", RoundTime * index,
                              "islocal", true,
                              "EaseType", iTween.EaseType.linear));
        }
    }

    /// <summary>
    /// 转动完成
    /// </summary>
    void ChangeComplete()
    {
        // Only after the turn does CurShowJob catch up with mJob. The colliders come back on and
        // the artwork switches to the new job.
        this.CurShowJob = this.mJob;
        SetCollider(true);
        SetCharTexture();
    }

    #endregion 

    #region 火焰特效

    /// <summary>
    /// 火焰特效控制
    /// </summary>
    /// <param name="show"></param>
    private void FireEffCtr(bool show = false)
    {
        // Entries 0 and 1 are always shown at fixed left and right positions, and 2 and 3 follow
        // show at the same two spots. Null entries and any entries past index 3 are left
        // untouched.
        for (int i = 0; i < mFireEffect.Count; i++)
        {
            if(mFireEffect[i] != null)
            {
                switch (i)
                {
                    case 0:
                        mFireEffect[i].SetActive(true);
                        mFireEffect[i].transform.localPosition = new Vector3(-215, -110, 0);
                        break;
                    case 1:
                        mFireEffect[i].SetActive(true);
                        mFireEffect[i].transform.localPosition = new Vector3(183, -110, 0);
                        break;
                    case 2:
                        mFireEffect[i].SetActive(show);
                        mFireEffect[i].transform.localPosition = new Vector3(-215, -110, 0);
                        break;
                    case 3:
                        mFireEffect[i].SetActive(show);
                        mFireEffect[i].transform.localPosition = new Vector3(183, -110, 0);
                        break;
                }
            }
        }
        if (show)
        {
            // Only a show call schedules the hide. The Invoke is not cancelled, so several clicks
            // queue several HideFireEff calls.
            Invoke("HideFireEff", 2F);
        }
    }

    /// <summary>
    /// 隐藏火焰特效
    /// </summary>
    void HideFireEff()
    {
        // Reads indexes 2 and 3 directly, so mFireEffect needs at least four entries here.
        if(mFireEffect[2] != null)
        mFireEffect[2].SetActive(false);
        if (mFireEffect[3] != null)
        mFireEffect[3].SetActive(false);
    }

    #endregion 

    /// <summary>
    /// 按钮点击声音
    /// </summary>
    public void ButtonSound()
    {
        Global.OpenCloseSound();
    }

    void OnDestroy()
    {
        // Stops any iTween still running on the buttons and the wheel before this object goes
        // away. It then removes the listeners added in Awake and sends one last message.
        foreach (UISprite spr in this.ShowJobButton)
        {
            if (spr != null)
            {
                iTween.Stop(spr.gameObject);
            }
        }
        if (this.ZhuanPan != null)
        {
            iTween.Stop(this.ZhuanPan);
        }

        MsgDispatch.RemoveListener(12321, Process_CREATE_CHARACTER);
        MsgDispatch.RemoveListener(12337, Process_DELETE_CHARACTER);

        MsgDispatch.SendMsg(32919, null, false);
    }
}
