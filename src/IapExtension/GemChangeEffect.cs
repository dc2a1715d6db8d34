using UnityEngine;

namespace IapExtension
{
	/// <summary>
	/// Shows the last change of the gems ("+50", "-5") on the HUD, or that the gems are too few,
	/// for showTime seconds.
	/// </summary>
	public class GemChangeEffect : MonoBehaviour {
		public UILabel changeLabel;
		public float showTime = 1.0f;

		private float _hideTime;

		public void PlayGemChangeEffect(int inc) {
			Show(inc > 0 ? "+" + inc : inc.ToString());
		}

		public void PlayInsufficientGemEffect() {
			Show("宝石不足");
		}

		private void Show(string text) {
			changeLabel.text = text;
			NGUITools.SetActive(changeLabel.gameObject, true);
			_hideTime = Time.time + showTime;
		}

		// Update is called once per frame
		void Update () {
			if (Time.time >= _hideTime && NGUITools.GetActive(changeLabel.gameObject)) {
				NGUITools.SetActive(changeLabel.gameObject, false);
			}
		}
	}
}
