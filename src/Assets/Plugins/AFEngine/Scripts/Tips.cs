/*
 * Shows a tip panel for the character screen. In Select mode with a character index of 0 or more,
 * the user must also retype a random four-digit code. Only a matching code calls SureDele on the
 * parent NewCharacter before the panel closes.
 */
using UnityEngine;

namespace AFEngine
{
	public class Tips : MonoBehaviour
	{
		public UILabel mTipLabel;
		public GameObject mCodePanel;
		public UILabel mCodeLabel;
		public UIInput mCodeInput;

		private NewCharacter.CharPanelType mType;
		private int mCharIndex = -1;
		private string mCode = string.Empty;

		public void ShowTips(NewCharacter.CharPanelType type, string text, int charIndex)
		{
			mType = type;
			mCharIndex = charIndex;
			gameObject.SetActive(true);
			mTipLabel.text = text;
			bool needCode = NeedCode();
			mCodePanel.SetActive(needCode);
			if (needCode)
			{
				// Random.Range with int bounds excludes the maximum, so codes run from 1000 to
				// 9999.
				mCode = Random.Range(1000, 10000).ToString();
				mCodeLabel.text = mCode;
				mCodeInput.value = string.Empty;
			}
		}

		public void Sure_Click()
		{
			if (NeedCode())
			{
				if (mCodeInput.value != mCode)
				{
					mTipLabel.text = "验证码错误，请重新输入！";
					return;
				}
				NewCharacter panel = GetComponentInParent<NewCharacter>();
				if (panel != null)
				{
					panel.SureDele();
				}
			}
			Close_Click();
		}

		public void Close_Click()
		{
			gameObject.SetActive(false);
		}

		private bool NeedCode()
		{
			return mType == NewCharacter.CharPanelType.Select && mCharIndex >= 0;
		}
	}
}
