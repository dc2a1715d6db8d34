// Stand-in for the carrier billing SDK (Octopus): no carrier, no payment. Billing always answers
// unpaid; only code among the tests can turn it to paid. Written for this project; not the SDK's
// code.
using System;
using UnityEngine;

namespace Octopus.Common
{
    public class OctopusSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    GameObject go = new GameObject(typeof(T).Name);
                    DontDestroyOnLoad(go);
                    _instance = go.AddComponent<T>();
                }
                return _instance;
            }
        }
    }
}

namespace Octopus.Android.CMGC
{
    public class CMGCAndroid : Octopus.Common.OctopusSingleton<CMGCAndroid>
    {
        public delegate void BillingResultCallback(string billingResult, string billingIndex, string unused);

        public event BillingResultCallback OnBillingResultEvent;

        internal static bool paid;

        public bool IsMusicEnabled()
        {
            return true;
        }

        /// <summary>
        /// Answers at once through OnBillingResultEvent: unpaid, unless a test set paid.
        /// </summary>
        public void DoBillingWithUI(string payCode, bool showUI, string orderId)
        {
            if (OnBillingResultEvent != null)
                OnBillingResultEvent(paid ? "1" : "2", payCode, orderId);
        }

        /// <summary>
        /// The SDK's exit dialog, confirmed: the application quits.
        /// </summary>
        public void ExitWithUI()
        {
            Application.Quit();
        }

        public static string GenerateOrderId()
        {
            return Guid.NewGuid().ToString("N");
        }
    }
}
