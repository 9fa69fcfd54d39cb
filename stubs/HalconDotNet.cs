// 替身：HALCON .NET 库的一个小型可用替代，只含 LLIntersect 调用的成员，并真实计算。不是 HALCON 本身。
// Stand-in: a small working replacement of the HALCON .NET calls that LLIntersect makes.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace HalconDotNet
{
    /// <summary>
    /// 数值元组
    /// </summary>
    public class HTuple
    {
        /// <summary>
        /// Holds doubles only, whereas a HALCON HTuple can also hold integers, strings and handles.
        /// </summary>
        internal readonly double[] D;

        public HTuple(params double[] values)
        {
            D = values;
        }

        public int Length => D.Length;

        public static implicit operator HTuple(double value) => new HTuple(value);

        // 取第一个值；空元组抛出异常
        public static explicit operator double(HTuple tuple) => tuple.D[0];

        public static explicit operator int(HTuple tuple) => (int)tuple.D[0];

        public static HTuple operator *(HTuple tuple, double factor) => new HTuple(tuple.D.Select(d => d * factor).ToArray());

        public HTuple TupleConcat(HTuple tuple) => new HTuple(D.Concat(tuple.D).ToArray());

        // 弧度转角度
        public HTuple TupleDeg() => this * (180 / Math.PI);
    }

    /// <summary>
    /// 图像占位（空白图像），XLD 的基类
    /// </summary>
    [Serializable]
    public class HObject
    {
    }

    public class HXLD : HObject
    {
        // 每条轮廓为一条折线：X 为列，Y 为行
        internal List<PointF[]> Contours = new List<PointF[]>();

        public HXLD()
        {
        }

        public HXLD(HObject obj)
        {
            Contours = ((HXLD)obj).Contours;
        }
    }

    public class HXLDCont : HXLD
    {
        public void GenContourPolygonXld(HTuple rows, HTuple cols)
        {
            Contours = new List<PointF[]> { rows.D.Select((row, i) => new PointF((float)cols.D[i], (float)row)).ToArray() };
        }

        // 每个点一个十字：两条长为 size 的线段，按 angle 旋转
        public void GenCrossContourXld(HTuple row, HTuple col, HTuple size, HTuple angle)
        {
            // Only the first size and angle apply to every cross; HALCON also accepts one size and
            // angle per point.
            double half = (double)size / 2;
            float c = (float)(half * Math.Cos((double)angle)), s = (float)(half * Math.Sin((double)angle));
            Contours = new List<PointF[]>();
            for (int i = 0; i < row.D.Length; i++)
            {
                float r = (float)row.D[i], k = (float)col.D[i];
                Contours.Add(new[] { new PointF(k - c, r + s), new PointF(k + c, r - s) });
                Contours.Add(new[] { new PointF(k - s, r - c), new PointF(k + s, r + c) });
            }
        }
    }

    public static class HOperatorSet
    {
        // 直线与水平方向的夹角（起点到终点，行向下时逆时针为正），弧度
        public static void AngleLx(HTuple row1, HTuple column1, HTuple row2, HTuple column2, out HTuple angle)
        {
            angle = Math.Atan2((double)row1 - (double)row2, (double)column2 - (double)column1);
        }

        // 直线 A 转到直线 B 的角度，范围 (-π, π]
        public static void AngleLl(HTuple rowA1, HTuple columnA1, HTuple rowA2, HTuple columnA2,
                                   HTuple rowB1, HTuple columnB1, HTuple rowB2, HTuple columnB2, out HTuple angle)
        {
            AngleLx(rowA1, columnA1, rowA2, columnA2, out HTuple angleA);
            AngleLx(rowB1, columnB1, rowB2, columnB2, out HTuple angleB);
            double d = (double)angleB - (double)angleA;
            angle = d > Math.PI ? d - 2 * Math.PI : d <= -Math.PI ? d + 2 * Math.PI : d;
        }

        // 两条无限长直线的交点；平行时行列为空，重合时 isOverlapping 为 1
        public static void IntersectionLines(HTuple rowA1, HTuple columnA1, HTuple rowA2, HTuple columnA2,
                                             HTuple rowB1, HTuple columnB1, HTuple rowB2, HTuple columnB2,
                                             out HTuple row, out HTuple column, out HTuple isOverlapping)
        {
            double ra = (double)rowA1, ca = (double)columnA1;
            double dra = (double)rowA2 - ra, dca = (double)columnA2 - ca;
            double drb = (double)rowB2 - (double)rowB1, dcb = (double)columnB2 - (double)columnB1;
            double wr = (double)rowB1 - ra, wc = (double)columnB1 - ca;
            double det = dra * dcb - dca * drb;
            if (det == 0)
            {
                row = new HTuple();
                column = new HTuple();
                isOverlapping = wr * dca - wc * dra == 0 ? 1 : 0;
                return;
            }
            double t = (wr * dcb - wc * drb) / det;
            row = ra + t * dra;
            column = ca + t * dca;
            isOverlapping = 0;
        }
    }
}
