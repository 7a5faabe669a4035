using System.Threading;
using QGWinClass.utils;
using Xunit;

namespace QGWinClass.Tests
{
    [Collection("app")]
    public class KeypadTests
    {
        private readonly AppFixture app;

        public KeypadTests(AppFixture app)
        {
            this.app = app;
        }

        [Fact]
        public void KeypadCheckSeesPressesOnlyWhileItRuns()
        {
            // The check mode is set synchronously, so it is asserted without waiting.
            app.Ui(() => app.Window.startZtDatiqiCheck());
            Assert.Equal(MyVoteType.CHECK_TYPE, SunVoteUtil.MyType);
            AppFixture.Press(5, "00C0FFEE", 1, "1,3.0");
            AppFixture.WaitFor(() => AppFixture.Log(LogType.SUNVOTE_LOG).Contains("DatiqiCallbackFunction===1,5,00C0FFEE"), "the press");
            app.Ui(() => app.Window.stopZtDatiqiCheck());
            Assert.Equal(MyVoteType.NORMAL, SunVoteUtil.MyType);
            AppFixture.Press(6, "00C0FFEF", 1, "1,3.0");
            // The SDK log proves the base heard the press. The pause then lets any callback appear
            // before its absence is asserted.
            AppFixture.WaitFor(() => AppFixture.Log(LogType.SDK_LOG).Contains("Key 6 00C0FFEF"), "the base to hear the press");
            Thread.Sleep(200);
            Assert.DoesNotContain("00C0FFEF", AppFixture.Log(LogType.SUNVOTE_LOG));
        }

        [Fact]
        public void QuickMatchCountsEachKeypadOnceOnBase200Only()
        {
            app.UseBase("101");
            app.Ui(() => app.Window.startKeyPadMatch());
            // Base 101 refuses quick match with a tip, and the mode stays unchanged.
            app.Press(AppFixture.TipDialog("您的基站不支持快速配对"));
            Assert.NotEqual(MyVoteType.KEYPAD_MATCH, SunVoteUtil.MyType);

            app.UseBase("200");
            app.Ui(() => app.Window.startKeyPadMatch());
            Assert.Equal(MyVoteType.KEYPAD_MATCH, SunVoteUtil.MyType);
            AppFixture.Press(7, "00BEEF01", 1, "1,3.0");
            AppFixture.Press(7, "00BEEF01", 1, "1,3.0");
            AppFixture.Press(8, "00BEEF02", 1, "1,3.0");
            // Waiting for the last keypad's callback lets the two earlier presses be handled
            // first. The repeated 00BEEF01 press counts once, so there are 2 entries.
            AppFixture.WaitFor(() => AppFixture.Count(LogType.SUNVOTE_LOG, "DatiqiCallbackFunction===1,8,00BEEF02") == 1, "the presses");
            Assert.Equal(2, app.Ui(() => app.Field<System.Collections.ArrayList>("KeyPadMatchList").Count));
            app.Ui(() => app.Window.stopKeyPadMatch());
            // Stopping the match empties the list.
            Assert.Empty(app.Field<System.Collections.ArrayList>("KeyPadMatchList"));
        }
    }
}
