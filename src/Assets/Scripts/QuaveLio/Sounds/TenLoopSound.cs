/*
 * Offers a PlaySound(int) entry that ignores its ID and does nothing.
 */
using UnityEngine;

public class TenLoopSound : MonoBehaviour
{
    public void PlaySound(int ID)
    {
    }

}
