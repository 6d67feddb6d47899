/*
 * Pushes one setting to every listed SortingLayerController and skips null slots.
 */
using System.Collections.Generic;
using AF.Net.Message;
using AFEngine;
using UnityEngine;

public class ParticleRenderQ : MonoBehaviour
{
    public List<SortingLayerController> AllParticle = new List<SortingLayerController>();

    public void SetRenderQ(int RenderQ, bool SetLayer = false)
    {
        for (int i = 0; i < AllParticle.Count; i++)
        {
            if (AllParticle[i] != null)
            {
                // With SetLayer true, each controller gets the fixed layer name and an update
                // flag, and RenderQ is ignored. Otherwise only the render queue is set.
                if (SetLayer)
                {
                    AllParticle[i].mLayer = "Layer 1";
                    AllParticle[i].mUpdate = true;
                }
                else
                {
                    AllParticle[i].SetRenderQueue(RenderQ);
                }
            }
        }
    }
}
