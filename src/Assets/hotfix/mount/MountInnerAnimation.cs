/*
 * Plays a looping mount animation on a tk2dSprite, stepped from Update at a fixed interval.
 * StartDraw records the resource path, the target sprite and the loading indicator, then flags a
 * reload. The next step shows the default sprite and asks the shared loader for the animation.
 * Once the animation's sprite collection is available, each step hides the loading indicator and
 * advances one frame.
 */
using UnityEngine;
using InterSource;
using AFEngine;

public class MountInnerAnimation : MonoBehaviour
{
    private bool loadMount = false;
    private bool reLoadMount = false;

    private int mountFrame = 1;
    /// <summary>
    /// Seconds per frame; tick is the time at which the next step is due.
    /// </summary>
    private float gap = 0.12f;
    private float sp_time = 0;
    private float tick;
    private DisplayAnim mountAnim;
    private Vector3 _scale = new Vector3(100, 100, 1);
    private tk2dSpriteCollectionData tk2dSpriteDefault;
    private NetLoaderAnimation mLoader;

    private tk2dSprite targetMount;

    private string _url;
    private Vector3 _offset;

    private GameObject objLoading;

    public void StartDraw(int mountID, tk2dSprite target, GameObject objLoading)
    {
        // Mount 3, for example, loads from mount/3.
        this._url = "mount/" + mountID;
        this.targetMount = target;
        this._offset = Vector3.zero;

        this.objLoading = objLoading;
        this.objLoading.SetActive(true);

        AnimateLoadeInit();
        SetLoadParam();
    }

    void Update()
    {
        Draw();
    }

    //为了进阶界面原始图居中，侧目战时 纹理大小问题，所以画面有调整
    void Draw()
    {
        if (!loadMount || tk2dSpriteDefault == null)
        {
            return;
        }
        // Dividing by timeScale keeps the playback speed independent of game slow-down or
        // speed-up.
        sp_time += UnityEngine.Time.deltaTime / UnityEngine.Time.timeScale;
        // Runs one step for each 0.12 s owed, so after a 0.3 s stall three steps run in a single
        // Update.
        while (tick < sp_time)
        {
            // The reload happens once per StartDraw, inside the first step that falls due.
            if (reLoadMount)
            {
                targetMount.SetSprite(tk2dSpriteDefault, "default");
                this.mountAnim = null;
                string resname = this._url;
                this.reLoadMount = false;
                if (mLoader == null)
                {
                    mLoader = DisplayMap.mAnimLoader;
                }
                this.mountAnim = this.mLoader.LoadAnim(resname, false, false);

                targetMount.transform.localScale = _scale;
            }
            if (mountAnim != null)
            {
                tk2dSpriteCollectionData collection = mountAnim.GetGameObject();
                // A null collection means the animation has not loaded yet: the loading indicator
                // stays and the frame does not advance.
                if (collection != null)
                {
                    if(objLoading.activeSelf)
                    {
                        objLoading.SetActive(false);
                    }

                    Global.uiMsgReceive.HideLoadingTip();

                    targetMount.SetSprite(collection, mountFrame.ToString());

                    //坐骑动画帧中定义的坐标，在图中的偏移
                    int x = 0;
                    int y = 0;
                    int x2 = mountAnim.mVDD.getPX(mountFrame);
                    int y2 = mountAnim.mVDD.getPy(mountFrame);
                    x = 24 - (24 - x2);
                    y = 16 - (16 - y2);

                    // The sprite sits at _offset plus the frame's own pixel offset from mVDD.
                    targetMount.gameObject.transform.localPosition = new Vector3(_offset.x + x, _offset.y + y, _offset.z);

                    mountFrame++;
                    // Frames run 1, 2, 3, 4, 5, then wrap to 0, so after the first pass frames 0
                    // to 5 repeat.
                    if (mountFrame > 5)
                    {
                        mountFrame = 0;
                    }
                }
                collection = null;
            }
            tick += gap;
        }
    }

    private void SetLoadParam()
    {
        reLoadMount = true;
        loadMount = true;
    }

    void AnimateLoadeInit()
    {
        mLoader = DisplayMap.mAnimLoader;
        tk2dSpriteDefault = DisplayMap.GameItem;
    }
}
