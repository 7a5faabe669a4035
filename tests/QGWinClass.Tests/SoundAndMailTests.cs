using System.Collections.Generic;
using QGWinClass.http.httpentity;
using QGWinClass.utils;
using Xunit;

namespace QGWinClass.Tests
{
    [Collection("app")]
    public class SoundAndMailTests
    {
        private readonly AppFixture app;

        public SoundAndMailTests(AppFixture app)
        {
            this.app = app;
        }

        [Fact]
        public void UploadLogMailsTheLogFilesFromTheServersMailbox()
        {
            app.Ui(() => app.Window.uploadLog("note"));
            // The mail carries the note, then "__tvcode=", then this client's id.
            AppFixture.WaitFor(() => AppFixture.StandInOutput("smtp").Contains("note__tvcode=" + GetMacClientIdUtil.getClientId()), "the mail");
            string mail = AppFixture.StandInOutput("smtp");
            Assert.Contains("From: qgwinclass-log@mail.example", mail);
            Assert.Contains("To: qgwinclass-dev@mail.example", mail);
            Assert.Contains("HTTP_LOG_", mail);
        }

        [Fact]
        public void EventResultAudioPlaysInOrderOnlyWhenAskedFor()
        {
            EventResultEntity result = new EventResultEntity();
            result.Actionresultaudio = new List<string> { "bgmfile/audio_game_guard_teacher_success.wav", "bgmfile/audio_game_guard_teacher_fail.wav" };
            result.Praiseaudio = new List<string> { "bgmfile/audio_dianmingkaishi.wav" };
            // Only the result audio is flagged. The praise audio, left unflagged, must stay
            // silent, as the last assertion checks.
            result.Actionresultusetts = 1;
            new EventVoice().execEventPraiseVoice(result);
            new EventVoice().execEventResultVoice(result);
            AppFixture.WaitFor(() => AppFixture.Log(LogType.MP3_LOG).Contains("play==0==bgmfile/audio_game_guard_teacher_fail.wav"), "the second sound");
            string log = AppFixture.Log(LogType.MP3_LOG);
            // The result sounds play in list order.
            Assert.True(log.IndexOf("play==0==bgmfile/audio_game_guard_teacher_success.wav") < log.IndexOf("play==0==bgmfile/audio_game_guard_teacher_fail.wav"));
            Assert.DoesNotContain("audio_dianmingkaishi.wav", log);
        }
    }
}
