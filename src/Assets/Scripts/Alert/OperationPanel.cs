/*
 * Turns the operation panel and every transform in needToReversal between normal (no rotation) and
 * a 180-degree turn about Y, then gives the two switch transforms their own fixed angles. Instance
 * is set in Awake, so it holds the last panel to wake.
 */
using System.Collections.Generic;
using UnityEngine;
using InterMsg;

public class OperationPanel : MonoBehaviour
{

    public static OperationPanel Instance;
    
    public List<Transform> needToReversal;

    public Transform switchPlayer;

    public Transform switchMonster;
    
    private void Awake()
    {
        Instance = this;
    }
    

    public void Reversal(bool isToNormal)
    {
        Vector3 eulerAngle = Vector3.zero;
        if (isToNormal)
        {
            eulerAngle = new Vector3(0, 0, 0);
        }
        else
        {
            eulerAngle = new Vector3(0, 180, 0);
        }
        transform.localEulerAngles = eulerAngle;
        foreach (Transform t in needToReversal)
        {
            t.localEulerAngles = eulerAngle;
        }
        
        // This runs after the loop, so these fixed angles win if a switch transform is also listed
        // in needToReversal.
        if (isToNormal)
        {
            SpecialReversalToNormal();
        }
        else
        {
            SpecialReversalToEeverse();
        }
    }

    private void SpecialReversalToNormal()
    {
        switchMonster.localEulerAngles = new Vector3(0, 180, 334);
        switchPlayer.localEulerAngles = new Vector3(0, 180, 297);
    }

    private void SpecialReversalToEeverse()
    {
        switchMonster.localEulerAngles = new Vector3(0, 0, 28);
        switchPlayer.localEulerAngles = new Vector3(0, 0, 66);
    }
}
