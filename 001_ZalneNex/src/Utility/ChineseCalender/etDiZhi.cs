/*
 * Names the twelve earthly branches in cycle order, numbered 1 for dzZi through 12 for dzHai.
 */
namespace ZalneNex.Utility.ChineseCalender
{
    /// <summary>
    /// 十二个地支
    /// </summary>
    public enum etDiZhi
    {
        dzZi = 1, //子
        dzChou,
        dzYin,

        dzMao,
        dzChen,
        dzSi,

        dzWu,
        dzWei,
        dzShen,

        dzYou,
        dzXu,
        dzHai
    }
}
