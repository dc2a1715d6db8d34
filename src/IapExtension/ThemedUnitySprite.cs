/*
 * Replaces the sibling SpriteRenderer's sprite with a themed Sprite from Resources, using the same
 * naming scheme as ThemedTexture. Awake caches the renderer and, when the manager exists,
 * subscribes to its theme-changed event, and OnDestroy unsubscribes. UpdateTexture runs on every
 * enable and on every theme change.
 */
using UnityEngine;

namespace IapExtension {
	/// <summary>
	/// Themed unity sprite.
	/// </summary>
	[RequireComponent (typeof (SpriteRenderer))]
	public class ThemedUnitySprite : MonoBehaviour {
		public string texturePrefix;
		
		private SpriteRenderer _spriteRenderer;

		public void UpdateTexture() {
			var themeName = Singleton<ShopChargeManager>.Instance.GetThemeName();
			if (!string.IsNullOrEmpty(themeName)) {
				var texturePostfix = "-";
				// An empty prefix falls back to the GameObject's name, so a sprite named "coin"
				// with theme "gold" loads "coin-gold" under Constants.PATH_THEMES.
				var path = !string.IsNullOrEmpty(texturePrefix) ? texturePrefix : gameObject.name;
				path += texturePostfix;
				var sprite = Resources.Load<Sprite>(Constants.PATH_THEMES + path + themeName);
				// A missing asset keeps the current sprite.
				if (sprite != null) {
					_spriteRenderer.sprite = sprite;
				}
			}
		}
		
		// Use this for initialization
		void Awake () {
			_spriteRenderer = GetComponent<SpriteRenderer>();
			
			if (Singleton<ShopChargeManager>.Instance != null) {
				Singleton<ShopChargeManager>.Instance.OnThemeChangedEvent += HandleOnThemeChangedEvent;
			}
		}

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
		/// The argument is unused, and the theme is re-read inside UpdateTexture.
		/// </summary>
		void HandleOnThemeChangedEvent (string themeName)
		{
			UpdateTexture();
		}

#endregion
	}
}
