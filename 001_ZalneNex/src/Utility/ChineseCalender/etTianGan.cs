/*
 * Names the ten heavenly stems in cycle order, numbered 1 through 10.
 */
namespace ZalneNex.Utility.ChineseCalender
{
    /// <summary>
    /// 十天干
    /// </summary>
    public enum etTianGan
    {
        tgJia = 1,
        tgYi,
        tgBing,
        tgDing,
        tgWu,
        tgJi,
        tgGeng,
        tgXin,
        tgRen,
        tgGui
    }
}
