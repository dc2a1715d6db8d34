/*
 * Shows the ShopChargeManager singleton's gem count in a label and plays effects when that count
 * changes or when gems run short. Awake keeps the HUD alive across scene loads. Start fills the
 * label once and then subscribes to the manager's two events. OnDestroy removes those
 * subscriptions.
 */
using UnityEngine;

namespace IapExtension
{
	/// <summary>
	/// HUD Statistics Manager
	/// </summary>
	public class StatsHUD : MonoBehaviour {
		public UILabel gemLabel;
		public GemChangeEffect gemChangeEffect;

		public void AddButtonClick() {
			Singleton<ShopChargeManager>.Instance.ShowShopChargePopup();
		}

		public void UpdateGemLabel() {
			gemLabel.text = Singleton<ShopChargeManager>.Instance.GetGem().ToString();
		}

		// Use this for initialization
		void Awake () {
			DontDestroyOnLoad(gameObject);
		}

		void Start () {
			UpdateGemLabel();

			Singleton<ShopChargeManager>.Instance.OnGemChangedEvent += HandleOnGemChangedEvent;
			Singleton<ShopChargeManager>.Instance.OnInsufficientGemEvent += HandleOnInsufficientGemEvent;
		}

		// Update is called once per frame
		void Update () {

		}

		void OnDestroy() {
			// The check skips unsubscribing when the manager instance is already null.
			if (Singleton<ShopChargeManager>.Instance != null) {
				Singleton<ShopChargeManager>.Instance.OnGemChangedEvent -= HandleOnGemChangedEvent;
				Singleton<ShopChargeManager>.Instance.OnInsufficientGemEvent -= HandleOnInsufficientGemEvent;
			}
		}

		/// <summary>
		/// The val argument is unused. The label re-reads the count from the manager, and only inc
		/// goes to the effect.
		/// </summary>
		void HandleOnGemChangedEvent (int val, int inc)
		{
			UpdateGemLabel();
			gemChangeEffect.PlayGemChangeEffect(inc);
		}

		void HandleOnInsufficientGemEvent ()
		{
			gemChangeEffect.PlayInsufficientGemEffect();
		}
	}
}
