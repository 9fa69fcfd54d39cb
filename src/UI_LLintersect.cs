/*
 * One shared settings form edits one LLIntersect module at a time. Open binds it to a module,
 * fills each link box with the job's outputs of that box's DataType and copies the module's
 * settings in; afterwards control events write the user's choices back to that module. Closing
 * only hides the form so later Open calls reuse it.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace ZenviNo
{
    /// <summary>
    /// 链接下拉框：模块名.输出名
    /// </summary>
    public class LinkControl : ComboBox
    {
        public DataType DataType;

        public LinkControl()
        {
            // Only listed links can be chosen, never typed.
            DropDownStyle = ComboBoxStyle.DropDownList;
        }
    }

    public class ResultLabel : Label
    {
        public string Value { get => Text; set => Text = value; }
    }

    /// <summary>
    /// 线线构建设置窗口
    /// </summary>
    public class UI_LLintersect : Form
    {
        public static UI_LLintersect Instance;

        #region 控件
        /// <summary>
        /// Each box's DataType decides which job outputs Open lists: an image here, lines in the
        /// next two.
        /// </summary>
        internal LinkControl linkControls1 = new LinkControl { DataType = DataType.Image };
        internal LinkControl linkControls2 = new LinkControl { DataType = DataType.Line };
        internal LinkControl linkControls3 = new LinkControl { DataType = DataType.Line };
        internal HWindow_Final hWindow_Final1 = new HWindow_Final { Dock = DockStyle.Fill };
        internal ResultLabel ResulenumX = new ResultLabel();
        internal ResultLabel ResulenumY = new ResultLabel();
        internal ResultLabel ResulenumA = new ResultLabel();
        internal ResultLabel IsOverlapping = new ResultLabel();
        private readonly ComboBox angleTypeBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly CheckBox showcrossBox = new CheckBox { Text = "显示交点" };
        private readonly FlowLayoutPanel panel = new FlowLayoutPanel { Dock = DockStyle.Left, Width = 200, FlowDirection = FlowDirection.TopDown };
        #endregion

        /// <summary>
        /// Null until Open is first called; each event handler below dereferences it.
        /// </summary>
        private LLIntersect tool;

        public UI_LLintersect()
        {
            Instance = this;
            Text = "线线构建";
            Size = new System.Drawing.Size(800, 600);
            // Items are boxed AngleType values, so assigning tool.angleType in Open selects by
            // equality and the handler can cast back.
            angleTypeBox.Items.AddRange(Enum.GetValues(typeof(AngleType)).Cast<object>().ToArray());
            Button runButton = new Button { Text = "运行" };
            Add("图像", linkControls1);
            Add("直线1", linkControls2);
            Add("直线2", linkControls3);
            Add("角度类型", angleTypeBox);
            Add(null, showcrossBox);
            Add(null, runButton);
            Add("X", ResulenumX);
            Add("Y", ResulenumY);
            Add("角度", ResulenumA);
            Add("平行", IsOverlapping);
            Controls.Add(hWindow_Final1);
            Controls.Add(panel);

            // SelectionChangeCommitted fires only on a user choice, not when Open sets
            // SelectedItem, so these handlers need no LoadFrm guard.
            linkControls1.SelectionChangeCommitted += (s, e) => { tool.Linkstring1 = (string)linkControls1.SelectedItem; tool.Getimage(); };
            linkControls2.SelectionChangeCommitted += (s, e) => { tool.Linkstring2 = (string)linkControls2.SelectedItem; tool.Getimage(); };
            linkControls3.SelectionChangeCommitted += (s, e) => { tool.Linkstring3 = (string)linkControls3.SelectedItem; tool.Getimage(); };
            // SelectedIndexChanged and CheckedChanged also fire on the assignments in Open;
            // LoadFrm keeps those from writing back into the module.
            angleTypeBox.SelectedIndexChanged += (s, e) => { if (!tool.LoadFrm) tool.angleType = (AngleType)angleTypeBox.SelectedItem; };
            showcrossBox.CheckedChanged += (s, e) => { if (!tool.LoadFrm) tool.showcross = showcrossBox.Checked; };
            runButton.Click += (s, e) => RunTool();
            // Cancelling keeps Instance usable; a disposed form could not be shown again.
            FormClosing += (s, e) => { e.Cancel = true; Hide(); };
        }

        private void Add(string label, Control control)
        {
            if (label != null) panel.Controls.Add(new Label { Text = label, AutoSize = true });
            panel.Controls.Add(control);
        }

        /// <summary>
        /// 为一个模块打开：填入流程中可链接的输出及模块当前设置，并预览
        /// </summary>
        internal void Open(LLIntersect tool)
        {
            this.tool = tool;
            tool.LoadFrm = true;
            Cthread job = tool.GetJoeName();
            foreach (var (control, link) in new[] { (linkControls1, tool.Linkstring1), (linkControls2, tool.Linkstring2), (linkControls3, tool.Linkstring3) })
            {
                control.Items.Clear();
                control.Items.AddRange(job.Links(control.DataType).ToArray());
                // Items.Clear has just reset the selection, so a null link or one no longer
                // offered leaves the box empty.
                control.SelectedItem = link;
            }
            angleTypeBox.SelectedItem = tool.angleType;
            showcrossBox.Checked = tool.showcross;
            tool.LoadFrm = false;
            Show();
            tool.Getimage();
        }

        internal void RunTool()
        {
            // Runtool marks this run as coming from the settings form and is reset right after.
            tool.Runtool = true;
            tool.ExeModule();
            tool.Runtool = false;
        }
    }
}
