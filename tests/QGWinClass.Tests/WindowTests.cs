using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace QGWinClass.Tests
{
    [Collection("app")]
    public class WindowTests
    {
        private readonly AppFixture app;

        public WindowTests(AppFixture app)
        {
            this.app = app;
            // a normal window on top, as WebMain_Load leaves it (the window manager keeps no other state apart)
            app.Ui(() => app.Window.TopMost = true);
            int polls = 0;
            // the window manager may still be busy with the last change: ask again now and then
            AppFixture.WaitFor(() => app.Ui(() =>
            {
                if (polls++ % 10 == 0)
                {
                    app.Window.WindowState = FormWindowState.Normal;
                }
                return app.Window.WindowState == FormWindowState.Normal;
            }), "a normal window");
        }

        private void WaitForState(FormWindowState state)
        {
            AppFixture.WaitFor(() => app.Ui(() => app.Window.WindowState) == state, "the window " + state);
        }

        [Fact]
        public void MinimisedWindowFloatsAndTheFloatBringsItBack()
        {
            app.Ui(() => app.Window.maxWindow());
            WaitForState(FormWindowState.Maximized);
            app.Ui(() => app.Window.maxWindow());
            WaitForState(FormWindowState.Normal);

            app.Ui(() => app.Window.miniWindow());
            FloatForm floatForm = AppFixture.OpenForm<FloatForm>(f => true);
            app.Ui(() => typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(floatForm, new object[] { System.EventArgs.Empty }));
            WaitForState(FormWindowState.Maximized);
            AppFixture.WaitFor(() => !app.Ui(() => floatForm.Visible), "the float hidden");
        }

        [Fact]
        public void DragMovesTheWindowWithTheCursor()
        {
            app.Ui(() => app.Window.Location = new Point(100, 100));
            AppFixture.WaitFor(() => app.Ui(() => app.Window.Location) == new Point(100, 100), "the window moved");
            app.Ui(() => Cursor.Position = new Point(150, 120));
            app.Ui(() => app.Window.DragStart());
            app.Ui(() => Cursor.Position = new Point(210, 160));
            app.Ui(() => app.Window.Drag());
            app.Ui(() => app.Window.DragEnd());
            AppFixture.WaitFor(() => app.Ui(() => app.Window.Location) == new Point(160, 140), "the window dragged");
        }
    }
}
