/*
 * Starts the app with one job, 流程0, plus an input module when given exactly two line arguments.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ZenviNo
{
    internal static class Program
    {
        /// <summary>
        /// 参数：两条直线 x1,y1,x2,y2（由输入替身发布）
        /// </summary>
        [STAThread]
        private static void Main(string[] args)
        {
            Application.Run(Start(args));
        }

        internal static UI_Tool Start(string[] args)
        {
            Solution.Jobs = new List<Cthread> { new Cthread("流程0") };
            new UI_LLintersect();
            // Must exist before InputTool: a module's constructor joins the job selected in this
            // window's tree.
            UI_Tool main = new UI_Tool();
            if (args.Length == 2)
            {
                new InputTool(args[0], args[1]);
                main.ShowTools();
            }
            return main;
        }
    }
}
