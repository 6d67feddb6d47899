/*
 * A quantity picker built through Create, which copies the texts, limits, icon and callback into a
 * fresh instance parented under tran. The + and - buttons, the slider and the number label stay in
 * step through RefreshView. OnEnter passes the chosen number to the callback and then destroys the
 * panel.
 */
using UnityEngine;
using AFEngine;

public class SelectNumberPanel : MonoBehaviour
{
    public delegate void OnEnterCallBack(int number);


    public UILabel title;
    public UILabel descption;
    public UILabel number;
    public UITexture itemIcon;
    public UISprite itemEffect;

    public UISlider slider;

    private int nowNumber;
    private int maxNumber;
    private OnEnterCallBack CALLBACK;

    public static SelectNumberPanel Create(SelectNumberPanel panelResource, string title, string descption,
        int maxNumber, int nowNumber, Material material, string effectColor, Transform tran, OnEnterCallBack callBack)
    {
        SelectNumberPanel panel = Instantiate(panelResource);

        panel.title.text = title;
        panel.descption.text = descption;
        panel.maxNumber = maxNumber;
        panel.nowNumber = nowNumber;

        panel.itemIcon.material = material;
        EquipUtil.AddItemEffect(panel.itemEffect, effectColor);

        panel.transform.parent = tran;
        panel.transform.localScale = Vector3.one;
        
        panel.CALLBACK = callBack;

        return panel;
    }

    
    void Start()
    {
        // One step per integer from 0 to maxNumber, so a maximum of 10 gives 11 steps.
        slider.numberOfSteps = maxNumber+1;
        RefreshView();
    }

    public void OnClose()
    {
        Destroy(gameObject);
    }

    public void OnAdd()
    {
        if (nowNumber < maxNumber)
        {
            nowNumber++;
        }
        RefreshView();
    }

    public void OnCut()
    {
        // The buttons keep the value within 1..maxNumber.
        if (nowNumber > 1)
        {
            nowNumber--;
        }
        RefreshView();
    }

    public void OnEnter()
    {
        // A panel opened with nowNumber 0 and never changed confirms nothing.
        if(nowNumber == 0)
        {
            return;
        }

        CALLBACK(nowNumber);
        OnClose();
    }

    public void OnValueChange()
    {
        // With maxNumber 10 and a slider value of 0.34 the number is 3; a zero result is raised to
        // 1.
        nowNumber = Mathf.RoundToInt(slider.value*maxNumber);
        if (nowNumber == 0)
        {
            nowNumber = 1;
        }
        
        RefreshView();
    }

    private void RefreshView()
    {
        number.text = nowNumber.ToString();
        // Writing the value back snaps the slider to the chosen number.
        slider.value = (float) nowNumber/maxNumber;
    }
}
