/*
 * Turns a press-and-release on this object into a page switch of the rotary bar. On press it
 * records where the touch began; on release it measures the drag. If the drag is longer than 100
 * pixels and points into one of two opposite quadrants chosen by RotaryContrillers.JoyDir, it
 * calls SliderPanel.
 */
using UnityEngine;

public class RotarySlider : MonoBehaviour
{
	/// <summary>
	/// 滑动面板起始位置
	/// </summary>
	private Vector2 startPos2;
	
	/// <summary>
	/// Raises the press event.
	/// </summary>
	/// <param name="isDown">If set to <c>true</c> is down.</param>
	void OnPress(bool isDown)
	{
		if (isDown)
		{
			Vector3 pos = Vector3.zero;
			// With several touches, the first one in the Began phase is used; if none is found,
			// the origin is used.
			if (Input.touchCount == 1)
			{
				pos = Input.GetTouch(0).position;
			}
			else
			{
				for (int i = 0; i < Input.touchCount; i++)
				{
					if (Input.GetTouch(i).phase == TouchPhase.Began)
					{
						pos = Input.GetTouch(i).position;
						break;
					}
				}
			}

			startPos2 = new Vector2(pos.x, pos.y);
		}
		else
		{
			// A release with no touches left does nothing.
			if (Input.touchCount > 0)
			{
				Vector3 pos = Vector3.zero;
				if (Input.touchCount == 1)
				{
					pos = Input.GetTouch(0).position;
				}
				else
				{
					for (int i = 0; i < Input.touchCount; i++)
					{
						if (Input.GetTouch(i).phase == TouchPhase.Ended)
						{
							pos = Input.GetTouch(i).position;
							break;
						}
					}
				}

				var dir = new Vector2(pos.x, pos.y) - startPos2;

				if (dir.magnitude > 100)
				{
					// Converts the drag to degrees in 0–360; for example, (-150, -150) gives
					// -135°, which becomes 225.
					float angle = Mathf.Atan2(dir.y, dir.x) * 360 / (2 * Mathf.PI);

					angle = (angle + 360) % 360;

					// Left mode accepts the 0–90 and 180–270 quadrants; Right mode accepts 90–180
					// and 270–360.
					if (RotaryContrillers.JoyDir == RotaryContrillers.Dir.Left)
					{
						if (angle >= 0 && angle < 90)
						{
							Global.uiMsgReceive.Rotary.SliderPanel();
						}
						else if (angle >= 180 && angle < 270)
						{
							Global.uiMsgReceive.Rotary.SliderPanel();
						}
                    }
					else
					{
						if (angle >= 90 && angle < 180)
						{
							Global.uiMsgReceive.Rotary.SliderPanel();
                        }
						else if (angle >= 270 && angle < 360)
						{
							Global.uiMsgReceive.Rotary.SliderPanel();
						}
					}
				}
			}
		}
	}
}
