/*
 * Lazily created shared factory that prices a speed-up by the share of craft time left. The price
 * follows the time left linearly, or follows a curve of configured points when shared constants
 * turn the curve on.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Belsavel.Core.AppConstants;

namespace Belsavel.Currency
{
    public class CurrencyConverterFactory
    {
        private const int FULL_PERCENT = 100;

        private static CurrencyConverterFactory _factory;

        public static CurrencyConverterFactory GetFactory()
        {
            if (_factory == null)
            {
                _factory = new CurrencyConverterFactory();
            }
            return _factory;
        }

        /// <summary>
        /// Zero or negative cost is free, unknown maturity or no progress costs full price, and no
        /// time left costs the minimum. Otherwise the linear case works like this: maturity 100,
        /// cost 10 and timeLeft 25 give 0.25, and ceil(2.5) = 3, raised to minimumCost if lower.
        /// </summary>
        public virtual int ProratedFertilizeCost(int maturity, int cost, int timeLeft, int minimumCost = 0)
        {
            if (cost <= 0)
            {
                return 0;
            }

            if (maturity <= 0 || timeLeft >= maturity)
            {
                return Mathf.Max(cost, minimumCost);
            }

            if (timeLeft <= 0)
            {
                return minimumCost;
            }

            float timeLeftFraction = (float)timeLeft / maturity;
            float costFraction = UseCurvedCost() ? CurvedCostFraction(timeLeftFraction, SharedConstants.Instance.ProratedFertilizeCostParameters) : timeLeftFraction;

            return Mathf.Max(Mathf.CeilToInt(cost * costFraction), minimumCost);
        }

        private bool UseCurvedCost()
        {
            return SharedConstants.IsAvailable() && SharedConstants.Instance.UseCurvedProratedFertilizeCost;
        }

        // percent of time left -> percent of the full cost, linear between the points
        private float CurvedCostFraction(float timeLeftFraction, Dictionary<int, int> parameters)
        {
            // The ends 0 to 0 and 100 to 100 are seeded first, and clamped configured keys may
            // overwrite them. With {50: 20} and 75 percent left, the segment 50 to 100 gives t 0.5
            // and Lerp(20, 100, 0.5) = 60, so the result is 0.6.
            var points = new SortedDictionary<int, int>();
            points[0] = 0;
            points[FULL_PERCENT] = FULL_PERCENT;
            foreach (var pair in parameters)
            {
                points[Mathf.Clamp(pair.Key, 0, FULL_PERCENT)] = pair.Value;
            }

            float timeLeftPercent = timeLeftFraction * FULL_PERCENT;
            var keys = points.Keys.ToList();
            // The sorted keys are distinct, so upper - lower is always above zero.
            for (int i = 1; i < keys.Count; ++i)
            {
                int upper = keys[i];
                if (timeLeftPercent <= upper)
                {
                    int lower = keys[i - 1];
                    float t = (timeLeftPercent - lower) / (upper - lower);
                    return Mathf.Lerp(points[lower], points[upper], t) / FULL_PERCENT;
                }
            }

            return points[FULL_PERCENT] / (float)FULL_PERCENT;
        }
    }
}
