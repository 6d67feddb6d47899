/*
 * Renders one chat line in an NGUI label and overlays emoticon and VIP icon sprites on the
 * characters they replace. init can first swap a VIP marker for an ideographic space, then sets
 * the label text. RealDecodeEmo then turns each "[%n%]" code into one ideographic space, recording
 * its character index and face name. About 0.1 s later fillEmo asks NGUI for exact character
 * positions and clones the emoOrigin template at each recorded index, sized and offset per chat
 * Type. Clear resets an instance for reuse; the other public methods stack lines, size colliders
 * and route link clicks to the handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using AF.Music;


public class ChatText : MonoBehaviour
{
    /// <summary>
    /// Selects sizing and offsets in buildEmoticon and AdjustSize; Trumpt gets no per-type offset
    /// there and is restyled in AfterFill instead.
    /// </summary>
    public enum Type
    {
        Trumpt = 0,
        LittleChat = 1,
        Chat = 2,
    }

    public UIPanel panel;

    public UILabel label;

    /// <summary>
    /// Template cloned for every icon; its atlas comes from the handler in init.
    /// </summary>
    public UISprite emoOrigin;

    /********savae index when decode emotion begin***************/
    protected ChatEventHandler handler;

    /// <summary>
    /// Pairs of (character index in the stripped, replaced text, face name), filled by SaveIndex
    /// and read by fillEmo.
    /// </summary>
    protected List<KeyValuePair<int, string>> emos;
    /********savae index when decode emotion end***************/

    protected volatile bool isDecoded = false;

    // decode emotion

    public Type type;

    /// <summary>
    /// Static scratch buffers shared by all instances; fillEmo clears and refills them before
    /// reading, so their contents are only meaningful inside that call.
    /// </summary>
    protected static BetterList<Vector3> verts = new BetterList<Vector3>();

    protected static BetterList<int> indices = new BetterList<int>();

    /// <summary>
    /// Matches "[%", one or two digits, then "%]", e.g. "[%7%]" or "[%12%]".
    /// </summary>
    public static Regex regex = new Regex(@"\[%\d{1,2}%]");
    // add viplogo
    protected int VIPIconIndex = -1;

    protected string NonEmoString = string.Empty;

    /// <summary>
    /// Character index of the VIP marker in the symbol-stripped text, or -1; only values above 0
    /// produce a VIP icon.
    /// </summary>
    protected int vipindex = -1;

    /// <summary>
    /// Read by AdjustSize, which sizes emoticons from it.
    /// </summary>
    int fontSize = 0;

    void Start()
    {
        if (!isDecoded)
        {
        }
    }

    /// <summary>
    /// Order matters: VIP decoding must change the text before it is assigned, and emos must be
    /// recreated before RealDecodeEmo appends to it. handler supplies the atlas, so it must be
    /// non-null whenever label is set.
    /// </summary>
    public void init(ChatEventHandler handler, int fontSize, int width, int type, string text, bool showVIP = false)
    {
        this.handler = handler;
        if (showVIP)
        {
            text = DecodeVIP(text);
        }
        this.fontSize = fontSize;
        if (label != null)
        {
            label.bitmapFont = Global.mFont14;
            label.fontSize = fontSize;
            label.width = width;
            label.keepCrispWhenShrunk = UILabel.Crispness.Never;

            label.text = text;

            emoOrigin.atlas = handler.GetFaceAtlas();
            this.emos = new List<KeyValuePair<int, string>>();
            RealDecodeEmo();
        }
    }

    List<GameObject> vipFaceSprite = new List<GameObject>();
    /// <summary>
    /// CancelInvoke drops a pending fillEmo, and every sprite built by buildEmoticon is destroyed.
    /// emos is left as is; init replaces it.
    /// </summary>
    public void Clear()
    {
        CancelInvoke();

        for (int i = 0; i < vipFaceSprite.Count; ++i)
        {
            if (vipFaceSprite[i] != null)
            {
                GameObject.Destroy(vipFaceSprite[i]);
            }
        }
        vipFaceSprite.Clear();

        vipindex = -1;
        VIPIconIndex = -1;
        NonEmoString = string.Empty;
    }

    /// <summary>
    /// Only text after the first ':' is searched for the colored VIP tag; text with no colon or no
    /// tag comes back unchanged. The marker index is taken from the stripped text, which fillEmo
    /// also measures. The six-character " [VIP]" then becomes one ideographic space at that same
    /// index, e.g. "Name [VIP]: hi" keeps index 4.
    /// </summary>
    protected string DecodeVIP(string text)
    {
        int index = text.IndexOf(':');

        //没有说话内容
        if (index < 0)
        {
            return text;
        }

        string source = text.Substring(index);

        index = source.IndexOf("[ff9900] [VIP][-]");
        if (index < 0)
        {
            return text;
        }
        this.NonEmoString = NGUIText.StripSymbols(text);

        this.vipindex = NonEmoString.IndexOf(" [VIP]");

        if (vipindex > 0)
        {
            text = text.Replace(" [VIP]", "　");
        }


        return text;
    }

    public void UpdateCollider()
    {
        if (label != null)
        {
            BoxCollider bc = label.GetComponent<BoxCollider>();
            // Example: width 300, height 40 gives center (150, 25) and size (300, 60).
            bc.center = new Vector3((float)label.width * 0.5f, (float)(label.height) * 0.5f + 5f, 0f);
            bc.size = new Vector3(label.width, (float)(label.height + 20), 0f);
        }
    }

    public void UpdateCollider2()
    {
        if (label != null)
        {
            // Lets NGUI fit the collider to the label instead of the fixed padding UpdateCollider
            // uses.
            label.autoResizeBoxCollider = true;
            label.ResizeCollider();
        }
    }

    /// <summary>
    /// Stacks this label directly above target: target's x, and target's y plus its freshly
    /// computed height.
    /// </summary>
    public void AttachChatTextTop(ChatText target)
    {
        if (label == null)
            return;
        if (target == null)
            return;
        Vector3 tPos = target.transform.localPosition;
        Vector3 newpos = new Vector3(tPos.x, tPos.y + target.RealHeight(), 0);
        label.transform.localPosition = newpos;
        BoxCollider bc = label.GetComponent<BoxCollider>();
        bc.center = new Vector3((float)label.width * 0.5f, (float)(label.height) * 0.5f + 5f, 0f);
        bc.size = new Vector3(label.width, (float)(label.height+20), 0f);
    }

    public void LittleAttachTop(ChatText target, float boxColliderHeight)
    {
        if (label == null)
        {
            return;
        }
        if (target == null)
        {
            return;
        }

        Vector3 tPos = target.transform.localPosition;
        Vector3 newpos = new Vector3(tPos.x, tPos.y + target.RealHeight(), 0);
        label.transform.localPosition = newpos;
        BoxCollider bc = label.GetComponent<BoxCollider>();
        // A height below 1 (e.g. 0.5) disables the collider; center and size are still set.
        if (boxColliderHeight < 1)
        {
            bc.enabled = false;
        }
        else
        {
            bc.enabled = true;
        }
        bc.center = new Vector3((float)label.width * 0.5f, boxColliderHeight * 0.5f, 0f);
        bc.size = new Vector3(label.width, boxColliderHeight, 0);
    }

    /// <summary>
    /// Waits one frame before positioning, and must be started with StartCoroutine; the null checks
    /// run after that wait.
    /// </summary>
    public IEnumerator AppendAttachChatTextTop(ChatText target)
    {
        yield return 0;
        if (label == null)
            yield break;
        if (target == null)
            yield break;
        Vector3 tPos = target.transform.localPosition;
        Vector3 newpos = new Vector3(tPos.x, tPos.y + target.RealHeight(), 0);
        label.transform.localPosition = newpos;
        BoxCollider bc = label.GetComponent<BoxCollider>();
        bc.center = new Vector3((float)label.width * 0.5f, (float)(label.height) * 0.5f + 5f, 0f);
        bc.size = new Vector3(label.width, (float)(label.height + 20), 0f);
    }


    public void AttachPanel(UIPanel target)
    {
        // Works only when a panel is already assigned; target then replaces it.
        if (panel == null)
            return;
        if (target == null)
            return;
        this.panel = target;

        Vector4 new_v4 = target.baseClipRegion;
        Vector2 is_v2 = target.transform.localPosition;
        if (label != null)
        {
            // Puts the label at x 7 on the bottom edge of target's clip region: panel y + clip
            // center y - half clip height, e.g. 100 + (-50) - 200/2 = -50.
            label.transform.localPosition = new Vector3(7, is_v2.y + new_v4.y - new_v4.w * 0.5f, 0f);
        }
    }

    public void LittleAttachPanel(float x, float y, float boxcolHeight)
    {
        if (label == null)
        { return; }

        label.transform.localPosition = new Vector3(x, y, 0);
        BoxCollider bc = label.GetComponent<BoxCollider>();
        // The collider spans 0 to boxcolHeight on y around the label's origin.
        bc.center = new Vector3((float)label.width * 0.5f, boxcolHeight * 0.5f, 0f);
        bc.size = new Vector3(label.width, boxcolHeight, 0);
    }

    protected virtual IEnumerator decodeEmo()
    {
        yield return null;
    }
    // decode emotion
    protected void RealDecodeEmo()
    {
        if (label != null)
        {
            // Indices come from the symbol-stripped text, matching what fillEmo measures; each
            // code shrinks to one character, so ret subtracts the characters already removed.
            label.UpdateNGUIText();
            this.NonEmoString = NGUIText.StripSymbols(label.text);
            MatchCollection _matches = regex.Matches(NonEmoString);
            int ret = 0;
            for (int i = 0; i < _matches.Count; i++)
            {

                SaveIndex(_matches[i].Index - ret, _matches[i].Value); ;
                ret += _matches[i].Length - 1;
            }
            label.text = regex.Replace(label.text, "　");
            label.UpdateNGUIText();

            // A VIP marker at index 0 does not count. fillEmo is invoked by name after 0.1 s
            // unless Clear cancels it first.
            if (emos.Count > 0 || vipindex > 0)
            {
                Invoke("fillEmo", 0.1f);
            }
        }
    }
    protected void SaveIndex(int index, string emoCode)
    {
        // Drops the leading "[%" and trailing "%]", so "[%12%]" yields face name "12".
        string faceName = emoCode.Substring(2, emoCode.Length - 4);
        emos.Add(new KeyValuePair<int, string>(index, faceName));
    }
    // decode emotion end

    protected  void fillEmo()
    {
        if (label != null)
        {
            this.NonEmoString = NGUIText.StripSymbols(label.text);

            verts.Clear();
            indices.Clear();

            label.UpdateNGUIText();

          

            NGUIText.PrintExactCharacterPositions(NonEmoString, verts, indices);
            // The VIP icon is placed before any emoticon.
            BuildVIP();
            Vector4 xywh = new Vector4();

            // Walks emos from last to first; a failed lookup returns at once, leaving the
            // remaining icons unbuilt and AfterFill uncalled.
            for (int i = emos.Count - 1; i >= 0; i--)
            {
                bool ret = findXYWH(emos[i].Key, out xywh);

                if (ret)
                {
                    string vipName = emos[i].Value;
                    buildEmoticon(xywh, vipName);
                }
                else
                {
                    return;
                }
            }

            AfterFill();
        }
    }
    private void BuildVIP()
    {
        if (vipindex > 0)
        {
            Vector4 xywh = new Vector4();

            bool ret = findXYWH(vipindex, out xywh);

            if (ret)
            {
                string faceName = "vip";
                buildEmoticon(xywh, faceName);
            }
        }
    }
    /// <summary>
    /// 在文字对应位置生成表情或VIP图标。
    /// </summary>
    /// <param name="xywh"></param>
    /// <param name="name"></param>
    /// <returns></returns>
    private GameObject buildEmoticon(Vector4 xywh, string name)
    {
        // The name is set on the template before cloning so the child inherits it; the template
        // keeps the last name used.
        emoOrigin.spriteName = name;

        GameObject newOne = NGUITools.AddChild(this.gameObject, emoOrigin.gameObject);

        newOne.SetActive(true);
        // Tracked so Clear can destroy it.
        vipFaceSprite.Add(newOne);
        // Base position: the character's x, and y raised by the label height plus half the
        // character's width (xywh.z).
        newOne.transform.localPosition = new Vector3(xywh.x, label.height + xywh.y + xywh.z * 0.5f, 0f);
        newOne.name = name;
        //根据贴图类型进行调整，控制尺寸

        AdjustSize(newOne, type);

        // x is half the label width by integer division, e.g. 301 gives 150; Chat icons shift left
        // by it and down by the label height.
        float x = 0f;
        float y = 0f;
        //新增贴图位置调整适应系统频道和世界频道
        x = label.width / 2;
        y = label.height;
        

        if (name == "vip")
        {
            // This 0.5 scale replaces the scale AdjustSize just set.
            newOne.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
            if (type == Type.LittleChat)
            {
                newOne.transform.localPosition = new Vector3(xywh.x, label.height + xywh.y + xywh.z * 0.5f);
                // LittleChat VIP icons move left by half the width plus 6; Trumpt keeps the base
                // position.
                newOne.transform.localPosition += new Vector3(x * -1f - 6, 0f, 0f);
            }

            else if (type == Type.Chat)
            {
                newOne.transform.localPosition = new Vector3(xywh.x, label.height + xywh.y + xywh.z * 0.5f);
                newOne.transform.localPosition += new Vector3(x * -1f, y * -1 + 2f, 0f);
            }


        }
        else
        {
            if (type == Type.LittleChat)
            {
                // Emoticons gain one unit of x; Chat ones also shift by half the width and the
                // label height, while Trumpt keeps the base position.
                newOne.transform.localPosition = new Vector3(xywh.x + 1, label.height + xywh.y + xywh.z * 0.5f);
            }
            if (type == Type.Chat)
            {
                newOne.transform.localPosition = new Vector3(xywh.x + 1, label.height + xywh.y + xywh.z * 0.5f);
                newOne.transform.localPosition += new Vector3(x * -1f, y * -1f, 0f);
            }

        }

        return newOne;

    }

    // 获取当前文字表情坐标
    private bool findXYWH(int indices_index, out Vector4 xywh)
    {
        try
        {
            // verts holds two corner vertices per character, so character k uses entries 2k and
            // 2k+1, e.g. k 5 reads 10 and 11; z becomes width and w height.
            int doubleIndex = indices_index << 1;

            xywh.x = verts[doubleIndex].x;

            xywh.y = verts[doubleIndex].y;

            xywh.z = verts[doubleIndex + 1].x - xywh.x;

            xywh.w = verts[doubleIndex + 1].y - xywh.y;

            return true;
        }
        catch (System.Exception e)
        {
            // An index past the buffer throws; it is logged and returned as false with a zero
            // rectangle.
            if (label != null)
            {
                Debug.Log("error msg text:" + label.text);
            }
            Debug.LogWarning("get character pos failed, when dealing with chat msg,error:" + e.Message);
            xywh = Vector4.zero;
            return false;
        }
    }
    // onclick link
    private void OnClick()
    {
        if (transform != null)
        {
            // Click point in this object's local space, where the label measures its links.
            Vector2 mousePos = transform.InverseTransformPoint(UICamera.lastWorldPosition);

            if (label != null)
            {
                string url = null;
                string url1 = null;
                string url2 = null;

                url = label.GetUrlAtPosition(mousePos);

                // On a miss, probes 20 units below and above: a single hit is used, two equal hits
                // are used, two different hits leave no link.
                if (url == null)
                {
                    url1 = label.GetUrlAtPosition(mousePos + new Vector2(0, -20f));
                    url2 = label.GetUrlAtPosition(mousePos + new Vector2(0, 20));

                    if (url1 != null && url2 != null)
                    {
                        if (url1 == url2)
                        {
                            url = url1;
                        }
                    }
                    else
                    {
                        if (url1 != null)
                        {
                            url = url1;
                        }
                        else if (url2 != null)
                        {
                            url = url2;
                        }
                    }
                }

                if (url != null)
                {
                    if (this.handler != null )
                    {
                        this.handler.HadleLink(url, this);
                    }
                }
                else
                {
                    // A LittleChat click that hits no link opens the "afmenu" window.
                    if (type == Type.LittleChat)
                    {
                        if(AFUIManager.GetInstance() != null)
                        AFUIManager.GetInstance().Open("afmenu", new FullShieldWindowMsg("聊天", null, null), null);
                    }
                }
            }
        }
    }

    public int RealHeight()
    {
        if (label != null)
        {
            // Refreshes the NGUI layout first so height matches the current text.
            label.UpdateNGUIText();
            return label.height;
        }
        else
        {
            return 0;
        }

    }
    // adjust vipToolpit sprite size
    private void AdjustSize(GameObject obj, Type type)
    {
        if (obj != null)
        {
            // Trumpt sprites are skipped here and scaled in AfterFill.
            if (type == Type.LittleChat || type == Type.Chat)
            {
                //根据小喇叭调整表情尺寸
                UISprite sprite = obj.GetComponent<UISprite>();
                if (sprite.gameObject.name == "vip")
                {
                    if (type == Type.Chat)
                    {
                        sprite.MakePixelPerfect();

                        sprite.transform.localScale = new Vector3(0.7f, 0.7f, 1.0f);
                    }
                    else if (type == Type.LittleChat)
                    {
                        sprite.MakePixelPerfect();
                        sprite.transform.localScale = new Vector3(0.6f, 0.6f, 1.0f);
                    }
                }
                else
                {

                    if (type == Type.Chat)
                    {
                        // Emoticons become square at fontSize - 2, e.g. 18×18 for fontSize 20.
                        sprite.height = (fontSize - 2);
                        sprite.width = (fontSize - 2);
                    }
                    else if (type == Type.LittleChat)
                    {
                        sprite.height = (fontSize - 2);
                        sprite.width = (fontSize - 2);
                    }
                }
            }
        }
    }
    // 填满后的一些设置

    public void AfterFill()
    {
        // Trumpt only: recolors the whole text, removes line spacing, and makes every active
        // UISprite on this object or its children pixel-perfect at 0.45 scale with y 0.
        if (type == Type.Trumpt && label != null)
        {
            label.text = "[cafc00]" + label.text + "[-]";
            label.spacingY = 0;
            UISprite[] arrayObj = base.GetComponentsInChildren<UISprite>();
            for (int i = 0; i < arrayObj.Length; i++)
            {
                arrayObj[i].MakePixelPerfect();
                arrayObj[i].transform.localScale = new Vector3(0.45f, 0.45f, 1.0f);

                Vector3 pos = arrayObj[i].transform.localPosition;
                //重新调整vip表情的Y;
                arrayObj[i].transform.localPosition = new Vector3(pos.x, 0, pos.z);
            }
        }
    }
}
