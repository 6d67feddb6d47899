/*
 * Decodes emoticons only once, one frame after the coroutine starts, guarded by isDecoded.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class ChatMessageChatText : ChatText
{
	protected override IEnumerator decodeEmo()
	{
		yield return 0;
		if (isDecoded) yield break;
		isDecoded = true;
		RealDecodeEmo ();
	}
}
