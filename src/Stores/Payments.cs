using System;

namespace Stores
{
    /// <summary>
    /// The game's entry to in-app purchases. It owns the one StoreMobile, which holds the Unity IAP
    /// listener, and starts it on first use; UnityPoolManager calls Init at startup so the store
    /// has its prices before the first shop button asks for them.
    /// </summary>
    public static class Payments
    {
        #region Fields

        private static readonly StoreMobile _store = new StoreMobile();

        #endregion

        /// <summary>
        /// Safe to call again: StoreMobile initializes purchasing only while it has no controller.
        /// </summary>
        public static void Init()
        {
            _store.Init();
        }

        /// <summary>
        /// Retries a store that failed to start before buying. The callback gets the bought
        /// product, or eStoreProducts.None when the purchase failed.
        /// </summary>
        public static void Buy(eStoreProducts product, Action<eStoreProducts> onComplete)
        {
            Init();
            _store.Buy(product, onComplete);
        }

        /// <summary>
        /// Empty until the store has answered, so callers keep a fallback label.
        /// </summary>
        public static string GetLocalizedPrice(eStoreProducts product)
        {
            return _store.GetLocalizedPrice(product);
        }
    }
}
