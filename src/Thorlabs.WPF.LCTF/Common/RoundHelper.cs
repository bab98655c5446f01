using System;

namespace Thorlabs.WPF.LCTF.Common
{
    public static class RoundHelper
    {
        #region Public Methods

        /// <summary>
        /// Rounds the value at a digit index: an index above 0 rounds to the nearest 10^(index-1),
        /// e.g. 730 at index 3 gives 700; an index of 0 or less rounds to -index decimals.
        /// </summary>
        public static double Round(double value, int index)
        {
            if (index <= 0)
            {
                return Math.Round(value, -index);
            }
            double unit = Math.Pow(10, index - 1);
            return Math.Round(value / unit) * unit;
        }

        #endregion
    }
}
