/*
 * Replaces the sibling UITexture's texture with a theme-specific one from Resources. This happens
 * each time the object is enabled and whenever ShopChargeManager raises its theme-changed event.
 * Awake caches the component and subscribes when the manager exists, and OnDestroy unsubscribes.
 */
using UnityEngine;

namespace IapExtension {
	/// <summary>
	/// Themed texture.
	/// </summary>
	[RequireComponent (typeof (UITexture))]
	public class ThemedTexture : MonoBehaviour {
		public string texturePrefix;

		private UITexture _texture;

		public void UpdateTexture() {
			var themeName = Singleton<ShopChargeManager>.Instance.GetThemeName();
			// An empty theme name leaves the current texture untouched.
			if (!string.IsNullOrEmpty(themeName)) {
				var texturePostfix = "-";
				var path = !string.IsNullOrEmpty(texturePrefix) ? texturePrefix : gameObject.name;
				path += texturePostfix;
				// For example, prefix "bg" with theme "dark" loads Constants.PATH_THEMES +
				// "bg-dark". If the load fails, the existing texture is kept.
				var texture = Resources.Load<Texture2D>(Constants.PATH_THEMES + path + themeName);
				if (texture != null) {
					_texture.mainTexture = texture;
				}
			}
		}

		// Use this for initialization
		void Awake () {
			_texture = GetComponent<UITexture>();

			if (Singleton<ShopChargeManager>.Instance != null) {
				Singleton<ShopChargeManager>.Instance.OnThemeChangedEvent += HandleOnThemeChangedEvent;
			}
		}

		/// <summary>
		/// OnEnable follows Awake, so _texture is already cached here.
		/// </summary>
		void OnEnable() {
			UpdateTexture();
		}

		// Use this for initialization
		void Start () {

		}
		
		// Update is called once per frame
		void Update () {
		
		}

		void OnDestroy() {
			if (Singleton<ShopChargeManager>.Instance != null) {
				Singleton<ShopChargeManager>.Instance.OnThemeChangedEvent -= HandleOnThemeChangedEvent;
			}
		}
#region Event Handlers

		/// <summary>
		/// The passed name is ignored, and UpdateTexture reads the theme from the manager again.
		/// </summary>
		void HandleOnThemeChangedEvent (string themeName)
		{
			UpdateTexture();
		}

#endregion
	}
}
