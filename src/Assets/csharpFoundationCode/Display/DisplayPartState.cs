/*
 * Holds a player reference and an effects array, both set to null by DestroyTheEnd; Render has an
 * empty body and draws nothing.
 */
using UnityEngine;
using InterMsg;



public class DisplayPartState : MonoBehaviour
{
    public Matrix4x4 mMat = new Matrix4x4();
    public DisplayObjectPlayer mPlayer;
    
    
    
    public DisplayPartState(DisplayObjectPlayer avatar)
    {
        mPlayer = avatar;
    }
    
    public void DestroyTheEnd()
    {
        mPlayer = null;
        mEffects = null;
    }
    
    
    public void Render(Texture2D dest, int sx, int sy)
    {
        
    }
    
    //特效
    public object[] mEffects;

}
