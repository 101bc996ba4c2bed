/*
 * Sets up DevExpress DateEdit controls with a language-dependent format and a starting value, and
 * builds SQL-style 'between' range text from dates. The static part keeps no state apart from the
 * global AutoRefreshDateComboEvent switch. The nested handler keeps the time of day when a date is
 * picked from the popup. An instance pairs two DateEdits with a period ComboBoxEdit: picking a
 * period writes start and end into the editors. Changes from the combo or either editor reach the
 * caller's handler through InvokeEvent, gated by per-instance and global flags, and InitDateCombo
 * must run before any of these events reach the instance.
 */
using System;
using DevExpress.XtraEditors;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using System.Windows.Forms;
using System.Reflection;
using ZalneNex;

namespace ZalneNex.Dev
{
    public class DevDateEdit
    {
        #region 静态方法

        /// <summary>
        /// Global switch read by InvokeEvent in every instance; setting it false silences the
        /// caller callbacks of all date/combo pairs, while picking a period still writes dates into
        /// the editors.
        /// </summary>
        public static bool AutoRefreshDateComboEvent = true;

        /// <summary>
        /// 格式：F或yyyy-MM-dd HH:mm:ss等
        /// </summary>
        public static void InitDateTime(DateEdit dateEdit)
        {
            DevDateEdit.InitDateTime(dateEdit, DateTime.Now);
        }

        /// <summary>
        /// 格式：F或yyyy-MM-dd HH:mm:ss等
        /// </summary>
        public static void InitDateTime(DateEdit dateEdit, DateTime dtInit)
        {
            // Passing false leaves dates picked from the popup to the control's own time handling.
            DevDateEdit.InitDateTime(dateEdit, dtInit, false);
        }

        /// <summary>
        /// 格式：F或yyyy-MM-dd HH:mm:ss等
        /// </summary>
        public static void InitDateTime(DateEdit dateEdit, DateTime dtInit, bool bHandlePopupTime)
        {
            // PublicFunc.m_bIsEnglish selects the culture's standard "F" pattern (full date with
            // long time); otherwise a fixed 24-hour pattern is used for both display and edit
            // mask.
            if (PublicFunc.m_bIsEnglish)
            {
                dateEdit.Properties.DisplayFormat.FormatString = "F";
                dateEdit.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
                dateEdit.Properties.Mask.EditMask = "F";
            }
            else
            {
                dateEdit.Properties.DisplayFormat.FormatString = "yyyy-MM-dd HH:mm:ss";
                dateEdit.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Custom;
                dateEdit.Properties.Mask.EditMask = "yyyy-MM-dd HH:mm:ss";
            }

            dateEdit.Properties.AllowNullInput = DefaultBoolean.False;
            // Attaches the Enter handler and writes dtInit unless it is DateTime.MinValue.
            DevDateEdit.InitAutoSelectDay(dateEdit, dtInit);

            if (bHandlePopupTime)
            {
                // Each call creates its own handler object, so the popup flag is kept separately
                // for each editor.
                DevDateEdit.DevDateEditorPopupTimeHandler.Init(dateEdit);
            }
        }

        /// <summary>
        /// Popup raises the flag, and the next EditValueChanging keeps the picked day but puts back
        /// the old value's hour, minute, second and millisecond, then clears the flag.
        /// </summary>
        public class DevDateEditorPopupTimeHandler
        {
            /// <summary>
            /// 当"更改日期"的时候，小时分钟秒数是依赖弹出前的，只有当Popup后，才会重新换成0
            /// </summary>
            protected bool m_bChangingByPopup = false;

            public static void Init(DateEdit dateEdit)
            {
                DevDateEditorPopupTimeHandler instance = new DevDateEditorPopupTimeHandler();
                instance.InitPopupTime(dateEdit);
            }

            public void InitPopupTime(DateEdit dateEdit)
            {
                dateEdit.Popup += new EventHandler(dateEdit_Popup);
                dateEdit.EditValueChanging += new DevExpress.XtraEditors.Controls.ChangingEventHandler(dateEdit_EditValueChanging);
            }

            protected void dateEdit_Popup(object sender, EventArgs e)
            {
                m_bChangingByPopup = true;
            }

            protected void dateEdit_EditValueChanging(object sender, ChangingEventArgs e)
            {
                if (m_bChangingByPopup)
                {
                    m_bChangingByPopup = false;
                    try
                    {
                        // Both casts throw if either value is null or not a DateTime; the
                        // exception is logged and the proposed value stays unchanged. Since the
                        // flag is already cleared, only the first change after a popup is
                        // adjusted, e.g. an old value at 14:30:15 keeps 14:30:15 on the newly
                        // picked day.
                        DateTime oldValue = (DateTime)e.OldValue;
                        DateTime dtNewValue = (DateTime)e.NewValue;
                        e.NewValue = new DateTime(dtNewValue.Year, dtNewValue.Month, dtNewValue.Day, oldValue.Hour, oldValue.Minute, oldValue.Second, oldValue.Millisecond);
                    }
                    catch (Exception ex)
                    {
                        ZalneNex.PublicFunc.ShowLog(ex, MethodInfo.GetCurrentMethod());
                    }
                    
                }
            }
        }

        public static void InitAutoSelectDay(DateEdit dateEdit)
        {
            DevDateEdit.InitAutoSelectDay(dateEdit, DateTime.Now);
        }

        public static void InitAutoSelectDay(DateEdit dateEdit, DateTime dtInit)
        {
            // Each call adds one more subscription; the handler is static and shared by all
            // editors.
            dateEdit.Properties.Enter += new EventHandler(DateEdit_Properties_Enter);
            // DateTime.MinValue means the current EditValue is left as it is.
            if (dtInit != DateTime.MinValue)
            {
                dateEdit.EditValue = dtInit;
            }

            dateEdit.Properties.AllowNullInput = DefaultBoolean.False;
        }

        /// <summary>
        /// Runs when the editor gains focus and sends keystrokes to whichever control then has
        /// focus, moving the caret right twice.
        /// </summary>
        static void DateEdit_Properties_Enter(object sender, EventArgs e)
        {
            
            //SendKeys发送一次，并没有定位到"日"处
            SendKeys.Send("{RIGHT}");
            SendKeys.Send("{RIGHT}");
        }

        [Obsolete("请使用FormatBetweenDateTime(DateTime dtStart, DateTime dtEnd, FormatType format)")]
        public static String FormatBetweenDate(DateTime dtStart, DateTime dtEnd)
        {
            // The end is moved one day forward and cut to its date, so any end time on day D gives
            // 'between start and D+1'.
            return String.Format("between '{0}' and '{1}'", dtStart.ToString("yyyy-MM-dd"), dtEnd.AddDays(1).ToString("yyyy-MM-dd"));
        }
        [Obsolete("请使用FormatBetweenDateTime(DateTime dtStart, DateTime dtEnd, FormatType format)")]
        public static String FormatBetweenDate(DateEdit dtStart, DateEdit dtEnd)
        {
            // The DateEdit overloads unbox EditValue to DateTime and throw when it is null.
            return FormatBetweenDate((DateTime)dtStart.EditValue, (DateTime)dtEnd.EditValue);
        }
        [Obsolete("请使用FormatBetweenDateTime(DateTime dtStart, DateTime dtEnd, FormatType format)")]
        public static String FormatBetweenDate2(DateEdit dtStart, DateEdit dtEnd)
        {
            return FormatBetweenDate2((DateTime)dtStart.EditValue, (DateTime)dtEnd.EditValue);
        }

        [Obsolete("请使用FormatBetweenDateTime(DateTime dtStart, DateTime dtEnd, FormatType format)")]
        public static String FormatBetweenDate2(DateTime dtStart, DateTime dtEnd)
        {
            return String.Format("between '{0}' and '{1}'", dtStart.ToString("yyyy-MM-dd"), dtEnd.ToString("yyyy-MM-dd"));
        }

        [Obsolete("请使用FormatBetweenDateTime(DateTime dtStart, DateTime dtEnd, FormatType format)")]
        public static String FormatBetweenDate3(DateEdit dtStart, DateEdit dtEnd)
        {
            DateTime d1 = (DateTime)dtStart.EditValue;
            DateTime d2 = (DateTime)dtEnd.EditValue;
            // Widens the end to the last millisecond of its day, but the two-argument overload
            // formats to seconds, so the text runs from 00:00:00 to 23:59:59.
            return DevDateEdit.FormatBetweenDateTime(d1.Date, d2.Date.AddDays(1).AddMilliseconds(-1));
        }

        //数据库有些datetime没有格式化
        [Obsolete("请使用FormatBetweenDateTime(DateTime dtStart, DateTime dtEnd, FormatType format)")]
        public static String FormatBetweenDate4(DateEdit dtStart, DateEdit dtEnd)
        {
            DateTime d1 = (DateTime)dtStart.EditValue;
            DateTime d2 = (DateTime)dtEnd.EditValue;
            // Same text as FormatType.FullDate: the start as a bare date, the end as the day's
            // last millisecond, 23:59:59.999.
            return String.Format("between '{0}' and '{1}'", d1.ToString("yyyy-MM-dd"), d2.Date.AddDays(1).AddMilliseconds(-1).ToString("yyyy-MM-dd HH:mm:ss.fff"));
        }

        //在数据库查询时，注意时间转化问题
        [Obsolete("请使用FormatBetweenDateTime(DateTime dtStart, DateTime dtEnd, FormatType format)")]
        public static String FormatBetweenDateTime(DateEdit dtStartEdit, DateEdit dtEndEdit)
        {
            DateTime dtStart = (DateTime)dtStartEdit.EditValue;
            DateTime dtEnd = (DateTime)dtEndEdit.EditValue;
            return FormatBetweenDateTime(dtStart, dtEnd);
        }

        [Obsolete("请使用FormatBetweenDateTime(DateTime dtStart, DateTime dtEnd, FormatType format)")]
        public static String FormatBetweenDateTime(DateTime dtStart, DateTime dtEnd)
        {
            // Both ends are formatted to the second exactly as given, with no end-of-day widening.
            return String.Format("between '{0}' and '{1}'", dtStart.ToString("yyyy-MM-dd HH:mm:ss"), dtEnd.ToString("yyyy-MM-dd HH:mm:ss"));
        }

        /// <summary>
        /// Returns only the 'between ...' part, so the caller writes the column before it; values
        /// outside the three enum members match no case and return an empty string.
        /// </summary>
        public static String FormatBetweenDateTime(DateTime dtStart, DateTime dtEnd, FormatType format)
        {
            String strWhere = "";

            switch (format)
            {
                case FormatType.Date:
                    strWhere = String.Format("between '{0}' and '{1}'", dtStart.ToString("yyyy-MM-dd"), dtEnd.ToString("yyyy-MM-dd"));
                    break;
                case FormatType.FullDate:
                    // Example: an end of 10:15 on day D becomes D 23:59:59.999 (Date, plus one
                    // day, minus one millisecond), so rows late on the end day stay in range.
                    strWhere = string.Format("between '{0}' and '{1}'", dtStart.ToString("yyyy-MM-dd"), dtEnd.Date.AddDays(1).AddMilliseconds(-1).ToString("yyyy-MM-dd HH:mm:ss.fff"));//数据库有些datetime没有格式化
                    break;
                case FormatType.DateTime:
                    // Times are used as given: start 08:00 and end 17:00 leave out anything after
                    // 17:00:00 on the end day.
                    strWhere = String.Format("between '{0}' and '{1}'", dtStart.ToString("yyyy-MM-dd HH:mm:ss"), dtEnd.ToString("yyyy-MM-dd HH:mm:ss"));
                    break;
            }

            return strWhere;
        }

        /// <summary>
        /// Same three cases, but the result is a whole condition whose left side is SQLite strftime
        /// applied to strField; unknown format values again give an empty string.
        /// </summary>
        public static String FormatBetweenDateTime(DateTime dtStart, DateTime dtEnd, FormatType format, string strField)
        {
            String strWhere = "";

            switch (format)
            {
                case FormatType.Date:
                    // The field is wrapped in SQLite strftime so it is compared as 'yyyy-MM-dd'
                    // text; strField is inserted as written.
                    strWhere = String.Format("strftime('%Y-%m-%d', {2}) between '{0}' and '{1}'", dtStart.ToString("yyyy-MM-dd"), dtEnd.ToString("yyyy-MM-dd"), strField);
                    break;
                case FormatType.FullDate:
                    // As text, a bare 'yyyy-MM-dd' start sorts before every 'yyyy-MM-dd HH:mm:ss'
                    // of the same day, so the whole start day is included.
                    strWhere = string.Format("strftime('%Y-%m-%d %H:%M:%S', {2}) between '{0}' and '{1}'", dtStart.ToString("yyyy-MM-dd"), dtEnd.Date.AddDays(1).AddMilliseconds(-1).ToString("yyyy-MM-dd HH:mm:ss.fff"), strField);//数据库有些datetime没有格式化
                    break;
                case FormatType.DateTime:
                    strWhere = String.Format("strftime('%Y-%m-%d %H:%M:%S', {2}) between '{0}' and '{1}'", dtStart.ToString("yyyy-MM-dd HH:mm:ss"), dtEnd.ToString("yyyy-MM-dd HH:mm:ss"), strField);
                    break;
            }

            return strWhere;
        }

        public static String FormatBetweenDateTime(DateEdit dtStartEdit, DateEdit dtEndEdit, FormatType format)
        {
            DateTime dtStart = (DateTime)dtStartEdit.EditValue;
            DateTime dtEnd = (DateTime)dtEndEdit.EditValue;
            return FormatBetweenDateTime(dtStart, dtEnd, format);
        }

        public static String FormatBetweenDateTime(DateEdit dtStartEdit, DateEdit dtEndEdit, FormatType format, string strField)
        {
            DateTime dtStart = (DateTime)dtStartEdit.EditValue;
            DateTime dtEnd = (DateTime)dtEndEdit.EditValue;
            return FormatBetweenDateTime(dtStart, dtEnd, format, strField);
        }

        /// <summary>
        /// -1：yyyy-MM-dd
        /// 0：yyyy-MM-dd HH:mm:ss
        /// 1：yyyy-MM-dd hh:mm:ss.fff 用范围过滤：between '2013-01-03' and '2013-01-03 23:59:59.998'
        /// 2：yyyy-MM-dd hh:mm:ss 用范围过滤：between '2013-01-03' and '2013-01-03 23:59:59'
        /// </summary>
        public static string FormatDateTime(DateEdit dt, int nType)
        {
            // nType codes do not follow FormatType: here 0 means date with time and 2 means end of
            // day.
            return FormatDateTime((DateTime)dt.EditValue, nType);
        }

        /// <summary>
        /// These numbers differ from the nType codes of FormatDateTime, so casting one to the other
        /// changes the meaning.
        /// </summary>
        public enum FormatType
        {
            /// <summary>
            /// yyyy-MM-dd，用范围过滤：between '2013-01-03' and '2013-01-03'
            /// </summary>
            Date = 0,
            /// <summary>
            /// yyyy-MM-dd hh:mm:ss.fff，用范围过滤：between '2013-01-03' and '2013-01-03 23:59:59.998'
            /// </summary>
            FullDate = 1,
            /// <summary>
            /// yyyy-MM-dd hh:mm:ss，用范围过滤：between '2013-01-03' and '2013-01-03 23:59:59'
            /// </summary>
            DateTime = 2,
        }

        /// <summary>
        /// -1：yyyy-MM-dd
        /// 0：yyyy-MM-dd HH:mm:ss
        /// 1：yyyy-MM-dd hh:mm:ss.fff 用范围过滤：between '2013-01-03' and '2013-01-03 23:59:59.998'
        /// 2：yyyy-MM-dd hh:mm:ss 用范围过滤：between '2013-01-03' and '2013-01-03 23:59:59'
        /// </summary>
        public static string FormatDateTime(DateTime dt, int nType)
        {
            // Every case that does not throw overwrites this pattern.
            string strFormat = "yyyy-MM-dd HH:mm:ss";
            switch (nType)
            {
                case -1:
                    strFormat = "yyyy-MM-dd";
                    break;
                case 0:
                    strFormat = "yyyy-MM-dd HH:mm:ss";
                    break;
                case 1:
                    strFormat = "yyyy-MM-dd HH:mm:ss.fff";
                    // Cases 1 and 2 ignore dt's time and return the end of its day: 14:30 becomes
                    // 23:59:59.999 with case 1, and 23:59:59 with case 2 because its pattern has
                    // no milliseconds.
                    dt = dt.Date.AddDays(1).AddMilliseconds(-1);
                    break;
                case 2:
                    strFormat = "yyyy-MM-dd HH:mm:ss";
                    dt = dt.Date.AddDays(1).AddMilliseconds(-1);
                    break;
                default:
                    // Any code outside -1 to 2 throws a plain Exception.
                    throw new Exception("nType错误，只能是在-1至2之间！");
            }
            return dt.ToString(strFormat);
        }

        #endregion  

        #region  DateEdit + ComboBox

        /// <summary>
        /// Set only by InitDateCombo; the instance handlers assume it has run.
        /// </summary>
        private DateEdit m_dt1 = null;
        private DateEdit m_dt2 = null;
        private ComboBoxEdit m_combo = null;
        private EventHandler m_eventHandler = null;

        /// <summary>
        /// While false, InvokeEvent drops every callback; it starts false so events raised during
        /// InitDateCombo are not forwarded.
        /// </summary>
        private bool m_bFireEvent = false;
        public bool FireEvent
        {
            get { return m_bFireEvent; }
            set { m_bFireEvent = value; }
        }

        public static DevDateEdit SetDateCombo(DateEdit dt1, DateEdit dt2, ComboBoxEdit combo, EventHandler editChanged)
        {
            // The controls' event subscriptions keep the returned object alive, so callers need it
            // only to change FireEvent.
            DevDateEdit devDate = new DevDateEdit();
            devDate.InitDateCombo(dt1, dt2, combo, editChanged);
            return devDate;
        }

        public void InitDateCombo(DateEdit dt1, DateEdit dt2, ComboBoxEdit combo, EventHandler editChanged)
        {
            m_dt1 = dt1;
            m_dt2 = dt2;
            m_combo = combo;
            m_eventHandler = editChanged;

            // Both editors are initialised before their EditValueChanged is subscribed, so writing
            // the starting values does not reach dt_EditValueChanged.
            InitDateTime(dt1, DateTime.Now, true);
            InitDateTime(dt2, DateTime.Now, true);

            dt1.EditValueChanged += new EventHandler(dt_EditValueChanged);
            dt2.EditValueChanged += new EventHandler(dt_EditValueChanged);

            // With text entry disabled, m_combo.Text comes from the listed items, which the
            // handler's switch matches; item texts and order must stay in step with that switch
            // and with its check on the last item.
            combo.Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
            if (PublicFunc.m_bIsEnglish)
            {
                combo.Properties.Items.Add("Today");
                combo.Properties.Items.Add("Last 30 Days");
                combo.Properties.Items.Add("This Month");
                combo.Properties.Items.Add("Last Month");
                combo.Properties.Items.Add("This Quarter");
                combo.Properties.Items.Add("This Year");
                combo.Properties.Items.Add("All");
            }
            else
            {
                combo.Properties.Items.Add("本日");
                combo.Properties.Items.Add("近30天");
                combo.Properties.Items.Add("本月");
                combo.Properties.Items.Add("上月");
                combo.Properties.Items.Add("本季");
                combo.Properties.Items.Add("本年");
                combo.Properties.Items.Add("全部");
            }
            combo.SelectedIndexChanged += new EventHandler(combo_SelectedIndexChanged);
            // Index 1 is the last-30-days item; any SelectedIndexChanged raised here runs while
            // m_bFireEvent is still false, so the dates are filled without calling editChanged.
            combo.SelectedIndex = 1;

            m_bFireEvent = true;
        }

        /// <summary>
        /// 在combo_SelectedIndexChanged会激发一次，但吸收了，不记日志，然后在 DateTime EditValueChanged激发了两次（吸收2次），记了2次日志！
        /// 改为只会动两次，并FirEvent为false，最后设置为true
        /// </summary>
        void combo_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The flag is saved and cleared so that the EditValueChanged events raised by writing
            // m_dt1 and m_dt2 are dropped in InvokeEvent; it is restored afterwards and a single
            // callback is made at the end.
            bool bFireEvent = m_bFireEvent;
            if (bFireEvent)
            {
                m_bFireEvent = false;
            }
            m_bFireEvent = false;

            switch (m_combo.Text)
            {
                case "All": 
                case "全部":
                    break;
                case "本日":
                case "Today":
                    // Runs from midnight to 23:59:59 of the current day.
                    m_dt1.EditValue = DateTime.Now.Date;
                    m_dt2.EditValue = DateTime.Now.Date.AddDays(1).AddSeconds(-1);
                    break;
                case "近30天":
                case "Last 30 Days":
                    // Starts at midnight 30 days back and ends with today, so 31 calendar days are
                    // covered.
                    m_dt1.EditValue = DateTime.Now.AddDays(-30).Date;
                    m_dt2.EditValue = DateTime.Now.Date.AddDays(1).AddSeconds(-1);
                    break;
                case "本月":
                case "This Month":
                    // The first of the month is built as text and parsed; the end is one month
                    // later minus one second, the month's last second.
                    m_dt1.EditValue = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-01")).Date;
                    m_dt2.EditValue = ((DateTime)m_dt1.EditValue).AddMonths(1).AddSeconds(-1);
                    break;
                case "上月":
                case "Last Month":
                    m_dt1.EditValue = DateTime.Parse(DateTime.Now.AddMonths(-1).ToString("yyyy-MM-01"));
                    m_dt2.EditValue = ((DateTime)m_dt1.EditValue).AddMonths(1).AddSeconds(-1);
                    break;
                case "本季":
                case "This Quarter":
                    // Integer division maps a month to its quarter's first month: month 8 gives
                    // (8-1)/3*3+1 = 7, month 3 gives 1.
                    int nFirstMonth = (DateTime.Now.Month - 1) / 3 * 3 + 1;
                    // '$$' is not a date pattern character, so it passes through ToString and is
                    // then replaced by the month number without zero padding, e.g. 'yyyy-7-01'.
                    String strDate = DateTime.Now.ToString("yyyy-$$-01").Replace("$$", nFirstMonth.ToString());

                    m_dt1.EditValue = DateTime.Parse(strDate);
                    m_dt2.EditValue = ((DateTime)m_dt1.EditValue).AddMonths(3).AddSeconds(-1);

                    break;
                case "本年":
                case "This Year":
                    // Runs from the first second of the year to its last second.
                    m_dt1.EditValue = DateTime.Parse(DateTime.Now.ToString("yyyy-01-01"));
                    m_dt2.EditValue = ((DateTime)m_dt1.EditValue).AddYears(1).AddSeconds(-1);
                    break;
                // 注意搜索的值为【2013-11-27 00:00:00】~【2013-11-27 23:59:59】，不能保证到ms级别到值的过滤
            }
            // The editors are disabled only while the last item, 'All' or '全部', is selected; that
            // item also leaves their values unchanged.
            m_dt1.Enabled = m_combo.SelectedIndex == m_combo.Properties.Items.Count - 1 ? false : true;
            m_dt2.Enabled = m_dt1.Enabled;

            if (bFireEvent)
            {
                m_bFireEvent = true;
            }

            // The single forwarded callback has the combo as sender and passes through the same
            // gates as editor changes.
            InvokeEvent(sender, e);
        }

        void dt_EditValueChanged(object sender, EventArgs e)
        {
            // Manual edits in either editor are forwarded with that editor as sender.
            InvokeEvent(sender, e);
        }

        void InvokeEvent(object sender, EventArgs e)
        {
            // All three must allow it: the instance flag, a handler from InitDateCombo, and the
            // global AutoRefreshDateComboEvent switch.
            if (!m_bFireEvent || m_eventHandler == null)
            {
                return;
            }

            if (AutoRefreshDateComboEvent == false)
            {
                return;
            }

            m_eventHandler.Invoke(sender, e);
        }

        #endregion

       
    }
}
