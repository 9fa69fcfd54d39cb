/*
 * Base of every module: construction registers the module in the job selected in the main window
 * under a unique numbered name, and ExeModule publishes results into the OutPuts dictionary that
 * other modules reach through links.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace ZenviNo
{
    [Serializable]
    public class ModuleParam
    {
        public bool IsUse = true;
        public string ModuleName;
        /// <summary>
        /// 所在流程在方案中的序号
        /// </summary>
        public int ProjectID;
        /// <summary>
        /// 模块显示名
        /// </summary>
        public string tooltype;
    }

    [Serializable]
    public abstract class ToolBase
    {
        public ModuleParam ModuleParam = new ModuleParam();
        internal bool Runtool = false; //设置窗口运行本模块
        internal bool Operatoolrun = false;
        /// <summary>
        /// 输出名 → (数据类型, 值)
        /// </summary>
        [NonSerialized]
        private Dictionary<string, KeyValuePair<string, object>> outPuts;

        /// <summary>
        /// 新模块加入主界面所选流程，并按显示名编号命名
        /// </summary>
        protected ToolBase()
        {
            // Needs UI_Tool.M_instance with a selected job node, and a DisplayNameAttribute on the
            // subclass.
            Cthread job = Cthread.FindJobByName(UI_Tool.M_instance.jobView.SelectedNode.Text);
            ModuleParam.tooltype = GetType().GetCustomAttribute<DisplayNameAttribute>().DisplayName;
            // Takes the lowest free number: with 线线构建1 present, the next module is named 线线构建2.
            int n = 1;
            while (job.Tools.Exists(t => t.ModuleParam.ModuleName == ModuleParam.tooltype + n)) n++;
            ModuleParam.ModuleName = ModuleParam.tooltype + n;
            ModuleParam.ProjectID = Solution.Jobs.IndexOf(job);
            job.Tools.Add(this);
        }

        public abstract bool ExeModule();

        /// <summary>
        /// Created lazily because the field is not serialized: a loaded module has no outputs until
        /// it runs again.
        /// </summary>
        internal Dictionary<string, KeyValuePair<string, object>> OutPuts =>
            outPuts ?? (outPuts = new Dictionary<string, KeyValuePair<string, object>>());

        /// <summary>
        /// Overwrites any output of the same name.
        /// </summary>
        public void AddOutPutParam(string name, string type, object value)
        {
            OutPuts[name] = new KeyValuePair<string, object>(type, value);
        }

        public void DelectOutput()
        {
            OutPuts.Clear();
        }

        /// <summary>
        /// Null if no job holds this module.
        /// </summary>
        public Cthread GetJoeName() => Solution.Jobs.Find(job => job.Tools.Contains(this));

        public UI_Tool GetImageWindowControl() => UI_Tool.M_instance;
    }
}
