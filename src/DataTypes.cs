/*
 * Points, lines and per-module results, plus the enums whose member names outputs store as type
 * strings.
 */
using System;

namespace ZenviNo
{
    [Serializable]
    public class XY
    {
        public double X { get; set; }
        public double Y { get; set; }

        public XY()
        {
        }

        public XY(double x, double y)
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// Combined with GetDistance this gives the distance between two points, e.g. (13,4) -
        /// (10,0) = (3,4), length 5.
        /// </summary>
        public static XY operator -(XY a, XY b) => new XY(a.X - b.X, a.Y - b.Y);

        // 向量长度
        public double GetDistance => Math.Sqrt(X * X + Y * Y);
    }

    public class XYU
    {
        public XY Point { get; } = new XY();
        public double U { get; set; }
    }

    [Serializable]
    public class QLine
    {
        public XY 起点 { get; set; }
        public XY 终点 { get; set; }
    }

    /// <summary>
    /// 流程中每个模块的结果
    /// </summary>
    public class CommonResult
    {
        public int ProjectId { get; set; }
        public string Tooltype { get; set; }
        public double Q_ROW { get; set; }
        public double Q_COL { get; set; }
        public double Q_Angle { get; set; }
    }

    public enum AngleType { FistAng, SenAng, LLAng }

    /// <summary>
    /// Outputs store these names through ToString, so renaming a member stops existing outputs from
    /// matching.
    /// </summary>
    public enum DataType { Image, Line, XLD, Double, PosXY, Bool }
}
