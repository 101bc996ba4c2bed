using System;

namespace ZalneNex.Utility
{
    public class DlMath
    {
        /// <summary>
        /// 四舍五入到nDecimals位小数：中间值远离0，例如 2.345 得 2.35，-0.00005 保留4位得 -0.0001
        /// </summary>
        public static decimal Round(decimal d, int nDecimals)
        {
            return Math.Round(d, nDecimals, MidpointRounding.AwayFromZero);
        }
    }
}
