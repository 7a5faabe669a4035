using System;
using System.Drawing;
using System.Windows.Forms;

namespace QGWinClass
{
    /// <summary>
    /// 提示框：一条提示信息和一个按钮，按钮执行setAction设置的动作，没有动作时关闭提示框
    /// </summary>
    public class FormTipDialog : Form
    {
        private Label tipLabel;
        private Button actionButton;
        private Action action;
        private Boolean canClose = true;

        //false：关闭时只隐藏，以便再次显示
        public Boolean CanClose
        {
            get { return canClose; }
            set { canClose = value; }
        }

        public FormTipDialog(Form owner, String title, String message, String buttonText, Boolean showClose, Boolean topMost)
        {
            tipLabel = new Label();
            tipLabel.Text = message;
            tipLabel.TextAlign = ContentAlignment.MiddleCenter;
            tipLabel.Dock = DockStyle.Fill;
            actionButton = new Button();
            actionButton.Text = buttonText;
            actionButton.Dock = DockStyle.Bottom;
            actionButton.Height = 36;
            actionButton.Click += actionButton_Click;
            Controls.Add(tipLabel);
            Controls.Add(actionButton);

            Owner = owner;
            Text = title;
            ControlBox = showClose;
            TopMost = topMost;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(360, 180);
        }

        public void setTipMessage(String message)
        {
            tipLabel.Text = message;
        }

        public void setAction(Action action)
        {
            this.action = action;
        }

        private void actionButton_Click(object sender, EventArgs e)
        {
            if (action != null)
            {
                action.Invoke();
                return;
            }
            Close();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            if (!canClose && e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
        }
    }
}
