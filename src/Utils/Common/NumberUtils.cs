/*
 * Shortens an int to K, M or B form, using invariant culture.
 */
using System.Globalization;

namespace Utils.Common
{
    public class NumberUtils
    {
        public static string GetreduceTheNumber(int num)
        {
            // Each comma before the point divides by 1000, so 2,500,000 gives 2.5M and 1500 gives
            // 1.5K. Values up to 999, negatives included, print unchanged.
            if (num > 999999999)
                return num.ToString("0,,,.###B", CultureInfo.InvariantCulture);
            if (num > 999999)
                return num.ToString("0,,.##M", CultureInfo.InvariantCulture);
            if (num <= 999)
                return num.ToString(CultureInfo.InvariantCulture);
            return num.ToString("0,.#K", CultureInfo.InvariantCulture);
        }
    }
}
