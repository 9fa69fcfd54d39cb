// 替身：真实流程中位于线线构建之前的模块（相机采集与找线）不在本项目中。
// 此模块发布一张空白图像和启动程序时给出的两条直线（x1,y1,x2,y2），创建时及每次运行时发布。
// Stand-in for the acquisition and line-finding modules that come before 线线构建 in a real job.
using HalconDotNet;
using System;
using System.ComponentModel;
using System.Linq;

namespace ZenviNo
{
    [DisplayName("输入"), Serializable]
    public class InputTool : ToolBase
    {
        private readonly QLine line1;
        private readonly QLine line2;

        public InputTool(string line1, string line2)
        {
            this.line1 = ToLine(line1);
            this.line2 = ToLine(line2);
            ExeModule();
        }

        private static QLine ToLine(string text)
        {
            double[] v = text.Split(',').Select(double.Parse).ToArray();
            return new QLine { 起点 = new XY(v[0], v[1]), 终点 = new XY(v[2], v[3]) };
        }

        public override bool ExeModule()
        {
            HObject image = new HObject();
            if (Solution.starfrom)
            {
                GetImageWindowControl().hwc_imageWindow.HobjectToHimage(image);
            }
            AddOutPutParam("图像", DataType.Image.ToString(), image);
            AddOutPutParam("直线1", DataType.Line.ToString(), line1);
            AddOutPutParam("直线2", DataType.Line.ToString(), line2);
            return true;
        }
    }
}
