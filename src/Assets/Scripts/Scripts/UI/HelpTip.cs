/*
 * Shows a text on mShowLabel, resets the object's scale to one and activates it; Close only
 * deactivates it.
 */
using UnityEngine;

    public class HelpTip:MonoBehaviour
    {
        public UILabel mShowLabel;

        private void SetHelpTips(string str)
        {
			mShowLabel.text = str;
            gameObject.transform.localScale = Vector3.one;
            gameObject.SetActive(true);
        }

        private void Close()
        {
            gameObject.SetActive(false);
        }
    }
