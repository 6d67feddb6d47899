/*
 * Two page toggles, each showing one page object and hiding the other. The static VIP counters
 * start at zero.
 */
using UnityEngine;

public class VIP : MonoBehaviour
{
	public static int VIPTIME = 0;
	public static int VIPTIMELIMIT = 0;

	public GameObject Page1;
	public GameObject Page2;

	public void Page1_Click()
	{
		Page1.SetActive(true);
		Page2.SetActive(false);
	}

	public void Page2_Click()
	{
		Page1.SetActive(false);
		Page2.SetActive(true);
	}
}
