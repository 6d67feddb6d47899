/*
 * Passes one render-queue value to every SortingLayerController in mRingList, so all ring parts
 * share that queue position.
 */
using System.Collections.Generic;
using UnityEngine;
using AFEngine;

public class RotaryButtonRing : MonoBehaviour
{
    public List<SortingLayerController> mRingList = new List<SortingLayerController>();

    public void SetRenderQueue(int renderQueue)
    {
        for (int i = 0; i < mRingList.Count; i++)
        {
            mRingList[i].SetRenderQueue(renderQueue);
        }
    }
}
