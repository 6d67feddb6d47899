using UnityEngine;

/// <summary>
/// Versatile MonoBehaviour script that specifies which message to send to which target on the specified trigger.
/// </summary>

public class ButtonMsg : MonoBehaviour
{
	/// <summary>
	/// Type of event that will trigger the message.
	/// </summary>

	public enum Trigger
	{
		OnClick,
		OnPressUp,
		OnPressDown
	}

	/// <summary>
	/// Target game object that will receive the specified message.
	/// </summary>

	public GameObject target;

	/// <summary>
	/// Name of the function to call on the target.
	/// </summary>

	public string functionName;

	/// <summary>
	/// What kind of trigger to expect.
	/// </summary>

	public Trigger trigger = Trigger.OnClick;
	
	public string Msg = null; 
	
	void OnClick(){ if(trigger == Trigger.OnClick) SendMsg(); }

	/// <summary>
	/// Press and release each send only when trigger names that edge.
	/// </summary>
	void OnPress (bool isDown)
	{
		if (isDown) { if (trigger == Trigger.OnPressDown) SendMsg(); }
		else { if (trigger == Trigger.OnPressUp) SendMsg(); }
	}

	void SendMsg ()
	{
		// A null Msg sends the call with no argument; any other value, even empty, is passed.
		// DontRequireReceiver lets a target without the method ignore it.
		if(Msg!=null)
		{
			target.SendMessage(functionName, Msg, SendMessageOptions.DontRequireReceiver);
		}
		else
		{
		  target.SendMessage(functionName, SendMessageOptions.DontRequireReceiver);
	    }
	}
}
