using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using QGWinClass.utils;
using Xunit;

namespace QGWinClass.Tests
{
    [Collection("app")]
    public class StartTests
    {
        private readonly AppFixture app;

        public StartTests(AppFixture app)
        {
            this.app = app;
        }

        [Fact]
        public void StartConnectsTheBaseAndAnswersItsParameters()
        {
            AppFixture.WaitFor(() => AppFixture.Log(LogType.SDK_LOG).Contains("WriteHDParam mode=37"), "the base parameters");
            Assert.True(SunVoteUtil.IsConnected);
            // The base reports 200 under mode 33.
            Assert.Contains("iMode=33   sInfo=200", AppFixture.Log(LogType.SUNVOTE_LOG));
            String sdk = AppFixture.Log(LogType.SDK_LOG);
            Assert.Contains("WriteHDParam mode=34 value=1", sdk);
            Assert.Contains("WriteHDParam mode=19 value=0,2,0,0,0", sdk);
            using (RegistryKey emulation = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION"))
            {
                // 11001 in FEATURE_BROWSER_EMULATION makes the embedded WebBrowser control render
                // in IE11 edge mode for this executable.
                Assert.Equal(11001, emulation.GetValue(Path.GetFileName(Application.ExecutablePath)));
            }
        }

        [Fact]
        public void MissingBaseShowsTheBaseErrorDialog()
        {
            // With this variable set, connecting finds no base. The finally block clears it so
            // that the reconnect below and later tests find the base again.
            Environment.SetEnvironmentVariable("SUNVOTE_NO_BASE", "1");
            try
            {
                app.Ui(() => app.Window.connectSunVote());
                FormTipDialog dialog = AppFixture.TipDialog("基站连接异常，请检查您的基站是否正常！");
                Assert.False(SunVoteUtil.IsConnected);
                app.Press(dialog);
                Assert.True(dialog.IsDisposed);
                Assert.False(app.Ui(() => app.Window.sunVoteIsConnected()));
                // Asking for the state while disconnected shows a second tip, which must be closed
                // too.
                app.Press(AppFixture.TipDialog("您的基站连接状态异常，请检查基站连接！"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("SUNVOTE_NO_BASE", null);
            }
            // Later tests in the collection expect a connected base.
            app.Ui(() => app.Window.connectSunVote());
            AppFixture.WaitFor(() => SunVoteUtil.IsConnected, "the base connected again");
        }

        [Fact]
        public void EnvironmentCheckAsksTheServerThroughTheProxy()
        {
            // the page's evnNetConnectResult is not here: the call ends at it
            Exception pageMissing = Record.Exception(() => app.Ui(() => app.Window.startEvnCheck()));
            // GetBaseException reaches the innermost exception, whatever wrapped it on the way
            // back from the UI thread.
            Assert.IsType<NullReferenceException>(pageMissing.GetBaseException());
            // The absolute URL in the request line shows that the request was sent through the
            // proxy.
            AppFixture.WaitFor(() => AppFixture.StandInOutput("server").Contains("GET http://api.dualclass.example/dualteachersys/winsys/checknetconnect.php"), "the network check");
            // the server out of reach: the check still ends at the page's result
            AppFixture.ServerOutOfReach(() => pageMissing = Record.Exception(() => app.Ui(() => app.Window.startEvnCheck())));
            Assert.IsType<NullReferenceException>(pageMissing.GetBaseException());
        }
    }
}
