// Stands in for DevExpress WinForms bars and tabbed MDI (DevExpress.XtraBars, DevExpress.XtraTabbedMdi): only what 002_ZalneNexDev uses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils.Drawing;

namespace DevExpress.XtraBars
{
    public class BarManager : Component { }

    public class ItemClickEventArgs : EventArgs
    {
        public ItemClickEventArgs(BarItem item) { Item = item; }
        public BarItem Item { get; }
    }
    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    /// <summary>A menu item of a bar manager; a click raises ItemClick.</summary>
    public class BarItem
    {
        protected BarItem(BarManager manager) { Manager = manager; }
        public BarManager Manager { get; }
        public string Caption { get; set; } = "";
        public object Tag { get; set; }
        public event ItemClickEventHandler ItemClick;

        public virtual void PerformClick() { if (ItemClick != null) ItemClick(this, new ItemClickEventArgs(this)); }
    }

    /// <summary>A click turns Checked over before ItemClick is raised.</summary>
    public class BarCheckItem : BarItem
    {
        public BarCheckItem(BarManager manager) : base(manager) { }
        public bool Checked { get; set; }
        public override void PerformClick() { Checked = !Checked; base.PerformClick(); }
    }

    /// <summary>The place of an item in a container.</summary>
    public class BarItemLink
    {
        internal BarItemLink(BarItem item) { Item = item; }
        public BarItem Item { get; }
    }

    public class BarItemLinkCollection : IEnumerable<BarItemLink>
    {
        internal readonly List<BarItemLink> list = new List<BarItemLink>();
        public int Count { get { return list.Count; } }
        public BarItemLink this[int index] { get { return list[index]; } }
        public IEnumerator<BarItemLink> GetEnumerator() { return list.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return list.GetEnumerator(); }
    }

    public class BarLinkContainerItem : BarItem
    {
        public BarLinkContainerItem(BarManager manager) : base(manager) { }
        public BarItemLinkCollection ItemLinks { get; } = new BarItemLinkCollection();

        public BarItemLink AddItem(BarItem item)
        {
            BarItemLink link = new BarItemLink(item);
            ItemLinks.list.Add(link);
            return link;
        }
    }

    public class BarSubItem : BarLinkContainerItem
    {
        public BarSubItem(BarManager manager, string caption) : base(manager) { Caption = caption; }
    }
}

namespace DevExpress.XtraTabbedMdi
{
    public class XtraMdiTabPage
    {
        internal XtraMdiTabPage(Form mdiChild) { MdiChild = mdiChild; }
        public Form MdiChild { get; }
    }

    /// <summary>
    /// Shows the MDI children of MdiParent as pages; the parent's MDI client area is painted by
    /// DrawNC, which by default fills it and draws the pages' titles along its top.
    /// </summary>
    public class XtraTabbedMdiManager : Component
    {
        Form mdiParent;
        MdiClient client;

        public XtraTabbedMdiManager() { }
        public XtraTabbedMdiManager(IContainer container) { container.Add(this); }

        public Form MdiParent
        {
            get { return mdiParent; }
            set
            {
                if (client != null) { client.Paint -= ClientPaint; client.ControlAdded -= ClientChanged; client.ControlRemoved -= ClientChanged; }
                mdiParent = value;
                client = value == null ? null : value.Controls.OfType<MdiClient>().FirstOrDefault();
                if (client != null) { client.Paint += ClientPaint; client.ControlAdded += ClientChanged; client.ControlRemoved += ClientChanged; client.Invalidate(); }
            }
        }

        public IList<XtraMdiTabPage> Pages
        {
            get { return mdiParent == null ? new List<XtraMdiTabPage>() : mdiParent.MdiChildren.Select(f => new XtraMdiTabPage(f)).ToList(); }
        }

        /// <summary>The MDI client area.</summary>
        public Rectangle Bounds { get { return client == null ? Rectangle.Empty : client.ClientRectangle; } }

        void ClientChanged(object sender, ControlEventArgs e) { client.Invalidate(); }
        void ClientPaint(object sender, PaintEventArgs e) { DrawNC(new DXPaintEventArgs(e)); }

        protected virtual void DrawNC(DXPaintEventArgs e)
        {
            e.Graphics.FillRectangle(SystemBrushes.AppWorkspace, Bounds);
            int x = 0;
            foreach (XtraMdiTabPage p in Pages)
            {
                string text = p.MdiChild.Text;
                int w = TextRenderer.MeasureText(text, Control.DefaultFont).Width + 12;
                e.Graphics.FillRectangle(SystemBrushes.Control, x, 0, w, Control.DefaultFont.Height + 6);
                e.Graphics.DrawString(text, Control.DefaultFont, SystemBrushes.ControlText, x + 6, 3);
                x += w + 2;
            }
        }
    }
}
