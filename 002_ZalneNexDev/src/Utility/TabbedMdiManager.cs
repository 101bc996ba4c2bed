/*
 * Tabbed MDI manager that paints a single background image over its whole area while no child
 * window is open, and otherwise draws as the base class does.
 */
using System.Drawing;

using DevExpress.Utils.Drawing;
using DevExpress.XtraTabbedMdi;

namespace ZalneNex.Dev.Utility
{
    /// <summary>
    /// 带背景图片的TablbedMdiManager。当且仅当其内部所有窗口都关闭时显示背景图片，
    /// 否则不显示背景图片。
    /// </summary>
    public class TabbedMdiManager : XtraTabbedMdiManager
    {
        private Image m_backImage = null;

        public TabbedMdiManager()
        { }

        public TabbedMdiManager(System.ComponentModel.IContainer container)
            : base(container)
        { }


        public Image BackImage
        {
            get { return m_backImage; }
            set { m_backImage = value; }
        }

        protected override void DrawNC(DXPaintEventArgs e)
        {
            // With one or more open pages, or with no image set, the base drawing runs unchanged.
            if (Pages.Count > 0 || (m_backImage == null))
            {
                base.DrawNC(e);
                return;
            }
            // The image is scaled to fill Bounds, so its aspect ratio follows the manager's area.
            e.Graphics.DrawImage(m_backImage, Bounds);
        }    
    }
}
