/*
 * Interface for objects that handle a dialog event link together with the behaviour that sent it.
 */
using UnityEngine;

public interface DialogEventHandler
{
	void handle(string event_link, MonoBehaviour sender);
}
