/// <summary>
/// One slot in the character list. Init copies the character at mIndex from
/// Global.mInterClient.mCharList into the widgets, or shows a create prompt when the list is too
/// short. The slot's look (background, title sprite by job, name colour) depends on whether
/// mChar.SelectChar equals mIndex, and ChangeState reapplies only that look. On_Click either
/// selects the slot through mChar.Char_Click and moves the shared job effect onto it, or switches
/// mChar to the create view. Init on slot 0 ends with a simulated click.
/// </summary>
public class Char : UnityEngine.MonoBehaviour
{
    public NewCharacter mChar;

    public UISprite CharTitle;
    public UISprite CharBG;
    public UILabel CharLevel;
    public UILabel CharName;
    public string mName = string.Empty;
    public int mIndex;
    public int mJob;
    public int mSex;
    public int mLevel;
    public bool HasChar;

    public void Init()
    {
        // A slot holds a character when the list has more than mIndex entries; slot 2 needs at
        // least three.
        if (Global.mInterClient.mCharList.Count >= mIndex + 1)
        {
            HasChar = true;
            mJob = Global.mInterClient.mCharList[mIndex].mJob;
            mSex = Global.mInterClient.mCharList[mIndex].mGender;
            mLevel = Global.mInterClient.mCharList[mIndex].mLevel;
            mName = Global.mInterClient.mCharList[mIndex].mName;
            // The first 【…区】 segment found is removed from the displayed name only; mName keeps
            // the full string. Example: "【12区】Name" shows "Name".
            System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex("【(.*?)区】");
            System.Text.RegularExpressions.Match m = r.Match(mName);
            if (m != null && (!string.IsNullOrEmpty(m.Value)))
                CharName.text = mName.Replace(m.Value, string.Empty);
            else
                CharName.text = mName;

            // mLevel packs a second count in the bits above 16 and the level in the low 16 bits.
            // Example: 131077 is 0x20005, shown as "Lv . 5 [2转]"; values below 65536 show as plain
            // "Lv.".
            if (mLevel >> 16 <= 0)
                CharLevel.text = "Lv." + mLevel.ToString();
            else
                CharLevel.text = "Lv . " + (mLevel & 0xffff) + " [" + (mLevel >> 16) + "转]";

            if (mChar.SelectChar == mIndex)
            {
                CharBG.spriteName = "hanniu";
                // Jobs other than 100, 101 and 102 keep whatever title sprite was set before.
                switch (mJob)
                {
                    case 100: CharTitle.spriteName = "zhanshizhang1"; break;
                    case 101: CharTitle.spriteName = "fashizhang1"; break;
                    case 102: CharTitle.spriteName = "daoshizhang1"; break;
                }

                CharName.color = new UnityEngine.Color(242.0f / 255.0f, 192.0f / 255.0f, 38.0f / 255.0f);
                // During Init, only the selected slot takes the job effect.
                SetEffect();
            }

            else
            {
                CharBG.spriteName = "cjanniu";
                switch (mJob)
                {
                    case 100: CharTitle.spriteName = "zhanshizhang2"; break;
                    case 101: CharTitle.spriteName = "fashizhang2"; break;
                    case 102: CharTitle.spriteName = "daoshizhang2"; break;
                }
                CharName.color = new UnityEngine.Color(114.0f / 255.0f, 101.0f / 255.0f, 99.0f / 255.0f);
            }
        }
        else
        {
            HasChar = false;
            CharBG.spriteName = "cjanniu";
            CharTitle.spriteName = "yuan2";
            CharName.text = "创建角色";
            CharName.color = new UnityEngine.Color(114.0f / 255.0f, 101.0f / 255.0f, 99.0f / 255.0f);
            CharLevel.text = string.Empty;
        }

        CharBG.MakePixelPerfect();
        CharTitle.MakePixelPerfect();
        // With a null sender, the select path plays no sound, but the empty-slot path always plays
        // it and opens the create view.
        if (mIndex == 0)
            On_Click(null);
    }

    /// <summary>
    /// Changes only the background, title sprite and name colour; text and effects are left as they
    /// are.
    /// </summary>
    public void ChangeState()
    {
        if (mChar.SelectChar == mIndex)
        {
            CharBG.spriteName = "hanniu";
            switch (mJob)
            {
                case 100: CharTitle.spriteName = "zhanshizhang1"; break;
                case 101: CharTitle.spriteName = "fashizhang1"; break;
                case 102: CharTitle.spriteName = "daoshizhang1"; break;
            }
            CharName.color = new UnityEngine.Color(242.0f / 255.0f, 192.0f / 255.0f, 38.0f / 255.0f);
        }
        else
        {
            CharBG.spriteName = "cjanniu";
            switch (mJob)
            {
                case 100: CharTitle.spriteName = "zhanshizhang2"; break;
                case 101: CharTitle.spriteName = "fashizhang2"; break;
                case 102: CharTitle.spriteName = "daoshizhang2"; break;
            }
            CharName.color = new UnityEngine.Color(114.0f / 255.0f, 101.0f / 255.0f, 99.0f / 255.0f);
        }

        CharBG.MakePixelPerfect();
        CharTitle.MakePixelPerfect();
    }

    public void On_Click(UnityEngine.GameObject sender = null)
    {
        if (HasChar)
        {
            // Sound plays only for a real click on a slot that is not already selected.
            if (mChar.SelectChar != mIndex && sender != null)
                PlaySound();
            mChar.Char_Click(this);
            SetEffect();
        }
        else
        {
            PlaySound();
            mChar.InitType(NewCharacter.CharPanelType.Creat);
        }
    }

    /// <summary>
    /// The three effect objects are shared through mChar. Each call reparents the job's effect to
    /// this slot at (-110, 4) and hides the other two; an unknown job changes nothing.
    /// </summary>
    private void SetEffect()
    {
        switch (mJob)
        {
            case 100:
                mChar.JobEffect[0].transform.parent = transform;
                mChar.JobEffect[0].transform.localPosition = new UnityEngine.Vector3(-110.0f, 4.0f, 0);
                mChar.JobEffect[0].SetActive(true);
                mChar.JobEffect[1].SetActive(false);
                mChar.JobEffect[2].SetActive(false);
                break;
            case 101:
                mChar.JobEffect[1].transform.parent = transform;
                mChar.JobEffect[1].transform.localPosition = new UnityEngine.Vector3(-110.0f, 4.0f, 0);
                mChar.JobEffect[1].SetActive(true);
                mChar.JobEffect[0].SetActive(false);
                mChar.JobEffect[2].SetActive(false);
                break;
            case 102:
                mChar.JobEffect[2].transform.parent = transform;
                mChar.JobEffect[2].transform.localPosition = new UnityEngine.Vector3(-110.0f, 4.0f, 0);
                mChar.JobEffect[2].SetActive(true);
                mChar.JobEffect[0].SetActive(false);
                mChar.JobEffect[1].SetActive(false);
                break;
        }
    }

    public void PlaySound()
    {
        Global.OpenCloseSound();
    }
}
