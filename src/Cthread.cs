/*
 * Holds a job: an ordered module list whose typed outputs are addressed by links written
 * ModuleName.OutputName. Links lists the candidates of one DataType and GeOutPutParamByName
 * resolves one, so a module can read what earlier modules published; Run executes the modules in
 * list order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenviNo
{
    /// <summary>
    /// 流程
    /// </summary>
    [Serializable]
    public class Cthread
    {
        public string jobName;
        public List<ToolBase> Tools = new List<ToolBase>();
        /// <summary>
        /// Not written by Solution.Save, so it is null on a job loaded by Solution.Open.
        /// </summary>
        [NonSerialized]
        public Dictionary<string, List<CommonResult>> ResultsDic;

        public Cthread(string jobName)
        {
            this.jobName = jobName;
        }

        public static Cthread FindJobByName(string name) => Solution.Jobs.Find(job => job.jobName == name);

        /// <summary>
        /// 流程中该类型的全部输出，形如 模块名.输出名
        /// </summary>
        internal IEnumerable<string> Links(DataType type) =>
            from tool in Tools
            from output in tool.OutPuts
            where output.Value.Key == type.ToString()
            select tool.ModuleParam.ModuleName + "." + output.Key;

        public string GetoneImage() => Links(DataType.Image).FirstOrDefault();

        public object GeOutPutParamByName(string link, DataType type)
        {
            string[] names = link.Split('.');
            ToolBase tool = Tools.Find(t => t.ModuleParam.ModuleName == names[0]);
            // Null when the module, the output or its type string does not match; a link with no
            // dot throws once its module is found.
            if (tool != null && tool.OutPuts.TryGetValue(names[1], out var output) && output.Key == type.ToString())
            {
                return output.Value;
            }
            return null;
        }

        public void Run()
        {
            foreach (ToolBase tool in Tools)
            {
                tool.ExeModule();
            }
        }
    }
}
