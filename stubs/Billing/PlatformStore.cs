// Stand-in for the platform's in-app billing store behind real-money offers. Every purchase answers
// unpaid; only a test's own PayNextPurchase() call makes the next one pay.
using System;
using UnityEngine;

namespace Billing
{
    public static class PlatformStore
    {
        /// <summary>
        /// The failure code of an unpaid purchase (the store could not take the payment).
        /// </summary>
        public const int NotPaid = 100;

        private static int _paidPurchases;

        static PlatformStore()
        {
            EngineLoop.Resetting += () => _paidPurchases = 0;
        }

        public static bool IsAvailable
        {
            get { return true; }
        }

        internal static void PayNextPurchase()
        {
            _paidPurchases++;
        }

        public static void Purchase(string productId, Action onPaid, Action<int> onFailed)
        {
            if (_paidPurchases > 0)
            {
                _paidPurchases--;
                onPaid();
            }
            else
            {
                onFailed(NotPaid);
            }
        }
    }
}
