/*
 * Main window: a job tree, a list of module types found by reflection, a checkable tree of the
 * selected job's modules, and Run, Save and Open buttons. Actions resolve the selected job by its
 * node text. Double-clicking a type creates the module, whose constructor joins it to that job;
 * then the tree refreshes and its settings open.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace ZenviNo
{
    /// <summary>
    /// 主界面
    /// </summary>
    public class UI_Tool : Form
    {
        public static UI_Tool M_instance;

        /// <summary>
        /// 模块列表：显示名 → 模块类型
        /// </summary>
        private static readonly Dictionary<string, Type> toolTypes = typeof(ToolBase).Assembly.GetTypes()
            .Where(t => t.IsSubclassOf(typeof(ToolBase)) && t.GetCustomAttribute<CategoryAttribute>()?.Category == "模块列表")
            .ToDictionary(t => t.GetCustomAttribute<DisplayNameAttribute>().DisplayName);

        #region 控件
        internal TreeView jobView = new TreeView { Dock = DockStyle.Top, Height = 80, HideSelection = false };
        internal ListBox toolList = new ListBox { Dock = DockStyle.Top };
        internal TreeView jobTools = new TreeView { Dock = DockStyle.Fill, CheckBoxes = true, ShowLines = false };
        internal HWindow_Final hwc_imageWindow = new HWindow_Final { Dock = DockStyle.Fill };
        internal UI_Out outWindow = new UI_Out();
        #endregion

        public UI_Tool()
        {
            M_instance = this;
            Text = "ZenviNo";
            Size = new Size(1000, 720);
            // Lists every ToolBase subclass in this assembly whose Category is 模块列表, by
            // DisplayName; a missing DisplayName or a duplicate name makes the type fail to
            // initialize.
            toolList.Items.AddRange(toolTypes.Keys.ToArray());

            Panel left = new Panel { Dock = DockStyle.Left, Width = 200 };
            // Added in reverse of their top-to-bottom order: WinForms docks the last-added control
            // first, so jobView sits at the very top and the Fill tree takes what is left.
            left.Controls.Add(jobTools);
            left.Controls.Add(new Label { Text = "流程模块", Dock = DockStyle.Top });
            left.Controls.Add(toolList);
            left.Controls.Add(new Label { Text = "模块列表", Dock = DockStyle.Top });
            left.Controls.Add(jobView);
            Controls.Add(hwc_imageWindow);
            Controls.Add(outWindow);
            Controls.Add(left);
            FlowLayoutPanel bar = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 32 };
            foreach (var (text, click) in new (string, Action)[] { ("运行", RunJob), ("保存", Solution.Save), ("打开", OpenSolution) })
            {
                Button button = new Button { Text = text };
                button.Click += (s, e) => click();
                bar.Controls.Add(button);
            }
            Controls.Add(bar);

            jobView.AfterSelect += (s, e) => ShowTools();
            toolList.DoubleClick += (s, e) => { if (toolList.SelectedItem != null) AddTool((string)toolList.SelectedItem); };
            // Node index equals tool index because ShowTools adds one node per tool in list order.
            jobTools.AfterCheck += (s, e) => SelectedJob.Tools[e.Node.Index].ModuleParam.IsUse = e.Node.Checked;
            jobTools.NodeMouseDoubleClick += (s, e) => OpenSettings(SelectedJob.Tools[e.Node.Index]);
            ShowJobs();
        }

        /// <summary>
        /// Lookup is by name, so with duplicate job names the first one wins; with no node selected
        /// this throws.
        /// </summary>
        private Cthread SelectedJob => Cthread.FindJobByName(jobView.SelectedNode.Text);

        internal void ShowJobs()
        {
            jobView.Nodes.Clear();
            foreach (Cthread job in Solution.Jobs)
            {
                jobView.Nodes.Add(job.jobName);
            }
            // Throws when there are no jobs.
            jobView.SelectedNode = jobView.Nodes[0];
            ShowTools();
        }

        internal void ShowTools()
        {
            jobTools.Nodes.Clear();
            foreach (ToolBase tool in SelectedJob.Tools)
            {
                jobTools.Nodes.Add(tool.ModuleParam.ModuleName).Checked = tool.ModuleParam.IsUse;
            }
        }

        /// <summary>
        /// 在所选流程中创建模块并打开其设置窗口
        /// </summary>
        internal void AddTool(string displayName)
        {
            ToolBase tool = (ToolBase)Activator.CreateInstance(toolTypes[displayName]);
            // The constructor has already added the module, so refreshing here shows its node.
            ShowTools();
            OpenSettings(tool);
        }

        private void OpenSettings(ToolBase tool)
        {
            // Only LLIntersect modules have a settings form; others open nothing.
            if (tool is LLIntersect llIntersect) UI_LLintersect.Instance.Open(llIntersect);
        }

        internal void RunJob()
        {
            // Modules read this flag to tell a main-window run; InputTool, for instance, shows its
            // image in the main window only while it is set.
            Solution.starfrom = true;
            SelectedJob.Run();
            Solution.starfrom = false;
        }

        internal void OpenSolution()
        {
            Solution.Open();
            ShowJobs();
        }
    }
}
