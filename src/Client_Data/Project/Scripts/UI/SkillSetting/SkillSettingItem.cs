/*
 * A list entry for one skill. Init stores the skill detail and owning panel, shows the name and
 * fetches the icon, which LoadIconDone wraps in a masked material. A click selects the entry
 * through the panel. Holding the press for one second, timed in Update, creates a translucent copy
 * of the icon and turns off scroll dragging; from then on the copy follows the latest touch every
 * frame. On release the copy's world position and the skill ID go to the panel's TrySetSkill, then
 * the copy is destroyed and scrolling is turned back on.
 */
using UnityEngine;

public class SkillSettingItem : MonoBehaviour {

	public UITexture skillIcon;
	public UILabel  labelName;
	public GameObject Loading;
    public GameObject selectedLight;
    public UIDragScrollView dragView;
    public Shader     skillIconShader;
    public Texture2D  maskTex;

   
    /// <summary>
    /// Set every frame while dragging; on release it decides whether the drop point is reported to
    /// the panel.
    /// </summary>
    private bool isDesIcon;

    /// <summary>
    /// True while the press is held but the one-second hold has not yet elapsed.
    /// </summary>
    private bool prepareDownMode = false;

    private float prepareDownTime = 0;
    private bool DownMode = false;
    //克隆ICON,用于拖动显示
    private Transform cloneIconTran;

    private SkillDetail detail;
    private SkillSettingPanel panel;

    public void Init(SkillDetail detail, SkillSettingPanel panel)
    {
        this.detail = detail;
        this.panel = panel;
        labelName.text = detail.mSkillName;
        LoadSKillIcon(detail.mSkillID);
    }

    public SkillDetail GetDetail()
    {
        return detail;
    }

    public void SetSelectedLightActive(bool active)
    {
        selectedLight.SetActive(active);
    }

    public void SetScrollView(UIScrollView scrollView)
    {
        dragView.scrollView = scrollView;
    }

    void Update()
    {
        if (prepareDownMode)
        {
            prepareDownTime += Time.deltaTime;
            // The hold threshold is one second of summed frame time; releasing earlier resets the
            // timer in OnPress, and no drag starts.
            if (prepareDownTime >= 1)
            {
                prepareDownTime = 0;
 
                CloneIcon();
                DragIcon();
                DownMode = true;
 
                prepareDownMode = false;
                // Turning off the drag-scroll component keeps the list from scrolling while the
                // icon copy is dragged.
                dragView.enabled = false;
            }
        }

        if (!DownMode) return;

            isDesIcon = true;
            DragIcon();
      
    }

    void OnClick()
    {
        panel.ClickSkill(this);
    }

    private void OnPress(bool isDown)
    {
        if(isDown)
        {
            prepareDownMode = true;
        }
        else
        {
            prepareDownMode = false;
            prepareDownTime = 0;
            // isDesIcon is set only after a drag has started, so a short press never calls
            // TrySetSkill.
            if (isDesIcon)
            {
                panel.TrySetSkill(cloneIconTran.position, detail.mSkillID);
            }
            isDesIcon = false;
            DownMode = false;
            if (cloneIconTran != null)
            {
                Destroy(cloneIconTran.gameObject);
            }
            dragView.enabled = true;
        }
    }

    private void LoadSKillIcon(int skillID)
    {
        // The path is built from the skill ID; for example, skill 103 gives "data/s/skill103.jpg".
        string url = "data/s/skill" + skillID + ".jpg";
        Global.netload.LoadData(url, LoadIconDone, null, false);
    }

    private void LoadIconDone(object retValue, object param)
    {
        // If the download gives no bytes or decoding fails, the method returns early and the
        // loading indicator stays visible.
        byte[] val = (byte[])retValue;
        if (val == null)
            return;
        Texture2D icon = Global.byte2texture(val);
        if (icon == null)
            return;
        // Each icon gets its own material from skillIconShader, with the icon as main texture and
        // maskTex in the "_Mask" slot.
        Material nodeMat = new Material(skillIconShader);

        nodeMat.mainTexture = icon;
        nodeMat.SetTexture("_Mask", maskTex);
        skillIcon.material = nodeMat;

        Loading.SetActive(false);
    }

    private void CloneIcon()
    {
        // The copy is drawn at 70% alpha. It is moved under the panel's pageParent, with the
        // original's scale and world position, so it starts exactly over the source icon.
        UITexture cloneIcon = (UITexture)Instantiate(skillIcon);
        cloneIcon.alpha = 0.7f;
        cloneIconTran = cloneIcon.transform;
        cloneIconTran.parent = panel.pageParent;
        cloneIconTran.localScale = skillIcon.transform.localScale;
        cloneIconTran.position = skillIcon.transform.position;

        DownMode = true;
    }

    private void DragIcon()
    {
        if (cloneIconTran == null)
        {
            return;
        }

        // The origin of the UI camera's ray through the last touch point gives the touch's world
        // position; z is forced to 0 before the copy is placed there.
        Ray mouseRay = UICamera.currentCamera.ScreenPointToRay((Vector3)UICamera.lastTouchPosition);
        Vector3 ray = mouseRay.origin;
        ray.z = 0;
        cloneIconTran.position = ray;
        
    }
}
