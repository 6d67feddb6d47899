/*
 * Delegate type that receives the list of WWW requests that failed.
 */
using System.Collections.Generic;
using UnityEngine;

public delegate void AllFailedHandler(List<WWW> failed);
