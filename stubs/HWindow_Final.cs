// 替身：HALCON 图像窗口控件的简单替代（渲染器不在此重建）。显示空白图像，并按颜色画出给定的 XLD 轮廓。
// Stand-in: a plain replacement of the HALCON image window control.
using HalconDotNet;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ZenviNo
{
    public class HWindow_Final : Control
    {
        internal readonly List<KeyValuePair<HXLD, Color>> Drawn = new List<KeyValuePair<HXLD, Color>>();

        public HWindow_Final()
        {
            BackColor = Color.Black;
            DoubleBuffered = true;
        }

        // 显示新图像（空白占位），清除已画内容
        public void HobjectToHimage(HObject image)
        {
            BackColor = Color.Gray;
            Drawn.Clear();
            Invalidate();
        }

        public void DispObj(HObject obj, string color)
        {
            // Only XLD objects draw here; any other HObject fails the cast, while a HALCON window
            // also shows images and regions.
            Drawn.Add(new KeyValuePair<HXLD, Color>((HXLD)obj, Color.FromName(color)));
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            foreach (var obj in Drawn)
            {
                using (var pen = new Pen(obj.Value, 2))
                {
                    foreach (PointF[] contour in obj.Key.Contours)
                    {
                        e.Graphics.DrawLines(pen, contour);
                    }
                }
            }
        }
    }
}
