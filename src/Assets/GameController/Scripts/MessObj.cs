/*
 * Plain holder that pairs a ChatText with a GameObject and an integer type code.
 */
using UnityEngine;

public class MessObj
{
	public ChatText chatText;
	public GameObject oj;
	public int type;
}
