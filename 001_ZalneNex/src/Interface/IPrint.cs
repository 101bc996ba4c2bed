namespace ZalneNex.Interface
{
    /// <summary>
    /// 具备打印功能
    /// </summary>
    public interface IPrint
    {
        /// <summary>
        /// 打印
        /// </summary>
        /// <param name="bPreview">是否预览</param>
        void Print(bool bPreview);
    }
}
