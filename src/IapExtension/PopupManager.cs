using System;
using System.Collections.Generic;

namespace IapExtension
{
    /// <summary>
    /// Makes each popup once, from the prefab "Prefabs/<class name>", and keeps it under this
    /// manager, inactive until shown.
    /// </summary>
    public class PopupManager : Singleton<PopupManager>
    {
        private Dictionary<Type, PopupBase> _popups = new Dictionary<Type, PopupBase>();

        public T GetPopup<T>(bool create) where T : PopupBase
        {
            PopupBase popup;
            if (_popups.TryGetValue(typeof(T), out popup) && popup != null)
            {
                return (T)popup;
            }
            if (!create)
            {
                return null;
            }

            T newPopup = Singleton<ResourceManager>.Instance.LoadPrefab<T>();
            newPopup.transform.parent = transform;
            newPopup.gameObject.SetActive(false);
            _popups[typeof(T)] = newPopup;
            return newPopup;
        }
    }
}
