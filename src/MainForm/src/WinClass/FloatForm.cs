using System;
using System.Drawing;
using System.Windows.Forms;

namespace QGWinClass
{
    /// <summary>
    /// 主窗口最小化时悬浮在桌面上的小窗口，点击后恢复主窗口
    /// </summary>
    public class FloatForm : Form
    {
        private WebMain webMain;

        public FloatForm(WebMain webMain)
        {
            this.webMain = webMain;
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            TopMost = true;
            BackColor = Color.SteelBlue;
            StartPosition = FormStartPosition.Manual;
            Size = new Size(64, 64);
            Location = new Point(Screen.PrimaryScreen.WorkingArea.Right - 100, Screen.PrimaryScreen.WorkingArea.Height / 2);
            Click += floatForm_Click;
        }

        private void floatForm_Click(object sender, EventArgs e)
        {
            webMain.onlyMaxOfWindow();
            webMain.Activate();
        }
    }
}
