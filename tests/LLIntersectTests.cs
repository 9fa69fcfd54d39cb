/*
 * xUnit tests drive the program through Program.Start, which replaces the static jobs and forms
 * each time, so parallel runs are disabled. Build repeats the startup path with two lines, adds
 * the LLIntersect module from the module list and links its line inputs; Output reads a published
 * value by link.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Xunit;
using ZenviNo;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class LLIntersectTests
{
    // 如 Program.Main 启动，从模块列表加入线线构建，链接两条直线
    private static LLIntersect Build(string line2 = "0,100,100,0")
    {
        // The default lines run (0,0)-(100,100) and (0,100)-(100,0) and cross at (50,50).
        Program.Start(new[] { "0,0,100,100", line2 });
        UI_Tool.M_instance.AddTool("线线构建");
        // Index 1 because the input module, 输入1, was added first at startup.
        LLIntersect tool = (LLIntersect)Cthread.FindJobByName("流程0").Tools[1];
        tool.Linkstring2 = "输入1.直线1";
        tool.Linkstring3 = "输入1.直线2";
        return tool;
    }

    /// <summary>
    /// Returns null when the output is missing or its type string differs from the one asked for.
    /// </summary>
    private static object Output(string name, DataType type = DataType.Double) =>
        Cthread.FindJobByName("流程0").GeOutPutParamByName("线线构建1." + name, type);

    [Fact]
    public void ModuleList_AddsToolLinkedToImageAndOpensSettings()
    {
        Build();
        Assert.Equal(new[] { "输入1", "线线构建1" }, Cthread.FindJobByName("流程0").Tools.Select(t => t.ModuleParam.ModuleName));
        Assert.Equal("输入1.图像", UI_LLintersect.Instance.linkControls1.SelectedItem);
        Assert.Equal(new object[] { "输入1.直线1", "输入1.直线2" }, UI_LLintersect.Instance.linkControls2.Items.Cast<object>());
        Assert.True(UI_LLintersect.Instance.Visible);
    }

    [Fact]
    public void MainRun_PublishesResultsAndDrawsCross()
    {
        LLIntersect tool = Build();
        tool.showcross = true;
        UI_Tool.M_instance.RunJob();

        Assert.False(Solution.starfrom);
        Assert.Equal(50.0, Output("交点X"));
        Assert.Equal(50.0, Output("交点Y"));
        // Zero because the two segments cross.
        Assert.Equal(0.0, Output("线线距离"));
        Assert.Equal(-90.0, Output("夹角(deg)"));
        Assert.Equal(Math.Round(-Math.PI / 2, 5), Output("夹角(rad)"));
        Assert.Equal(-45.0, Output("第一边角(deg)"));
        Assert.Equal(-135.0, Output("第二边角(deg)"));
        XYU point = Assert.Single((List<XYU>)Output("点位置集合", DataType.PosXY));
        Assert.Equal(50.0, point.Point.X);
        Assert.Equal(false, Output("平行", DataType.Bool));
        Assert.Equal(true, Output("模块运行状态", DataType.Bool));
        CommonResult result = Assert.Single(Cthread.FindJobByName("流程0").ResultsDic["线线构建1"]);
        Assert.Equal(-90.0, result.Q_Angle);
        Assert.Contains(UI_Tool.M_instance.hwc_imageWindow.Drawn, d => d.Value == Color.Red);
    }

    [Fact]
    public void SettingsRun_ShowsResultsAndCross()
    {
        LLIntersect tool = Build();
        tool.showcross = true;
        UI_LLintersect.Instance.RunTool();

        Assert.False(tool.Runtool);
        UI_LLintersect form = UI_LLintersect.Instance;
        Assert.Equal(new[] { "50", "50", "-90", "False" }, new[] { form.ResulenumX, form.ResulenumY, form.ResulenumA, form.IsOverlapping }.Select(r => r.Value));
        // The settings window draws both input lines in green before the red cross.
        Assert.Equal(new[] { Color.Green, Color.Green, Color.Red }, form.hWindow_Final1.Drawn.Select(d => d.Value));
    }

    [Fact]
    public void ParallelLines_PublishFlagAndDistance()
    {
        LLIntersect tool = Build("0,50,100,150");
        Assert.True(tool.ExeModule());
        Assert.Equal(true, Output("平行", DataType.Bool));
        Assert.Equal(35.355, Output("线线距离"));
        Assert.Equal(new[] { "NaN", "True" }, new[] { UI_LLintersect.Instance.ResulenumX.Value, UI_LLintersect.Instance.IsOverlapping.Value });
    }

    [Fact]
    public void ErrorPaths_StopAsTheModuleSays()
    {
        LLIntersect tool = Build();
        tool.Linkstring3 = null;
        Assert.False(tool.ExeModule());
        Assert.Empty(tool.OutPuts);

        tool = Build();
        tool.Linkstring2 = "";
        Assert.False(tool.ExeModule());
        Assert.Contains("获取参数失败", UI_Out.M_instance.Text);

        tool = Build();
        tool.Linkstring1 = "输入1.无";
        Assert.False(tool.ExeModule());
        Assert.Contains("无图像输入", UI_Out.M_instance.Text);

        tool = Build();
        // Unchecking the node sets IsUse false through AfterCheck; the module then succeeds
        // without publishing.
        UI_Tool.M_instance.jobTools.Nodes[1].Checked = false;
        Assert.True(tool.ExeModule());
        Assert.Empty(tool.OutPuts);
    }

    [Fact]
    public void SaveAndOpen_LoadedJobGivesSameResults()
    {
        string[] names = { "交点X", "交点Y", "夹角(deg)", "第一边角(deg)", "第二边角(deg)", "线线距离" };
        LLIntersect tool = Build("0,100,100,30");
        tool.angleType = AngleType.SenAng;
        UI_Tool.M_instance.RunJob();
        object[] before = names.Select(n => Output(n)).ToArray();
        Solution.Save();

        // Restarting with no arguments leaves 流程0 empty, so the modules come only from the saved
        // file.
        Program.Start(new string[0]);
        UI_Tool.M_instance.OpenSolution();
        // Outputs are not saved, so the values compared come from this second run.
        UI_Tool.M_instance.RunJob();

        Assert.Equal(AngleType.SenAng, ((LLIntersect)Cthread.FindJobByName("流程0").Tools[1]).angleType);
        Assert.Equal(before, names.Select(n => Output(n)));
        // With SenAng the result angle equals 第二边角(deg), compared to 5 decimals.
        Assert.Equal((double)before[4], Cthread.FindJobByName("流程0").ResultsDic["线线构建1"][0].Q_Angle, 5);
    }

    [Fact]
    public void DistanceLineToLine_MeasuresTheSegments()
    {
        Func<double, double, double, double, QLine> line = (x1, y1, x2, y2) => new QLine { 起点 = new XY(x1, y1), 终点 = new XY(x2, y2) };
        // The nearest points are the end (10,0) and the start (20,5): √(10²+5²) = √125.
        Assert.Equal(Math.Sqrt(125), LLIntersect.DistanceLineToLine(line(0, 0, 10, 0), line(20, 5, 30, 5)), 9);
        Assert.Equal(0, LLIntersect.DistanceLineToLine(line(0, 0, 10, 0), line(5, 0, 15, 0)), 9);
        Assert.Equal(0, LLIntersect.DistanceLineToLine(line(0, 0, 10, 10), line(0, 10, 10, 0)), 9);
        Assert.Equal(3, LLIntersect.DistanceLineToLine(line(0, 0, 10, 0), line(5, 3, 5, 8)), 9);
        // (13,4) lies past the end (10,0), so the distance is √(3²+4²) = 5.
        Assert.Equal(5, LLIntersect.DistancePointToSegment(new XY(13, 4), new XY(0, 0), new XY(10, 0)), 9);
    }
}
