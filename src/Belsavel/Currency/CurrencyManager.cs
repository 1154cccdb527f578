/*
 * Singleton that reads and writes the user's balances on UserInfo. Only CASH and FAVORPOINTS are
 * backed: other types read as zero, and writes to them only log a warning. Affordability and
 * spending treat a non-positive amount or NONE as free, and spending checks the balance before
 * subtracting. The ICurrencyPurchasable overloads forward the item's own cost and type, and fail
 * on null.
 */
using UnityEngine;
using Belsavel.Core;

namespace Belsavel.Currency
{
    public class CurrencyManager : Singleton<CurrencyManager>
    {
        public enum CurrencyType
        {
            NONE = 0,
            CASH,
            CASH2,
            FAVORPOINTS,
            FOOD
        }

        /// <summary>
        /// Reads zero when no UserInfo exists, so every priced check then fails.
        /// </summary>
        public int CurrencyAmount(CurrencyType type)
        {
            if (!UserInfo.IsAvailable())
            {
                return 0;
            }

            switch (type)
            {
                case CurrencyType.CASH:
                    return UserInfo.Instance.Cash;
                case CurrencyType.FAVORPOINTS:
                    return UserInfo.Instance.FavorAmount;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// The type defaults to FAVORPOINTS when omitted.
        /// </summary>
        public bool CheckIfUserCanAfford(int amount, CurrencyType type = CurrencyType.FAVORPOINTS)
        {
            if (amount <= 0 || type == CurrencyType.NONE)
            {
                return true;
            }

            return CurrencyAmount(type) >= amount;
        }

        public bool CheckIfUserCanAfford(ICurrencyPurchasable purchasable)
        {
            if (purchasable == null)
            {
                return false;
            }

            return CheckIfUserCanAfford(purchasable.GetCurrencyCost(), purchasable.GetCurrencyType());
        }

        /// <summary>
        /// The shortfall is clamped at zero: amount 30 with a balance of 12 gives 18, and a balance
        /// of 50 gives 0.
        /// </summary>
        public int CurrencyMissing(int amount, CurrencyType type = CurrencyType.FAVORPOINTS)
        {
            return Mathf.Max(amount - CurrencyAmount(type), 0);
        }

        /// <summary>
        /// CASH2 and FOOD read as zero, so any positive spend of them fails the check and returns
        /// false.
        /// </summary>
        public bool SpendCurrency(int amount, CurrencyType type = CurrencyType.FAVORPOINTS)
        {
            if (amount <= 0 || type == CurrencyType.NONE)
            {
                return true;
            }

            if (!CheckIfUserCanAfford(amount, type))
            {
                Debug.LogWarning("CurrencyManager: cannot spend " + amount + " " + type + ", the user has " + CurrencyAmount(type));
                return false;
            }

            SetCurrencyAmount(type, CurrencyAmount(type) - amount);
            return true;
        }

        public bool SpendCurrency(ICurrencyPurchasable purchasable)
        {
            if (purchasable == null)
            {
                return false;
            }

            return SpendCurrency(purchasable.GetCurrencyCost(), purchasable.GetCurrencyType());
        }

        /// <summary>
        /// Non-positive amounts are ignored, so this cannot lower a balance.
        /// </summary>
        public void AddCurrency(int amount, CurrencyType type)
        {
            if (amount <= 0 || type == CurrencyType.NONE)
            {
                return;
            }

            SetCurrencyAmount(type, CurrencyAmount(type) + amount);
        }

        private void SetCurrencyAmount(CurrencyType type, int amount)
        {
            // Without UserInfo the new amount is dropped with a warning.
            if (!UserInfo.IsAvailable())
            {
                Debug.LogWarning("CurrencyManager: no user info to hold " + amount + " " + type);
                return;
            }

            switch (type)
            {
                case CurrencyType.CASH:
                    UserInfo.Instance.Cash = amount;
                    break;
                case CurrencyType.FAVORPOINTS:
                    UserInfo.Instance.FavorAmount = amount;
                    break;
                default:
                    Debug.LogWarning("CurrencyManager: the user info holds no " + type + " balance");
                    break;
            }
        }
    }
}
