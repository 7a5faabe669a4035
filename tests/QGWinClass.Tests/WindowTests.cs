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
            // Each test starts from a normal, topmost window, whatever the previous test left.
            Settle(() => app.Window.WindowState = FormWindowState.Normal, () => app.Window.WindowState == FormWindowState.Normal, "a normal window");
        }

        // the window manager may still be busy with earlier changes: ask again until it holds for a second
        private void Settle(System.Action ask, System.Func<bool> done, string what)
        {
            // held counts consecutive polls that see the state, and any miss resets it. On every
            // tenth miss, starting with the first, the change is asked for again in case the
            // window manager undid it.
            int polls = 0;
            int held = 0;
            AppFixture.WaitFor(() => app.Ui(() =>
            {
                held = done() ? held + 1 : 0;
                if (held == 0 && polls++ % 10 == 0)
                {
                    ask();
                }
                return held >= 10;
            }), what, 30000);
        }

        private void WaitForState(FormWindowState state)
        {
            AppFixture.WaitFor(() => app.Ui(() => app.Window.WindowState) == state, "the window " + state);
        }

        private void MoveCursor(Point point)
        {
            app.Ui(() => Cursor.Position = point);
            // Setting the cursor may not take effect at once.
            AppFixture.WaitFor(() => app.Ui(() => Cursor.Position) == point, "the cursor at " + point);
        }

        [Fact]
        public void WindowCallsDragMaximiseAndFloatTheWindow()
        {
            Settle(() => app.Window.Location = new Point(100, 100), () => app.Window.Location == new Point(100, 100), "the window moved");
            MoveCursor(new Point(150, 120));
            app.Ui(() => app.Window.DragStart());
            MoveCursor(new Point(210, 160));
            app.Ui(() => app.Window.Drag());
            app.Ui(() => app.Window.DragEnd());
            // The cursor moved by (60,40) from (150,120) to (210,160), so the window moves from
            // (100,100) to (160,140).
            AppFixture.WaitFor(() => app.Ui(() => app.Window.Location) == new Point(160, 140), "the window dragged");

            app.Ui(() => app.Window.maxWindow());
            WaitForState(FormWindowState.Maximized);
            // maxWindow toggles, so a second call restores the normal size.
            app.Ui(() => app.Window.maxWindow());
            WaitForState(FormWindowState.Normal);

            app.Ui(() => app.Window.miniWindow());
            FloatForm floatForm = AppFixture.OpenForm<FloatForm>(f => true);
            // OnClick is protected, so it is invoked through reflection.
            app.Ui(() => typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(floatForm, new object[] { System.EventArgs.Empty }));
            // Clicking the float restores the window maximised, even though it was normal before
            // it was minimised.
            WaitForState(FormWindowState.Maximized);
            AppFixture.WaitFor(() => !app.Ui(() => floatForm.Visible), "the float hidden");
        }
    }
}
