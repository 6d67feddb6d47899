/*
 * Unity component that only stores an iterations count, which defaults to 3.
 */
using UnityEngine;

public class BlurEffect : MonoBehaviour
{
    public int iterations = 3;
}
