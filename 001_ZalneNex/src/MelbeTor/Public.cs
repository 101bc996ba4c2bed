/*
 * Helpers for Windows Forms code: two ways to tell whether code is running inside a designer, and
 * a switch between a borderless maximized window and a sizable normal one. The first check looks
 * only at the host process name. The second walks a control's parent chain looking for a site that
 * reports design mode.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.ComponentModel;

namespace ZalneNex.MelbeTor
{
    public class Public
    {
        public static bool DesignMode
        {
            get
            {
                // Only the current process name is compared, so the answer does not depend on any
                // control being sited, and any process named devenv returns true.
                return Process.GetCurrentProcess().ProcessName == "devenv";
            }
        }

        public static bool DesignMode2(Control ctrl)
        {
            return VSDesignerFix.IsInDesignMode(ctrl);
        }

        public static void ConfigFullScreen(Form form, bool bFull)
        {
            if (bFull)
            {
                // With no border, the maximized form has no caption or frame; the else branch
                // restores both the frame and the normal window size.
                form.FormBorderStyle = FormBorderStyle.None;
                form.WindowState = FormWindowState.Maximized;
            }
            else
            {
                form.FormBorderStyle = FormBorderStyle.Sizable;
                form.WindowState = FormWindowState.Normal;
            }
        }
    }

    class VSDesignerFix
    {
        /// <summary>
        /// Returns true as soon as the given control or any parent up to the top-level one has a
        /// site with DesignMode set. Controls without a site are skipped, and the result is false
        /// when the chain ends without finding one.
        /// </summary>
        public static bool IsInDesignMode(Control control)
        {
            if (control == null)
            {
                System.Windows.Forms.MessageBox.Show("design");
                throw new ArgumentNullException("control");
            }
            bool isInDesignMode = false;

            // Walk up the parent chain until a site reports design mode
            Control current = control;

            do
            {
                ISite site = current.Site;
                if (site != null)
                {
                    isInDesignMode = site.DesignMode;
                    if (isInDesignMode)
                    {
                        break;
                    }
                }
                current = current.Parent;
            }
            while (current != null);

            return isInDesignMode;
        }
    }
}
