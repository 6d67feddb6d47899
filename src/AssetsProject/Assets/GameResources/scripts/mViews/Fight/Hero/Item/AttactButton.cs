/*
 * Drives a fight skill button that forwards clicks to a RotaryButton, repeats the click every 0.2
 * seconds while held, and advances that button's cooldown fill each frame. OnPress turns the
 * repeat on or off and refuses to start it during cooldown; on release it can also clear the
 * button and pass its slot data to the RotaryContrillers to be saved.
 */
using UnityEngine;
using AFMsg;
using AFEngine;

public class AttactButton : MonoBehaviour
{
    public RotaryContrillers rotaryContrillers;
    public RotaryButton rotaryButton;
    private float time;
    private bool isDesIcon;
    private bool DownMode;

    /// <summary>
    /// Cooldown length in seconds; the fill is mCurCDTime / mCDTime, so after 5 seconds it shows
    /// 0.5 and it resets when it reaches 1 at 10 seconds.
    /// </summary>
    private float mCDTime = 10;
    void OnClick()
    {
        rotaryButton.ClickHander();
    }

    void Update()
    {
        if (DownMode)
        {
            // Dividing by timeScale undoes game speed scaling, so the 0.2 second repeat runs on
            // real time.
            time += Time.deltaTime / Time.timeScale;
            if (time >= 0.2f)
            {
                rotaryButton.ClickHander();
                time = 0f;
            }
        }

        if (rotaryButton.mCDBegin)
        {
            rotaryButton.mCurCDTime += Time.deltaTime / Time.timeScale;
            rotaryButton.SetCDFillAMount(rotaryButton.mCurCDTime / mCDTime);
            if (rotaryButton.spriteCD.fillAmount >= 1)
            {
                rotaryButton.SetCDFillAMount(0);
                rotaryButton.mCDBegin = false;
            }
        }
    }

    void OnPress(bool IsDown)
    {
        if(IsDown)
        {
            if(rotaryButton.mCDBegin)
            {
                Global.Alert("技能冷却中");
                return;
            }
            DownMode = IsDown;
        }
        else
        {
            if (isDesIcon)
            {
                int id = rotaryButton.ButtonID;
                int type = rotaryButton.ButtonType;
                int pos = rotaryButton.ButtonPos;
                Vector3 tempvec = rotaryButton.Maskbg.transform.position;
                rotaryButton.SetButton(0, 0, 0, 0, -1, false);
                rotaryButton._RotaryContrillers.CheckTrans(tempvec, id, type, pos);
                rotaryButton._RotaryContrillers.SaveSet();
            }
            isDesIcon = false;
            time = 0f;
            DownMode = IsDown;
        }
    }

    void Tab_Click(int type)
    {
        Global.PlayTabSound();
        AFEngine.MsgDispatch.SendMsg(32891, type, false);
    }

    void Drag()
    {
        Ray ray = UICamera.currentCamera.ScreenPointToRay((Vector3)UICamera.lastEventPosition);
        Vector3 pos = ray.origin;
        pos.z = -1f;
    }
}
