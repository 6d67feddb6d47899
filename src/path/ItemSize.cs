/*
 * A Unity component class that declares no fields or methods.
 */
using UnityEngine;

public class ItemSize : MonoBehaviour
{
}
