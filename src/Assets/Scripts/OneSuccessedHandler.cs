/*
 * Delegate type that receives one WWW request that succeeded.
 */
using UnityEngine;

public delegate void OneSuccessedHandler(WWW www);
