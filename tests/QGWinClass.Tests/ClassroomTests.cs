using System;
using System.Reflection;
using System.Threading;
using Newtonsoft.Json.Linq;
using QGWinClass.entity;
using QGWinClass.mqtt;
using QGWinClass.utils;
using uPLibrary.Networking.M2Mqtt;
using Xunit;

namespace QGWinClass.Tests
{
    /// <summary>
    /// The tests in this collection run one at a time and share one running app. Static state such
    /// as SunVoteUtil.MyType and the logs carries over from one test to the next.
    /// </summary>
    [Collection("app")]
    public class ClassroomTests : IDisposable
    {
        private readonly AppFixture app;

        public ClassroomTests(AppFixture app)
        {
            this.app = app;
        }

        /// <summary>
        /// xUnit disposes each test's instance after the test. Leaving here means the next test in
        /// the collection starts outside any classroom, whether this one passed or failed.
        /// </summary>
        public void Dispose()
        {
            app.LeaveClassroom();
        }

        [Fact]
        public void RollCallSignsInBoundKeypadsAndSpeaksTheResult()
        {
            app.UseBase("101");
            app.EnterClassroom();
            String start = "{\"liveaction\":\"event_startcallname\",\"classroomid\":301,\"kejianid\":\"k7\",\"shijianid\":\"s7\"}";
            AppFixture.Publish(start);
            // Events arrive over MQTT on another thread, so the mode change is waited for and not
            // asserted.
            AppFixture.WaitFor(() => SunVoteUtil.MyType == MyVoteType.DIANMING_TYPE, "roll call mode");

            AppFixture.Press(1, AppFixture.Student1Sn, 1, "1");
            // Each sign-in is waited for before the next press. Otherwise the two keypads could
            // reach the server in either order, and the first/last flags would be unpredictable.
            AppFixture.WaitFor(() => AppFixture.Log(LogType.HTTP_LOG).Contains("\"istop\":1"), "the first sign-in");
            AppFixture.Press(2, AppFixture.Student2Sn, 1, "1");
            AppFixture.WaitFor(() => AppFixture.Log(LogType.HTTP_LOG).Contains("\"istop\":0"), "the last sign-in");
            AppFixture.Press(3, "FFFF0001", 1, "1");
            AppFixture.WaitFor(() => AppFixture.Log(LogType.HTTP_LOG).Contains("\"code\":10001"), "the unknown keypad refused");
            Assert.Contains("api_execdianming.php", AppFixture.Log(LogType.HTTP_LOG));
            Assert.Contains("sn=" + AppFixture.Student2Sn, AppFixture.Log(LogType.HTTP_LOG));

            AppFixture.Publish(start.Replace("startcallname", "endcallname"));
            AppFixture.WaitFor(() => AppFixture.Log(LogType.MP3_LOG).Contains(Uri.EscapeDataString("表扬张小明最先签到")), "the praise spoken");
            // The keypad that was refused does not count, so 2 signed in out of 2 bound students.
            Assert.Contains(Uri.EscapeDataString("本次点名2人签到，共2人"), AppFixture.Log(LogType.MP3_LOG));
            Assert.Equal(MyVoteType.NORMAL, SunVoteUtil.MyType);

            // the same event again is dropped
            AppFixture.Publish(start);
            // A dropped event leaves nothing to wait for. The pause gives it time to arrive and be
            // ignored before the mode is checked.
            Thread.Sleep(1500);
            Assert.Equal(MyVoteType.NORMAL, SunVoteUtil.MyType);
        }

        /// <summary>
        /// more is pasted raw after the last field, so it must start with a comma, e.g.
        /// ",\"examtype\":1". classroomid is always 301.
        /// </summary>
        private static String Event(String liveaction, String kejianid, String shijianid, String more = "")
        {
            return "{\"liveaction\":\"" + liveaction + "\",\"classroomid\":301,\"kejianid\":\"" + kejianid + "\",\"shijianid\":\"" + shijianid + "\"" + more + "}";
        }

        private static void WaitForHttp(String text, String what)
        {
            AppFixture.WaitFor(() => AppFixture.Log(LogType.HTTP_LOG).Contains(text), what);
        }

        private static void WaitForSound(String path)
        {
            // Matching the play prefix proves the sound was played, not just mentioned in the log.
            AppFixture.WaitFor(() => AppFixture.Log(LogType.MP3_LOG).Contains("play==0==" + path), path);
        }

        [Fact]
        public void QuestionPraisesTheFirstRightAnswer()
        {
            app.UseBase("101");
            app.EnterClassroom();
            AppFixture.Publish(Event("event_startsuitangtiwen", "k8", "s8", ",\"sjresultrule\":\"B\""));
            AppFixture.WaitFor(() => SunVoteUtil.MyType == MyVoteType.TIWEN_TYPE, "question mode");
            // the server out of reach: the answer is posted three times in all
            int posts = AppFixture.Count(LogType.HTTP_LOG, "api_exectiwen.php");
            AppFixture.ServerOutOfReach(() =>
            {
                AppFixture.Press(1, AppFixture.Student1Sn, 1, "C");
                AppFixture.WaitFor(() => AppFixture.Count(LogType.HTTP_LOG, "api_exectiwen.php") == posts + 3, "the answer posted again");
            });
            // With sjresultrule B, the first keypad's answers C and A are both wrong. The praise
            // therefore goes to the second keypad even though it answered last.
            AppFixture.Press(1, AppFixture.Student1Sn, 1, "A");
            WaitForHttp("\"islast\":0", "the first answer");
            AppFixture.Press(2, AppFixture.Student2Sn, 1, "B");
            WaitForHttp("\"islast\":1", "the last answer");
            AppFixture.Publish(Event("event_endsuitangtiwen", "k8", "s8"));
            WaitForSound("http://127.0.0.1:8080/tts.php?text=" + Uri.EscapeDataString("表扬李小红最先答对"));
            // The kejianid and shijianid of the ended question stay in the window's class info.
            JObject classInfo = JObject.Parse(app.Ui(() => app.Window.getClassInfoParams()));
            Assert.Equal("k8", (String)classInfo["kejianid"]);
            Assert.Equal("s8", (String)classInfo["shijianid"]);
        }

        [Fact]
        public void RedPacketGoesOnceToEachStudentWithItsSounds()
        {
            app.UseBase("101");
            app.EnterClassroom();
            AppFixture.Publish(Event("event_starthongbao", "k9", "s9"));
            WaitForSound("bgmfile/audio_red_packet_prepare.mp3");
            // The event only plays the prepare sound. The mode changes when the window sends the
            // red packet to the keypads, so it is asserted straight after this call.
            app.Ui(() => app.Window.startHongbaoMstToKeyPad());
            Assert.Equal(MyVoteType.HONGBAO_TYPE, SunVoteUtil.MyType);
            AppFixture.Press(1, AppFixture.Student1Sn, 1, "1");
            WaitForSound("bgmfile/audio_red_packet_get.mp3");
            // A second grab from the same keypad still reaches the server, but it must not play
            // the get sound again.
            AppFixture.Press(1, AppFixture.Student1Sn, 1, "1");
            WaitForHttp("\"isget\":1", "the second grab");
            AppFixture.Publish(Event("event_endhongbao", "k9", "s9"));
            WaitForSound("bgmfile/audio_red_packet_ranking.mp3");
            Assert.Equal(1, AppFixture.Count(LogType.MP3_LOG, "audio_red_packet_get.mp3"));
        }

        [Fact]
        public void ExamOnBase200CollectsEachAnswerAndSubmitsOn101()
        {
            app.UseBase("200");
            // Only the first student is bound, so the unbound keypad's answer must never be
            // posted.
            app.EnterClassroom(AppFixture.Student1Sn);
            AppFixture.Publish(Event("event_startexam", "k10", "s10", ",\"examtype\":1,\"needanswercount\":2"));
            AppFixture.WaitFor(() => SunVoteUtil.MyType == MyVoteType.EXAM_TYPE, "exam mode");
            AppFixture.Press(4, "00DDDDDD", 1, "1:A,3.0");
            AppFixture.Press(1, AppFixture.Student1Sn, 1, "1:A,3.0");
            WaitForHttp("\"answered\":1", "the first answer");
            AppFixture.Press(1, AppFixture.Student1Sn, 1, "2:B,3.0");
            // Question 101 with an empty answer is the submit press that sends the answers
            // collected so far.
            AppFixture.Press(1, AppFixture.Student1Sn, 1, "101:,3.0");
            WaitForHttp("\"isfinishpostexam\":1", "the submitted answers");
            Assert.DoesNotContain("00DDDDDD", AppFixture.Log(LogType.HTTP_LOG));
            AppFixture.Publish(Event("event_endexam", "k10", "s10", ",\"examtype\":1"));
            WaitForSound("bgmfile/audio_bgm.wav");
        }

        [Fact]
        public void GuardTeacherGameCountsEachStudentsAttacks()
        {
            app.UseBase("200");
            app.EnterClassroom(AppFixture.Student1Sn, AppFixture.Student2Sn);
            AppFixture.Publish(Event("event_startbwls", "k11", "s11", ",\"onceblood\":5,\"maxtimes\":2,\"mode\":1"));
            AppFixture.WaitFor(() => SunVoteUtil.MyType == MyVoteType.GUARD_TEACHER_TYPE, "game mode");
            app.Ui(() => app.Window.playGuardTeacherMusic(-1));
            WaitForSound("bgmfile/audio_game_guard_teacher_start321.mp3");
            for (int i = 0; i < 4; i++)
            {
                AppFixture.Press(1, AppFixture.Student1Sn, 1, "1,3.0");
            }
            AppFixture.WaitFor(() => app.Ui(() => app.Field<GuardTeacherDataEntity>("guardTeacherData").MonsterHasBlood) == 0, "the monster beaten");
            // The late attack adds no blood. A rise in its callback count is the only proof that
            // it arrived.
            int late = AppFixture.Count(LogType.SUNVOTE_LOG, "DatiqiCallbackFunction===1,2," + AppFixture.Student2Sn);
            AppFixture.Press(2, AppFixture.Student2Sn, 1, "1,3.0");
            AppFixture.WaitFor(() => AppFixture.Count(LogType.SUNVOTE_LOG, "DatiqiCallbackFunction===1,2," + AppFixture.Student2Sn) > late, "the attack too late");
            app.Ui(() => app.Window.playGuardTeacherAttackMusic(true));
            WaitForSound("bgmfile/audio_game_guard_teacher_attacked.mp3");

            JObject post = JObject.Parse(app.Ui(() => app.Window.getGuardTeacherPostData()));
            Assert.Equal("k11", (String)post["kejianid"]);
            double blood = 0;
            foreach (JObject attacker in post["data"])
            {
                blood += (double)attacker["bloodnum"];
            }
            // 20 blood for two students: four attacks of 5 or 6 take it all, the late one none
            Assert.Equal(20, blood);
            Assert.Equal(AppFixture.Student1Sn, (String)post["data"][0]["sn"]);
        }

        [Fact]
        public void LeavingTheClassroomStopsItsEvents()
        {
            app.UseBase("101");
            app.EnterClassroom();
            // The exit is waited for first, so the roll call below is published only after the
            // exit has been handled.
            AppFixture.Publish(Event("event_exitclassroom", "k12", "s12"));
            AppFixture.WaitFor(() => AppFixture.Log(LogType.MQTT_LOG).Contains(":event_exitclassroom"), "the exit event");
            AppFixture.Publish(Event("event_startcallname", "k12", "s12"));
            app.LeaveClassroom();
            Assert.False(MqttConfig.IsMqttConnectedAndRunning);
            Assert.Equal(MyVoteType.NORMAL, SunVoteUtil.MyType);
            Assert.DoesNotContain("\"k12\",\"shijianid\":\"s12\"", AppFixture.Log(LogType.SUNVOTE_LOG));
        }

        [Fact]
        public void MqttConnectsAgainAfterTheBrokerRestarts()
        {
            app.UseBase("101");
            app.EnterClassroom();
            // Only connections made after this count is taken show a reconnect.
            int connected = AppFixture.Count(LogType.MQTT_LOG, "连接MQTT 成功");
            AppFixture.StopBroker();
            AppFixture.WaitFor(() => !MqttConfig.IsMqttConnectedAndRunning, "MQTT down");
            // the reconnect on the closed connection fails, then the 5 s loop tries again
            AppFixture.WaitFor(() => AppFixture.Count(LogType.MQTT_LOG, "连接MQTT 失败") >= 2, "the retries");
            AppFixture.StartBroker();
            AppFixture.WaitFor(() => AppFixture.Count(LogType.MQTT_LOG, "连接MQTT 成功") > connected, "MQTT connected again");
            AppFixture.Publish(Event("event_startcallname", "k13", "s13"));
            AppFixture.WaitFor(() => SunVoteUtil.MyType == MyVoteType.DIANMING_TYPE, "roll call mode");

            // a classroom left while the broker is down: the next one's events arrive
            AppFixture.StopBroker();
            AppFixture.WaitFor(() => !MqttConfig.IsMqttConnectedAndRunning, "MQTT down again");
            // The classroom is left while the connection is down, and the next one must still
            // subscribe.
            app.LeaveClassroom();
            AppFixture.StartBroker();
            app.EnterClassroom();
            AppFixture.Publish(Event("event_startcallname", "k16", "s16"));
            AppFixture.WaitFor(() => SunVoteUtil.MyType == MyVoteType.DIANMING_TYPE, "roll call mode in the next classroom");
        }

        [Fact]
        public void WithoutNetworkALostBrokerShowsTheTipAndPollsOverHttpUntilMqttIsBack()
        {
            app.UseBase("101");
            // the teacher's event reaches the server before this client is in the classroom
            AppFixture.Publish(Event("event_startsuitangtiwen", "k14", "s14"));
            // The server must hold the event before this client joins, so that only the HTTP poll
            // can deliver it.
            AppFixture.WaitFor(() => AppFixture.StandInOutput("server").Contains("\"s14\""), "the server's event");
            app.EnterClassroom();
            int connected = AppFixture.Count(LogType.MQTT_LOG, "连接MQTT 成功");
            FormTipDialog tip;
            // The finally block brings the link and broker back even if the test fails, because
            // later tests share the app.
            AppFixture.SetLink("down");
            try
            {
                AppFixture.StopBroker();
                tip = AppFixture.TipDialog("MQTT连接异常，已断开连接！");
                AppFixture.WaitFor(() => SunVoteUtil.MyType == MyVoteType.TIWEN_TYPE, "the event over http");
                // fromHTTP in the MQTT log marks an event delivered by the poll.
                Assert.Contains("fromHTTP", AppFixture.Log(LogType.MQTT_LOG));
            }
            finally
            {
                AppFixture.SetLink("up");
                AppFixture.StartBroker();
            }
            AppFixture.WaitFor(() => AppFixture.Count(LogType.MQTT_LOG, "连接MQTT 成功") > connected, "MQTT connected again");
            AppFixture.WaitFor(() => !app.Ui(() => tip.Visible), "the tip hidden");
            // The private running flag shows that the HTTP poll stopped once MQTT was back.
            Assert.False((Boolean)typeof(GetClassRoomMqttMsgUtil).GetField("running", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(GetClassRoomMqttMsgUtil.getInstance()));
        }

        [Fact]
        public void KeypadNameWritesAreRetriedUntilTheKeypadAnswers()
        {
            app.UseBase("200");
            int connected = AppFixture.Count(LogType.MQTT_LOG, "连接MQTT 成功");
            // Binding students is what opens the MQTT connection here.
            app.Ui(() => app.Window.startBindStudents("7", AppFixture.ClassroomId, "k15"));
            AppFixture.WaitFor(() => AppFixture.Count(LogType.MQTT_LOG, "连接MQTT 成功") > connected, "MQTT connected");
            app.SeedBoundKeypad("00EEEEEE", "王小刚");
            app.Ui(() => app.Window.bindStudentsComplete(AppFixture.ClassroomId));

            // a keypad that is not lit answers FAIL: three quiet retries, then the dialog
            FormTipDialog dialog = AppFixture.TipDialog("请确保您的答题器处于点亮状态");
            // One write plus three retries.
            Assert.Equal(4, AppFixture.Count(LogType.SDK_LOG, "WriteKeypadParam sn=00EEEEEE mode=35 value=王小刚"));
            // Binding is still in progress while the dialog is open.
            Assert.True(app.Ui(() => app.Field<bool>("IsBindingStu")));
            AppFixture.Press(3, "00EEEEEE", 1, "1,3.0");
            AppFixture.WaitFor(() => AppFixture.Log(LogType.SDK_LOG).Contains("Key 3 00EEEEEE"), "the keypad lit");
            // Pressing the dialog writes once more, which the now-lit keypad accepts; that makes 5
            // writes in all.
            app.Press(dialog);
            AppFixture.WaitFor(() => !app.Ui(() => app.Field<bool>("IsBindingStu")), "the students bound");
            Assert.Equal(5, AppFixture.Count(LogType.SDK_LOG, "WriteKeypadParam sn=00EEEEEE mode=35 value=王小刚"));
        }
    }
}
