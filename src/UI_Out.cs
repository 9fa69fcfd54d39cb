/*
 * Bottom read-only box for colored messages; the latest one created is M_instance.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ZenviNo
{
    /// <summary>
    /// 输出窗口
    /// </summary>
    public class UI_Out : RichTextBox
    {
        public static UI_Out M_instance;

        public UI_Out()
        {
            M_instance = this;
            ReadOnly = true;
            Dock = DockStyle.Bottom;
            Height = 120;
        }

        public void Output(string text, Color color)
        {
            // Moving the caret to the end first makes the color apply only to the appended line.
            SelectionStart = TextLength;
            SelectionColor = color;
            AppendText(text + "\n");
        }

        public void OutputMsg(string text, Color color) => Output(text, color);
    }
}
