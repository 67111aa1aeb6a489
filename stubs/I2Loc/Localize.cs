// Stand-in for the I2 localization library (not the library itself): the component that localizes a Text.
using UnityEngine;
using UnityEngine.UI;

namespace I2.Loc
{
	/// <summary>
	/// Puts the translation of Term into the Text of its GameObject when started, enabled, or when
	/// the language changes. A term with no text leaves the Text as it is.
	/// </summary>
	public class Localize : MonoBehaviour
	{
		public string Term;

		private void Start()
		{
			OnLocalize();
		}

		private void OnEnable()
		{
			OnLocalize();
		}

		public void SetTerm(string primary)
		{
			Term = primary;
			OnLocalize();
		}

		public void OnLocalize()
		{
			string translation = LocalizationManager.GetTranslation(Term);
			Text text = GetComponent<Text>();
			if (translation != null && text)
			{
				text.text = translation;
			}
		}
	}
}
