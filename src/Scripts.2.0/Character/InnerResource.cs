/*
 * Keeps a character's appearance IDs and dresses preview widgets with them. LoadInner starts
 * asynchronous loads for the cloth and weapon textures through Global.netload. Each load passes
 * its target GameObject as the callback parameter, so LoadDone or LoadDone1 knows which UITexture
 * to fill. The weapon callback then places the weapon by job and gender. The wing is handed to the
 * DrawMount in draw, which must be set before LoadInner runs.
 */
using UnityEngine;
using AFEngine;
public class InnerResource
{
    /// <summary>
    /// An ID of 0 means nothing is chosen; for the cloth, 0 selects a default texture by gender in
    /// ConstructClothPath.
    /// </summary>
    public int clothID = 0;
    public int hatID = 0;
    public int weaponID = 0;
    public int jobID = 0;
    public int genderID = 0;
    public int wingID = 0;
    /// <summary>
    /// Only LoadInner uses this, to draw the wing sprite.
    /// </summary>
    public DrawMount draw = null;
    public InnerResource(int cloth,int hat,int weapon,int job,int gender)
    {
        clothID = cloth;
        hatID = hat;
        weaponID = weapon;
        jobID = job;
        genderID = gender;
    }
    
    /// <summary>
    /// Every ID stays 0 here; neither constructor sets wingID.
    /// </summary>
    public InnerResource()
    {
    }
    
    public void LoadInner(GameObject cloth, GameObject weapon, GameObject hat, GameObject wing)
	{
        //加载时装
        SetCloth(cloth);
        //加载武器
        SetWeapon(weapon);
        
        // The wing sprite is offset 110 units down by default, and 150 units for wing 310002.
        Vector3 wingPos = new Vector3(0, -110, 0);
        if(wingID == 310002)
            wingPos = new Vector3(0, -150, 0);
        draw.StartDraw(@"in/"+wingID , wing.GetComponent<tk2dSprite>(), wingID, wingPos);
	}

    public void SetCloth(GameObject cloth)
    { 
        // The load is asynchronous, so the texture appears later in LoadDone, not when this method
        // returns.
        string path =  ConstructClothPath(clothID,genderID);
        Global.netload.LoadData(path,new LoadCallback(LoadDone),cloth);
    }
    
    private void LoadDone(object retValue, object param)
    {
        // The callback receives the raw bytes plus the GameObject that SetCloth passed in; if
        // either is null, nothing changes.
        byte[] data = (byte[])retValue;
        GameObject cloth = (GameObject)param;
        if (data != null && cloth != null)
        {
            Texture2D tex = Global.byte2texture(data);
            if (cloth == null)
            {
                return;
            }
            UITexture child = cloth.GetComponent<UITexture>();
            child.mainTexture = tex;
            child.MakePixelPerfect();
        }
    }
    
    public string ConstructClothPath()
    {
        return ConstructClothPath(clothID,genderID);
    }
    
    public string ConstructClothPath(int innerid, int gender)
    {
        // A nonzero ID resolves through CharacterShow; 0 falls back to the gender default.
        if( innerid != 0 )
        {
            return CharacterShow.ConstructInnerPath(innerid);
        }
        else
        {
            return defaultInnerPath(gender);
        }
    }

    /// <summary>
    /// Gender 200 gets the first path; any other value, including 0, gets the second.
    /// </summary>
    public static string defaultInnerPath(int gender)
    {
        string res = "commonTex/nan.png";
        if (gender != 200)
        {
            res = "commonTex/nv.png";
        }
        return res;
    }
    
    public string ConstructWeaponPath()
    {
        return ConstructWeaponPath(weaponID);
    }
    
    /// <summary>
    /// Unlike the cloth path, there is no fallback here for an ID of 0.
    /// </summary>
    public string ConstructWeaponPath(int weaponID)
    { 
        return CharacterShow.ConstructInnerPath(weaponID);
    }
    
    public void SetWeapon(GameObject weapon)
    { 
        string path =  ConstructWeaponPath(weaponID);
        Global.netload.LoadData(path,new LoadCallback(LoadDone1),weapon);
    }
    
    private void LoadDone1(object retValue, object param)
    {
        byte[] data = (byte[])retValue;
        GameObject weapon = (GameObject)param;
        if (data != null)
        {
            
            Texture2D tex = Global.byte2texture(data);
            if (weapon == null)
            {
                return;
            }
            UITexture child = weapon.GetComponent<UITexture>();
            child.mainTexture = tex;
            child.MakePixelPerfect();
            
            // Positioning runs after MakePixelPerfect has resized the widget to the texture's
            // native size.
            AdjustWeaponSize(weapon);
        }
    }
    
    public void AdjustWeaponSize(GameObject weapon)
    {
        AdjustWeaponSize(weapon, jobID, genderID);
    }
    
    /// <summary>
    /// Each position is a per-job base plus a shared offset of (204.2, -155.8, 0). For example,
    /// gender 201 with job 100 gives (-279+204.2, -56-155.8, -4) = (-74.8, -211.8, -4). A job other
    /// than 100–102 leaves the current position unchanged.
    /// </summary>
    public static void AdjustWeaponSize(GameObject weapon, int job, int gender)
    {
        Vector3 offset = new Vector3(40.2f + 164.0f,-155.8f,0.0f);
        if (gender == 201)
        {
            switch (job)
            {
                case 100:
                //战
                    weapon.transform.localPosition = new Vector3(-279f, -56f, -4f) + offset;
                    break;
                case 101:
                //法
                    weapon.transform.localPosition = new Vector3(-250f, -56f, -4f) + offset;
                    break;
                case 102:
                //猎
                    weapon.transform.localPosition = new Vector3(-288f, -64f, -4f) + offset;
                    break;
                default:
                    break;
            }
        }
        else
        {
            switch (job)
            {
                case 100:
                //战
                    weapon.transform.localPosition = new Vector3(-322f, -97f, -4f) + offset;
                    break;
                case 101:
                //法
                    weapon.transform.localPosition = new Vector3(-264f, -59f, -4f) + offset;
                    break;
                case 102:
                //猎
                    weapon.transform.localPosition = new Vector3(-306f, -91f, -4f) + offset;
                    break;
                default:
                    break;
            }
        }
    }
}
