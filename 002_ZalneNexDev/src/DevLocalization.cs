/*
 * Supplies Chinese texts for the print preview by overriding PreviewLocalizer.GetLocalizedString.
 * Each listed PreviewStringId value returns a fixed string, and any value not listed falls through
 * to the base class text.
 */
using DevExpress.XtraPrinting.Localization;
namespace ZalneNex.Dev
{
    /// <summary>
    /// 报表中文化
    /// </summary>
    public class DevLocalization : PreviewLocalizer
    {
        // <summary>
        // Gets a localized resource string corresponding to the 
        // specified key.
        // </summary>
        // <param name="id">
        // A key that identifies the string to be returned.
        // </param>
        // <returns>
        // A string corresponding to the specified key.
        // </returns>
        public override string GetLocalizedString(PreviewStringId id)
        {
            // Case labels are integer casts of PreviewStringId, not named members, so each text
            // belongs to whichever member has that underlying value. C# rejects duplicate case
            // values, so each number appears once here, and the order of the cases has no effect.
            switch (id)
            {
                #region 报表中文化

                case (PreviewStringId)180: return "选择图片";
                // Several different ids return the same text, such as 208, 179 and 108, so
                // changing one of them leaves the others unchanged.
                case (PreviewStringId)208: return "页面";
                case (PreviewStringId)6: return "预览";
                case (PreviewStringId)194: return "紧迫";
                case (PreviewStringId)192: return "示例";
                case (PreviewStringId)120: return "尚不支持该字体";
                case (PreviewStringId)181: return "拉伸";
                case (PreviewStringId)109: return "该文档不包含任何页。";
                case (PreviewStringId)46: return "通过电子邮件发送...";
                // Ids 22 and 183 both map to this text, so a change to one of them has to be
                // repeated on the other if both should stay equal.
                case (PreviewStringId)22: return "缩放";
                case (PreviewStringId)56: return "PDF文件";
                case (PreviewStringId)112: return "没有安装打印机。";
                case (PreviewStringId)115: return "当前打印机不支持所选择页面大小。一定要继续吗？";
                case (PreviewStringId)182: return "裁剪";
                case (PreviewStringId)183: return "缩放";
                case (PreviewStringId)89: return "缩放比例";
                case (PreviewStringId)193: return "最高机密";
                case (PreviewStringId)57: return "页面布局";
                case (PreviewStringId)203: return "居中";
                case (PreviewStringId)179: return "页面";
                case (PreviewStringId)210: return "存储为";
                case (PreviewStringId)187: return "不复制";
                case (PreviewStringId)206: return "后方";
                case (PreviewStringId)224: return "页面调整";
                case (PreviewStringId)201: return "上部";
                case (PreviewStringId)147: return "上页边距";
                case (PreviewStringId)229: return "退出";
                case (PreviewStringId)221: return "文件";
                case (PreviewStringId)228: return "以...格式发送";
                case (PreviewStringId)222: return "视图";
                case (PreviewStringId)195: return "水平的";
                case (PreviewStringId)223: return "背景...";
                case (PreviewStringId)148: return "下页边距";
                case (PreviewStringId)237: return "文本宽度";
                case (PreviewStringId)234: return "颜色...";
                case (PreviewStringId)146: return "毫米";
                case (PreviewStringId)71: return "HTML文件";
                case (PreviewStringId)202: return "左";
                case (PreviewStringId)212: return "HTML文档";
                case (PreviewStringId)213: return "MHT文档";
                case (PreviewStringId)217: return "CSV文档";
                case (PreviewStringId)73: return "BMP比特图格式";
                case (PreviewStringId)215: return "Excel文档";
                case (PreviewStringId)75: return "GIF图形交换格式";
                case (PreviewStringId)83: return "EMF 增强的视窗图元元件";
                case (PreviewStringId)79: return "PNG流式网络图形格式";
                case (PreviewStringId)211: return "PDF文档";
                case (PreviewStringId)218: return "文本文档";
                case (PreviewStringId)214: return "多文本文档";
                case (PreviewStringId)85: return "WMF 视窗图元文件";
                case (PreviewStringId)20: return "缩小";
                case (PreviewStringId)62: return "CSV文件";
                case (PreviewStringId)86: return "全部页码";
                case (PreviewStringId)227: return "输出到";
                case (PreviewStringId)232: return "继续";
                case (PreviewStringId)42: return "抓取工具";
                case (PreviewStringId)14: return "页面调整";
                case (PreviewStringId)204: return "右";
                case (PreviewStringId)40: return "页眉和页脚";
                case (PreviewStringId)186: return "复制";
                case (PreviewStringId)184: return "尽快";
                case (PreviewStringId)196: return "垂直的";
                case (PreviewStringId)60: return "图象文件";
                case (PreviewStringId)59: return "文本文件";
                case (PreviewStringId)28: return "上一页";
                case (PreviewStringId)30: return "下一页";
                case (PreviewStringId)12: return "快速打印";
                case (PreviewStringId)236: return "页面宽度";
                case (PreviewStringId)24: return "搜索";
                case (PreviewStringId)77: return "JPEG可交换文件格式";
                case (PreviewStringId)81: return "TIFF标签图像文件格式";
                case (PreviewStringId)198: return "前向倾斜";
                case (PreviewStringId)231: return "状态条";
                case (PreviewStringId)66: return "Excel文件";
                case (PreviewStringId)197: return "后向倾斜";
                case (PreviewStringId)34: return "显示多页";
                case (PreviewStringId)8: return "定制";
                case (PreviewStringId)230: return "工具条";
                case (PreviewStringId)18: return "放大";
                case (PreviewStringId)190: return "创新";
                case (PreviewStringId)117: return "一个或多个页边距被设置到也可打印的页面范围之外，是否要继续？";
                case (PreviewStringId)87: return "当前页码";
                case (PreviewStringId)246: return "来自";
                case (PreviewStringId)110: return "建立文档...";
                case (PreviewStringId)145: return "英寸";
                case (PreviewStringId)207: return "全部";
                case (PreviewStringId)36: return "背景";
                case (PreviewStringId)44: return "输出文档...";
                case (PreviewStringId)108: return "页面";
                case (PreviewStringId)32: return "最后一页";
                case (PreviewStringId)205: return "前方";
                case (PreviewStringId)51: return "水印";
                case (PreviewStringId)26: return "第一页";
                case (PreviewStringId)111: return "网络打印机无法使用。";
                // Ids 226 and 10 share this text, and id 225 has the same word followed by an
                // ellipsis.
                case (PreviewStringId)226: return "打印";
                case (PreviewStringId)150: return "右页边距";
                case (PreviewStringId)10: return "打印";
                case (PreviewStringId)225: return "打印...";
                case (PreviewStringId)185: return "机密";
                case (PreviewStringId)38: return "关闭预览";
                case (PreviewStringId)149: return "左页边距";
                case (PreviewStringId)3: return "帮助";
                case (PreviewStringId)4: return "应用";
                case (PreviewStringId)200: return "中间";
                case (PreviewStringId)16: return "放大镜";
                case (PreviewStringId)235: return "水印...";
                case (PreviewStringId)233: return "朝向";
                case (PreviewStringId)188: return "草图";
                case (PreviewStringId)2: return "确定";
                case (PreviewStringId)64: return "MHT文件";
                case (PreviewStringId)48: return "文档结构图";
                case (PreviewStringId)118: return "这不是有效的页面范围";
                case (PreviewStringId)113: return "打印机的名字是无效的。请检查打印机的设置。";
                case (PreviewStringId)191: return "个人";
                case (PreviewStringId)116: return "警告！";
                case (PreviewStringId)69: return "RTF文件";
                case (PreviewStringId)189: return "评价";
                case (PreviewStringId)90: return "空";
                // The {0} and {1} placeholders must stay in the translated text, because the
                // string is returned as a format pattern and not as finished text.
                case (PreviewStringId)92: return "第{0}页/共{1}页";
                case (PreviewStringId)1: return "取消";
                case (PreviewStringId)199: return "底部";
                case (PreviewStringId)119: return "字体大小不能设置为0或者负数。";
                #endregion

                // Ids with no case return the base class's own text instead of an empty string.
                default: return base.GetLocalizedString(id);
            }
        }
    }
}
