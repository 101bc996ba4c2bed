/*
 * Modal picker that shows a DataTable in a grid and lets the user narrow it by typing and choose
 * one row. The caller passes the table, adds visible columns with AddColumn and may set SelectedID
 * and QueryField before showing. Load binds the table and preselects the row whose ID matches.
 * Typing rewrites the table's DefaultView.RowFilter from Filter. The Select button, Enter, or a
 * double-click on a row store the chosen row in SelectedRow and set DialogResult to OK.
 */
using System;
using System.Windows.Forms;
using ZalneNex.Ctrl;
using System.Data;

namespace ZalneNex.MelbeTor
{
    /// <summary>
    /// 选择快速查询窗口（DataTable显示）
    /// </summary>
    public class dlgSelectList : Form
    {
        private System.ComponentModel.IContainer components;

        #region 构造函数和初始化函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public dlgSelectList(DataTable dtList)
        {
            InitializeComponent();
            // With automatic columns off, only columns added through AddColumn are shown.
            dataGridView1.AutoGenerateColumns = false;
            m_dt = dtList;
            // Default filter fields; the table needs columns with these names, or setting the
            // RowFilter while typing fails with an evaluation error.
            this.m_aryQueryField = new string[2] { "名称", "简拼" };
        }

        /// <summary>
        /// 关闭窗口时释放资源
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region VS设计器下生成的代码
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.DataGridView dataGridView1;
        private DlButton buttonSel;
        private ElmeRo textBoxQuery;
        private System.Windows.Forms.Label label1;

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(dlgSelectList));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.textBoxQuery = new ElmeRo();
            this.buttonSel = new DlButton();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.textBoxQuery);
            this.groupBox1.Controls.Add(this.buttonSel);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupBox1.Location = new System.Drawing.Point(0, 0);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(370, 53);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "查询";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(15, 24);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(89, 12);
            this.label1.TabIndex = 2;
            this.label1.Text = "输入简拼/名称:";
            // 
            // textBoxQuery
            // 
            this.textBoxQuery.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.textBoxQuery.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.textBoxQuery.CtrlNext = this.buttonSel;
            this.textBoxQuery.Location = new System.Drawing.Point(105, 20);
            this.textBoxQuery.Name = "textBoxQuery";
            this.textBoxQuery.Size = new System.Drawing.Size(139, 21);
            this.textBoxQuery.TabIndex = 0;
            this.textBoxQuery.DoubleClick += new System.EventHandler(this.textBoxQuery_DoubleClick);
            this.textBoxQuery.TextChanged += new System.EventHandler(this.textBoxQuery_TextChanged);
            // 
            // buttonSel
            // 
            this.buttonSel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonSel.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("buttonSel.BackgroundImage")));
            this.buttonSel.CtrlFocus = null;
            this.buttonSel.Cursor = System.Windows.Forms.Cursors.Hand;
            this.buttonSel.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(128)))), ((int)(((byte)(255)))));
            this.buttonSel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonSel.Location = new System.Drawing.Point(283, 19);
            this.buttonSel.Name = "buttonSel";
            this.buttonSel.Size = new System.Drawing.Size(75, 23);
            this.buttonSel.TabIndex = 1;
            this.buttonSel.Text = "选择(&S)";
            this.buttonSel.UseVisualStyleBackColor = true;
            this.buttonSel.Click += new System.EventHandler(this.buttonSel_Click);
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.AllowUserToResizeRows = false;
            dataGridViewCellStyle3.BackColor = System.Drawing.Color.Lavender;
            this.dataGridView1.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle3;
            this.dataGridView1.BackgroundColor = System.Drawing.Color.AliceBlue;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView1.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.dataGridView1.Location = new System.Drawing.Point(0, 53);
            this.dataGridView1.MultiSelect = false;
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.ReadOnly = true;
            this.dataGridView1.RowHeadersWidth = 15;
            this.dataGridView1.RowTemplate.Height = 18;
            this.dataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView1.Size = new System.Drawing.Size(370, 341);
            this.dataGridView1.StandardTab = true;
            this.dataGridView1.TabIndex = 1;
            this.dataGridView1.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellDoubleClick);
            // 
            // dlgSelectList
            // 
            this.AcceptButton = this.buttonSel;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Lavender;
            this.ClientSize = new System.Drawing.Size(370, 394);
            this.Controls.Add(this.dataGridView1);
            this.Controls.Add(this.groupBox1);
            this.KeyPreview = true;
            this.Name = "dlgSelectList";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "快速查询";
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dlgSelectList_KeyDown);
            this.Load += new System.EventHandler(this.dlgSelectList_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        #region 成员变量 及属性
        private System.Data.DataTable m_dt;
        private string[] m_aryQueryField;
        /// <summary>
        /// Only an input for preselection on Load; choosing a row updates m_rowSel, not this.
        /// </summary>
        private int m_nSelID;
        private DataGridViewRow m_rowSel;
     
        /// <summary>
        /// 查询字段
        /// </summary>
        public string[] QueryField
        {
            get { return m_aryQueryField; }
            set { m_aryQueryField = value; }
        }

        /// <summary>
        /// 选中的对象ID
        /// </summary>
        public int SelectedID
        {
            get { return m_nSelID; }
            set { m_nSelID = value; }
        }

        /// <summary>
        /// 选中的行
        /// </summary>
        public DataGridViewRow SelectedRow
        {
            get { return m_rowSel; }
            set { m_rowSel = value; }
        }

        /// <summary>
        /// Data属性
        /// </summary>
        public DataTable Data
        {
            get { return m_dt; }
            set { m_dt = value; }
        }

        /// <summary>
        /// GridBkColor属性
        /// </summary>
        public System.Drawing.Color GridBkColor
        {
            get { return this.dataGridView1.BackgroundColor; }
            set { this.dataGridView1.BackgroundColor = value; }
        }

        #endregion

        #region 事件触发
        private void dlgSelectList_Load(object sender, EventArgs e)
        {
            this.dataGridView1.DataSource = m_dt;
            // Zero or less means no preselection. The match reads the grid cell named ID, so a
            // column named ID must have been added and hold int values, or the lookup or cast
            // throws.
            if (m_nSelID > 0)
            {
                foreach (DataGridViewRow row in this.dataGridView1.Rows)
                {
                    if ((int)row.Cells["ID"].Value == m_nSelID)
                    {
                        row.Selected = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// 选择按钮
        /// </summary>
        private void buttonSel_Click(object sender, EventArgs e)
        {
            ExecSelect();
        }

        /// <summary>
        /// 执行选择事件
        /// </summary>
        protected virtual void ExecSelect()
        {
            // With nothing selected the dialog simply stays open.
            if (this.dataGridView1.SelectedRows.Count == 0) { return; }
            this.m_rowSel = this.dataGridView1.SelectedRows[0];
            // Setting DialogResult closes the dialog when it was shown with ShowDialog.
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// 查询字段改变事件
        /// </summary>
        private void textBoxQuery_TextChanged(object sender, EventArgs e)
        {
            (this.dataGridView1.DataSource as System.Data.DataTable).DefaultView.RowFilter = this.Filter(this.textBoxQuery.Text.Trim());
        }

        /// <summary>
        /// 为源数据DataTable设置查询语句
        /// </summary>
        protected virtual string Filter(string strText)
        {
            // Empty text gives an empty filter, which clears the RowFilter and shows all rows.
            if (strText == "" || m_aryQueryField.Length == 0) { return ""; }
            System.Text.StringBuilder sbText = new System.Text.StringBuilder();
            foreach (char c in strText)
            {
                // Wildcard and bracket characters are wrapped in brackets so LIKE takes them
                // literally, and a quote is doubled to stay inside the string literal; example:
                // a'b% becomes a''b[%].
                if (c == '*' || c == '%' || c == '[' || c == ']') { sbText.Append('[').Append(c).Append(']'); }
                else if (c == '\'') { sbText.Append("''"); }
                else { sbText.Append(c); }
            }
            string strFilter = "";
            foreach (string s in m_aryQueryField)
            {
                if (strFilter != "") { strFilter += "or "; }
                // Each field gets a contains test joined with or; with the default fields, input 张
                // gives 名称 like '%张%' or 简拼 like '%张%' .
                strFilter += string.Format("{0} like '%{1}%' ", s, sbText.ToString());
            }
            return strFilter;
        }

        /// <summary>
        /// 添加显示列
        /// </summary>
        /// <param name="HeadText">列标题</param>
        /// <param name="PropertyName">绑定的字段名</param>
        /// <param name="width">列宽</param>
        public virtual void AddColumn(string HeadText, string PropertyName, int width)
        {
            DataGridViewTextBoxColumn col = new DataGridViewTextBoxColumn();
            col.DataPropertyName = PropertyName;
            col.HeaderText = HeadText;
            col.Name = PropertyName;
            col.Width = width;
            // The ID column is bound but hidden so Load can match SelectedID against it.
            if (PropertyName == "ID") { col.Visible = false; }
            this.dataGridView1.Columns.Add(col);
        }

        private void dataGridView1_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // A double-click on the header has row index -1 and is ignored.
            if (e.RowIndex < 0) { return; }
            m_rowSel = this.dataGridView1.Rows[e.RowIndex];
            this.DialogResult = DialogResult.OK;
        }

        private void textBoxQuery_DoubleClick(object sender, EventArgs e)
        {
            // Clearing the text raises TextChanged, which removes the filter.
            this.textBoxQuery.Text = "";
        }

        private void dlgSelectList_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyPreview lets the form see Enter before the focused control, so Enter selects from
            // both the text box and the grid.
            if (e.KeyCode == Keys.Enter)
            {
                this.ExecSelect();
            }
        }

        #endregion

    }
}
