/*
 * Does nothing: the constructor ignores its arguments, and every method, including DestroyTheEnd,
 * has an empty body.
 */
using UnityEngine;

using InterMsg;

public class DisplaySender : MonoBehaviour
{
	public DisplaySender(InterClient ic, DisplayGameObjectMain avatar)
	{
		
	}
	
	public void DestroyTheEnd()
	{
	}
	
	void processPlayerWalk()
	{
	}
	
	//慢走
	void processPlayerSlowWalk()
	{
	}
	
	void processPlayerRun()
	{
	}

    void processPlayerTurn()
    {
    }
}
