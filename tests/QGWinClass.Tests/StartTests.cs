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
            Assert.Equal("200", SunVoteUtil.BaseType);
            string sdk = AppFixture.Log(LogType.SDK_LOG);
            Assert.Contains("WriteHDParam mode=34 value=1", sdk);
            Assert.Contains("WriteHDParam mode=19 value=0,2,0,0,0", sdk);
        }
    }
}
