/*
 * Shows a dialog image through an NGUI UITexture. init sets its depth and item type, a click opens
 * the item tip panel for that type, and a texture named yuanl spins while shown.
 */
using UnityEngine;

public class DialogTexture : UnityEngine.MonoBehaviour
{
    public UITexture mTexture;
    public Texture LoadingTexture;
    public bool isEmpty = true;
    private int typeid;
    private int depth;
    
    public void init(int typeid, int depth)
    {
        this.typeid = typeid;
        this.depth = depth;
        TextureInit();
    }
    
    void Update()
    {
        if (mTexture !=null && mTexture.mainTexture != null && mTexture.mainTexture.name == "yuanl") 
        {
            // Subtracting 5 degrees every frame ties the spin speed to the frame rate.
            mTexture.transform.localEulerAngles -= new Vector3(0, 0, 5);
        }
    }

    public void doAutoRotation()
    {
        AutoRotation();
    }

    private void AutoRotation()
    {
        // The loading texture is shown only while isEmpty is true.
        if (isEmpty)
        {
            mTexture.mainTexture = LoadingTexture;
        }
    }

    private void OnClick()
    {
		ItemTipPanel.Instance.Init(null, typeid, string.Empty, true, true, -1);
    }

    private void TextureInit()
    {
        mTexture.transform.localEulerAngles = new Vector3(0, 0, 0);
        // A depth of 0 or less keeps the widget's current depth.
        if (depth > 0)
        {
            mTexture.GetComponent<UIWidget>().depth = depth;
        }
        mTexture.gameObject.SetActive(true);
    }
}
