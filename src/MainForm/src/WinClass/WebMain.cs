/*
 * Hosts the class-session web pages in a full-window WebBrowser and connects them to two event
 * sources: classroom actions that arrive over MQTT or an HTTP status poll, and keypad presses that
 * the SunVote base-station SDK reports through callbacks. Pages call this form's public methods
 * through ObjectForScripting. The C# side drives the pages back through Document.InvokeScript.
 * dispatchMsg drops repeated actions per kejianid, records the current kejianid, shijianid and
 * examtype, forwards the action to the base station and then navigates or scripts the page. Keypad
 * callbacks are moved onto the UI thread with Invoke and routed by SunVoteUtil.MyType to binding,
 * checking, matching or in-class handlers, which post results over HTTP. Binding runs as
 * startBindStudents, then bindStudentsComplete, then writeNextName repeated per keypad, then
 * writeNameOk, and only after writeNameOk succeeds are classroom actions other than exit handled.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using QGWinClass.entity;
using QGWinClass.http;
using QGWinClass.http.httpentity;
using QGWinClass.mqtt;
using QGWinClass.utils;
using static QGWinClass.utils.SunVoteDll;

namespace QGWinClass
{
    /// <summary>
    /// ComVisible is needed because the form is assigned to WebBrowser.ObjectForScripting, and page
    /// script can only call members of a COM-visible object.
    /// </summary>
    [ComVisibleAttribute(true)]
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    public class WebMain : Form
    {
        /// <summary>
        /// "0" marks that no event id is known yet; the end-event handlers and keypad handlers
        /// compare against "0" and skip their HTTP posts while it is still set.
        /// </summary>
        private string runshijianid = "0";
        /// <summary>
        /// Overwritten with the kejianid of every dispatched message, including exit, and used as
        /// the LiveActionMap key when the base reconnects.
        /// </summary>
        private string runkejianid = "0";
        /// <summary>
        /// Kept as a string because it goes straight into URLs, JSON and post parameters;
        /// dispatchMsg converts the numeric Examtype with Convert.ToString.
        /// </summary>
        private string runexamtype = "0";

        /// <summary>
        /// Keypad SN to SunVoteItemDeviceInfo for keypads bound in this session; entries are only
        /// added for base type "200", and the count also sizes the guard-teacher monster.
        /// </summary>
        private Hashtable SnStuMap = new Hashtable();
        /// <summary>
        /// Queue of devices whose name still has to be written to the keypad; index 0 is the write
        /// in progress and is removed only after its result arrives.
        /// </summary>
        private ArrayList SnStuList = new ArrayList();
        /// <summary>
        /// SNs already reported during quick matching, so each keypad triggers matchSuccess once
        /// per match session.
        /// </summary>
        private ArrayList KeyPadMatchList = new ArrayList();

        /// <summary>
        /// Created in WebMain_Load with CanClose false, then reused for every MQTT error message by
        /// showing and hiding it.
        /// </summary>
        private FormTipDialog mqttTipDialog;

        /// <summary>
        /// Created lazily the first time the window is minimized and reused afterwards.
        /// </summary>
        private FloatForm floatForm;

        /// <summary>
        /// Cursor offset from the form's top-left corner, captured by DragStart and applied by
        /// Drag.
        /// </summary>
        private int px = 0;
        private int py = 0;

        /// <summary>
        /// Per keypad SN, a Hashtable of question number to answer, used only on base type "200" to
        /// collect answers until a submit press arrives.
        /// </summary>
        private Hashtable StuExamMap = new Hashtable();
        /// <summary>
        /// Null until the question result page has been shown; endTiwenEvent uses its ShowTime to
        /// compute how long the result must stay visible.
        /// </summary>
        private SuitangtiwenResult suitangtiwenResult = null;

        /// <summary>
        /// One player is shared by every looping and one-shot wav, so any Stop call also ends
        /// whatever background loop is running.
        /// </summary>
        private System.Media.SoundPlayer spplayer = new System.Media.SoundPlayer();

        /// <summary>
        /// Gates dispatchMsg entirely; set by startBindStudents and cleared by destoryMqtt and
        /// finishClassRoom.
        /// </summary>
        private bool IsInClassroom = false;
        /// <summary>
        /// While true, dispatchMsg drops every action except exit, and does not record it either.
        /// </summary>
        private bool IsBindingStu = false;

        /// <summary>
        /// Number of questions in the running exam, taken from Needanswercount and used to build
        /// blank answer sets.
        /// </summary>
        private int ExamItemNum = 0;

        /// <summary>
        /// kejianid to ArrayList of MqttMsgEntity already handled, used to drop repeats and, on
        /// base reconnect, to replay the last action to the keypads.
        /// </summary>
        private Hashtable LiveActionMap = new Hashtable();

        /// <summary>
        /// State of the running guard-teacher game; cleared only by getGuardTeacherPostData.
        /// </summary>
        private GuardTeacherDataEntity guardTeacherData = null;

        /// <summary>
        /// These delegate fields are what InitSunVote receives; because delegates are immutable,
        /// the handlers must be combined into them before that call.
        /// </summary>
        private ConnectEventCallbackDelegate connectEventCallback;
        private KeyEventCallbackDelegate keyEventCallback;

        private KeypadParamCallBack keypadParamCallBack;
        private HDParamEventCallbackDelegate hDParamEventCallbackDelegate;
        private LogEventCallbackDelegate logEventCallbackDelegate;

        private System.ComponentModel.IContainer components = null;
        private WebBrowser webBrowser1;

        /// <summary>
        /// Builds the browser, registers this form with the HTTP message poller, opens the course
        /// list page and hands the SDK handlers to SunVoteUtil.
        /// </summary>
        public WebMain()
        {
            InitializeComponent();

            // Lets page script call the public methods of this form.
            webBrowser1.ObjectForScripting = this;
            webBrowser1.IsWebBrowserContextMenuEnabled = false;
            webBrowser1.WebBrowserShortcutsEnabled = false;
            // dispatchMsg also handles messages fetched by the poller, which
            // mqttConnectStatusCallback starts when MQTT is down.
            GetClassRoomMqttMsgUtil.getInstance().setAction(this.dispatchMsg);
            GetClassRoomMqttMsgUtil.getInstance().setWebMain(this);

            // Applied before the first Navigate so the browser setting is already in place for the
            // first page.
            SetWebBrowserFeaturesUtil.SetWebBrowserFeatures(11);
            webBrowser1.Navigate(new Uri("https://api.dualclass.example/dualteachersys/winsys/winkechenglist.php?version=" + getAppVersion()));
            // The handlers are combined into the fields here because InitSunVote below receives
            // the delegate values as they are at that moment.
            connectEventCallback += SunVoteConnectCallback;
            keyEventCallback += DatiqiCallbackFunction;
            hDParamEventCallbackDelegate += HDParamEventCallback;
            keypadParamCallBack += MyKeypadParamCallBack;
            logEventCallbackDelegate += LogEventCallback;
            SunVoteUtil.InitSunVote(connectEventCallback, keyEventCallback, keypadParamCallBack, hDParamEventCallbackDelegate, logEventCallbackDelegate);
        }

        /// <summary>
        /// Minimizing swaps the main window for the small FloatForm; any other window state hides
        /// it again.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            if (this.WindowState == FormWindowState.Minimized)
            {
                if (floatForm == null)
                {
                    floatForm = new FloatForm(this);
                }
                if (!floatForm.Visible)
                {
                    floatForm.Show();
                }
            }
            else
            {
                if (floatForm != null)
                {
                    floatForm.Hide();
                }
            }
        }

        /// <summary>
        /// Closes the tip dialog, stops MQTT intake and unhooks the SDK handlers; any exception is
        /// only logged so the form still closes.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            LogUtil.Log(LogType.NORMAL_LOG, "========== come in the method OnFormClosing");
            try
            {
                Console.WriteLine("THIS IS METHOD OnFormClosing");
                if (mqttTipDialog != null)
                {
                    mqttTipDialog.Close();
                }
                destoryMqtt();
                destorySunvote();
            }
            catch (System.Exception ex)
            {
                LogUtil.Log(LogType.NORMAL_LOG, "==========  OnFormClosing" + ex.Message);
            }
        }
        /// <summary>
        /// Removes each handler from its field, undoing the combinations made in the constructor.
        /// </summary>
        private void destorySunvote()
        {
            connectEventCallback -= SunVoteConnectCallback;
            keyEventCallback -= DatiqiCallbackFunction;
            hDParamEventCallbackDelegate -= HDParamEventCallback;
            keypadParamCallBack -= MyKeypadParamCallBack;
            logEventCallbackDelegate -= LogEventCallback;
        }
        /// <summary>
        /// IsInClassroom is cleared first, so messages that arrive while the poller stops are
        /// dropped by dispatchMsg.
        /// </summary>
        private void destoryMqtt()
        {
            IsInClassroom = false;
            GetClassRoomMqttMsgUtil.getInstance().stop();
        }
        /// <summary>
        /// The MQTT tip dialog is built here and not in the constructor so it can take this form as
        /// owner; the base connection starts last, and its result arrives in
        /// SunVoteConnectCallback.
        /// </summary>
        private void WebMain_Load(object sender, EventArgs e)
        {
            mqttTipDialog = new FormTipDialog(this, "MQTT异常", "", "确定", false, true);
            mqttTipDialog.ShowInTaskbar = false;
            mqttTipDialog.CanClose = false;
            TopMost = true;

            connectSunVote();
        }
        /// <summary>
        /// Entry point for the MQTT thread; the "MQTT" tag only shows up in the log line.
        /// </summary>
        private void msgReceived(MqttMsgEntity msgEntity)
        {
            dispatchMsg(msgEntity, "MQTT");
        }

        /// <summary>
        /// Handles one classroom action. Drops it when not in a classroom, during binding, without
        /// kejianid, or when it repeats an action already recorded for the same kejianid. Exam
        /// actions repeat when Liveaction and Examtype match: two event_startexam with Examtype 1
        /// keep only the first, while Examtype 2 after 1 is kept. Other actions repeat when
        /// Liveaction matches and both Shijianid values are non-empty and equal; if either is empty
        /// the message is kept. Kept messages are recorded, sent to the base, then acted on.
        /// </summary>
        private void dispatchMsg(MqttMsgEntity msgEntity, string from)
        {
            if (!IsInClassroom || msgEntity == null)
            {
                return;
            }
            lock (msgEntity.Liveaction)
            {
                LogUtil.Log(LogType.MQTT_LOG, $"COME IN THE METHOD dispatchMsg  from{from}=={Newtonsoft.Json.JsonConvert.SerializeObject(msgEntity)}");
                // Exit skips the binding check, the kejianid check and the repeat check, so it is
                // acted on whenever IsInClassroom is set.
                if (!msgEntity.Liveaction.Equals("event_exitclassroom"))
                {
                    if (IsBindingStu)
                    {
                        return;
                    }
                    if (string.IsNullOrEmpty(msgEntity.Kejianid))
                    {
                        return;
                    }
                    if (!LiveActionMap.ContainsKey(msgEntity.Kejianid))
                    {
                        LiveActionMap[msgEntity.Kejianid] = new ArrayList();
                    }
                    ArrayList liveactionList = LiveActionMap[msgEntity.Kejianid] as ArrayList;
                    // A null or non-MqttMsgEntity entry in the history makes the whole message be
                    // dropped, not just that entry skipped.
                    foreach (var item in liveactionList)
                    {
                        if (item == null)
                        {
                            return;
                        }
                        MqttMsgEntity tempMsg = item as MqttMsgEntity;
                        if (tempMsg == null)
                        {
                            return;
                        }
                        if (tempMsg.Liveaction.Equals(msgEntity.Liveaction))
                        {
                            // EndsWith("exam") matches both event_startexam and event_endexam.
                            if (tempMsg.Liveaction.EndsWith("exam"))
                            {
                                if (tempMsg.Examtype != msgEntity.Examtype)
                                {
                                    continue;
                                }
                                else
                                {
                                    return;
                                }
                            }
                            else
                            {
                                if (!String.IsNullOrEmpty(tempMsg.Shijianid) && !String.IsNullOrEmpty(msgEntity.Shijianid)
                                    && tempMsg.Shijianid.Equals(msgEntity.Shijianid))
                                {
                                    return;
                                }
                            }
                        }
                    }
                    // Recorded only after passing every check; the list is cleared only by
                    // exitClassroom.
                    liveactionList.Add(msgEntity);
                }

                LogUtil.Log(LogType.MQTT_LOG, $":{msgEntity.Liveaction}");
                try
                {
                    // isFromSunvote false keeps red-packet start from being pushed to keypads
                    // here; startHongbaoMstToKeyPad does that when the page asks.
                    dispatchSunvoteMsg(msgEntity, false);
                    // Set before the switch because the start/end handlers below read runkejianid
                    // when they build URLs and post data.
                    runkejianid = msgEntity.Kejianid;

                    // Start actions maximize and raise the window, end actions drop topmost;
                    // shijianid is stored before each handler because the handlers read
                    // runshijianid.
                    switch (msgEntity.Liveaction)
                    {
                        case "event_startcallname":
                            doMaxWindowsAndMoveTop();
                            runshijianid = msgEntity.Shijianid;
                            startDianmingEvent();
                            break;
                        case "event_endcallname":
                            cancelToplayer();
                            runshijianid = msgEntity.Shijianid;
                            endDianmingEvent();
                            break;
                        case "event_startsuitangtiwen":
                            doMaxWindowsAndMoveTop();
                            runshijianid = msgEntity.Shijianid;
                            startTiwenEvent();
                            break;
                        case "event_endsuitangtiwen":
                            cancelToplayer();
                            runshijianid = msgEntity.Shijianid;
                            endTiwenEvent();
                            break;
                        case "event_starthongbao":
                            doMaxWindowsAndMoveTop();
                            runshijianid = msgEntity.Shijianid;
                            startHongBaoEvent();
                            break;
                        case "event_endhongbao":
                            cancelToplayer();
                            runshijianid = msgEntity.Shijianid;
                            endHongBaoEvent();
                            break;
                        case "event_startexam":
                            doMaxWindowsAndMoveTop();
                            ExamItemNum = msgEntity.Needanswercount;
                            runexamtype = Convert.ToString(msgEntity.Examtype);
                            // Clears answers from an earlier exam so base type "200" keypads start
                            // with a new answer table.
                            StuExamMap.Clear();
                            startExamEvent(runexamtype, ExamItemNum);
                            break;
                        case "event_startbwls":
                            doMaxWindowsAndMoveTop();
                            startGuardTeacher(msgEntity);
                            break;
                        case "event_endbwls":
                            endGuardTeacher();
                            break;
                        case "event_endexam":
                            cancelToplayer();
                            runexamtype = Convert.ToString(msgEntity.Examtype);
                            endExamEvent(runexamtype);
                            break;
                        case "event_exitclassroom":
                            finishClassRoom();
                            break;
                        default:
                            break;
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine("edd" + e.Message);
                    // Rethrown after printing, so the failure reaches whichever caller delivered
                    // the message.
                    throw;
                }

            }
        }
        /// <summary>
        /// Status callback from the MQTT thread. On connect it stops the HTTP poller and hides the
        /// tip; on a drop while in class it shows tipmsg and starts polling through getMqttMsg. A
        /// disposed form or one without a handle ignores the call.
        /// </summary>
        private void mqttConnectStatusCallback(bool connectStatus, string tipmsg)
        {
            if (this.IsDisposed)
            {
                return;
            }
            if (!this.IsHandleCreated)
            {
                return;
            }
            if (connectStatus)
            {
                GetClassRoomMqttMsgUtil.getInstance().stop();
                if (mqttTipDialog != null && mqttTipDialog.Visible)
                {
                    mqttTipDialog.Hide();
                }
            }
            if (!connectStatus && IsInClassroom)
            {
                if (mqttTipDialog != null)
                {
                    mqttTipDialog.setTipMessage(tipmsg);
                    if (!mqttTipDialog.Visible)
                    {
                        mqttTipDialog.Show();
                    }
                }
                else
                {
                    // Reached only when the tip dialog has not been created yet, which happens
                    // before WebMain_Load runs.
                    MessageBox.Show("MQTT连接异常！");
                }
                GetClassRoomMqttMsgUtil.getInstance().getMqttMsg();
            }
        }

        /// <summary>
        /// Opens the roll-call page for runshijianid and plays the start sound; the sound runs
        /// through Invoke so it plays on the UI thread.
        /// </summary>
        private void startDianmingEvent()
        {
            if (!this.IsHandleCreated)
            {
                return;
            }
            String url = "https://api.dualclass.example/dualteachersys/winsys/dianming.php?version="
                + getAppVersion() + "&tvclientcode="
                + GetMacClientIdUtil.getClientId() + "&shijianid=" + runshijianid;
            webBrowser1.Navigate(url);
            webBrowser1.ObjectForScripting = this;
            this.Invoke(new EventHandler(delegate (object sender, EventArgs e)
            {
                spplayer.SoundLocation = "bgmfile/audio_dianmingkaishi.wav";
                spplayer.Play();
            }));
        }

        /// <summary>
        /// Needs both kejianid and shijianid; posts for the roll-call result, plays its voice, then
        /// calls praiseDianmingUser with nickname and avatar when Ispraise is 1 and a user is
        /// given, otherwise with no arguments. Request errors are ignored.
        /// </summary>
        private void endDianmingEvent()
        {
            doMaxWindowsAndMoveTop();
            if (!runkejianid.Equals("0") && !runshijianid.Equals("0"))
            {
                Hashtable postDataparam = new Hashtable();
                postDataparam.Add("tvclientcode", GetMacClientIdUtil.getClientId());
                postDataparam.Add("kejianid", runkejianid);
                postDataparam.Add("shijianid", runshijianid);
                QGRequest.StudentDianmingResult<EventResultEntity>(this, postDataparam,
                    delegate (EventResultEntity data)
                    {
                        new EventVoice().execEventResultVoice(data);
                        Userinfo userinfo = data.Praiseuserinfo;
                        if (data.Ispraise == 1 && userinfo != null)
                        {
                            try
                            {
                                webBrowser1.ObjectForScripting = this;
                                webBrowser1.Document.InvokeScript("praiseDianmingUser", new object[]
                                {
                                    userinfo.Nickname,
                                    userinfo.Avatar
                                });
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine(ex.ToString());
                            }
                            // The praise voice starts 500 ms later on a worker task so it follows
                            // the result voice.
                            Task.Factory.StartNew(() =>
                            {
                                Task.Delay(500).Wait();
                                new EventVoice().execEventPraiseVoice(data);
                            });
                        }
                        else
                        {
                            try
                            {
                                webBrowser1.ObjectForScripting = this;
                                webBrowser1.Document.InvokeScript("praiseDianmingUser");
                            }
                            catch (Exception ex2)
                            {
                                Console.WriteLine(ex2.ToString());
                            }
                        }
                    },
                delegate (string ecode, string tmsg)
                {
                });
            }
        }
        /// <summary>
        /// Clearing the result object lets repostTiwenData show the result page again and makes
        /// getClassInfoParams report the default 5000.
        /// </summary>
        private void startTiwenEvent()
        {
            suitangtiwenResult = null;
            String url = "https://api.dualclass.example/dualteachersys/winsys/tiwen.php?version="
                + getAppVersion() + "&tvclientcode="
                + GetMacClientIdUtil.getClientId() + "&shijianid=" + runshijianid;
            webBrowser1.Navigate(url);
            webBrowser1.ObjectForScripting = this;
        }
        /// <summary>
        /// Posts for the question result and fills NeedShowTime, which getClassInfoParams passes to
        /// the page, so the result page stays up at least 5000 ms in total before the praise view.
        /// </summary>
        private void endTiwenEvent()
        {
            doMaxWindowsAndMoveTop();
            if (!runkejianid.Equals("0") && !runshijianid.Equals("0"))
            {
                Hashtable postDataparam = new Hashtable();
                postDataparam.Add("tvclientcode", GetMacClientIdUtil.getClientId());
                postDataparam.Add("kejianid", runkejianid);
                postDataparam.Add("shijianid", runshijianid);
                QGRequest.Student_Get_Tiwen_Result<EventResultEntity>(this, postDataparam,
                    delegate (EventResultEntity data)
                    {
                        new EventVoice().execEventResultVoice(data);
                        if (data.Ispraise == 1)
                        {
                            Userinfo userinfo = data.Praiseuserinfo;
                            if (userinfo != null)
                            {
                                try
                                {
                                    LogUtil.Log(LogType.NORMAL_LOG, "====endTiwenEvent====praiseTiwenUser" + userinfo.Nickname + userinfo.Avatar);
                                    if (suitangtiwenResult != null)
                                    {
                                        if (suitangtiwenResult.IsShowing)
                                        {
                                            // Example: result page shown 1200 ms ago gives
                                            // passTime 1200 and NeedShowTime 3800; shown 7000 ms
                                            // ago gives 0.
                                            long passTime = Convert.ToInt64((DateTime.UtcNow - suitangtiwenResult.ShowTime).TotalMilliseconds);
                                            if (passTime > 5000)
                                            {
                                                suitangtiwenResult.NeedShowTime = 0;
                                            }
                                            else
                                            {
                                                suitangtiwenResult.NeedShowTime = 5000 - passTime;
                                            }
                                        }
                                        else
                                        {
                                            // The object exists but is not showing, so the full
                                            // 5000 ms is requested.
                                            suitangtiwenResult.NeedShowTime = 5000;
                                        }
                                    }
                                    webBrowser1.ObjectForScripting = this;
                                    webBrowser1.Document.InvokeScript("praiseTiwenUser", new object[]
                                        {
                                    userinfo.Nickname,
                                    userinfo.Avatar
                                        });
                                }
                                catch (Exception ex)
                                {
                                    Console.WriteLine(ex.ToString());
                                }
                                Task.Factory.StartNew(() =>
                                {
                                    Task.Delay(500).Wait();
                                    new EventVoice().execEventPraiseVoice(data);
                                });
                            }
                            // Ends here when Ispraise is 1, so the no-praise call below does not
                            // also run; with Ispraise 1 and no user, neither script is called.
                            return;
                        }
                        try
                        {
                            if (suitangtiwenResult != null)
                            {
                                if (suitangtiwenResult.IsShowing)
                                {
                                    long passTime = Convert.ToInt64((DateTime.UtcNow - suitangtiwenResult.ShowTime).TotalMilliseconds);
                                    if (passTime > 5000)
                                    {
                                        suitangtiwenResult.NeedShowTime = 0;
                                    }
                                    else
                                    {
                                        suitangtiwenResult.NeedShowTime = 5000 - passTime;
                                    }
                                }
                                else
                                {
                                    suitangtiwenResult.NeedShowTime = 5000;
                                }
                            }
                            webBrowser1.ObjectForScripting = this;
                            webBrowser1.Document.InvokeScript("praiseTiwenUser");
                        }
                        catch (Exception ex2)
                        {
                            Console.WriteLine(ex2.ToString());
                        }
                    },
                delegate (string ecode, string tmsg)
                {

                });
            }
        }
        /// <summary>
        /// Opens the red-packet page for the current kejianid and shijianid; the prepare sound
        /// waits 1 s on a worker and then plays through Invoke on the UI thread.
        /// </summary>
        private void startHongBaoEvent()
        {
            String url = "https://api.dualclass.example/dualteachersys/winsys/hongbao.php?version=" + getAppVersion() + "&tvclientcode="
                + GetMacClientIdUtil.getClientId() + "&kejianid=" + runkejianid + "&shijianid=" + runshijianid;
            webBrowser1.Navigate(url);
            webBrowser1.ObjectForScripting = this;
            Task.Run(async () =>
            {
                await Task.Delay(1000);
                this.Invoke(new EventHandler(delegate (object sender, EventArgs e)
                {
                    Mp3PlayerUtil.play("bgmfile/audio_red_packet_prepare.mp3");
                }));
            });
        }
        /// <summary>
        /// Stops the looping red-packet music started by startHongbaoMstToKeyPad, then plays the
        /// ranking sound and asks the page to show the ranking for the client, kejianid and
        /// shijianid.
        /// </summary>
        public void endHongBaoEvent()
        {
            spplayer.Stop();
            doMaxWindowsAndMoveTop();
            if (!this.IsHandleCreated)
            {
                return;
            }
            this.Invoke(new EventHandler(delegate (object sender, EventArgs e)
            {
                Mp3PlayerUtil.play("bgmfile/audio_red_packet_ranking.mp3");
                try
                {
                    webBrowser1.ObjectForScripting = this;
                    webBrowser1.Document.InvokeScript("showHongbaoRank", new object[]
                        {
                    GetMacClientIdUtil.getClientId(),
                    runkejianid,
                    runshijianid
                        });
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.ToString());
                }
            }));
        }

        /// <summary>
        /// Monster health is Onceblood × Maxtimes × bound keypads, e.g. 10 × 3 × 20 = 600; with no
        /// bound keypads it is 0, and inClassroomCallback then ignores every press.
        /// </summary>
        private void startGuardTeacher(MqttMsgEntity msgEntity)
        {
            guardTeacherData = new GuardTeacherDataEntity();
            guardTeacherData.MonsterHasBlood = msgEntity.Onceblood * msgEntity.Maxtimes * SnStuMap.Count;
            guardTeacherData.AttackedOnceBlood = msgEntity.Onceblood;
            guardTeacherData.MsgEntity = msgEntity;
            webBrowser1.ObjectForScripting = this;
            webBrowser1.Document.InvokeScript("startGame", new object[]
            {
                guardTeacherData.MonsterHasBlood,msgEntity.Onceblood,msgEntity.Mode
            });
        }

        /// <summary>
        /// Only acts when a game was started; guardTeacherData is left set so the page can still
        /// fetch it through getGuardTeacherPostData.
        /// </summary>
        private void endGuardTeacher()
        {
            if (guardTeacherData != null)
            {
                spplayer.Stop();
                webBrowser1.ObjectForScripting = this;
                webBrowser1.Document.InvokeScript("endGame");
            }
        }
        /// <summary>
        /// Spaces are removed from the whole URL before navigating.
        /// </summary>
        private void startExamEvent(string examtype, int examItemNum)
        {
            String url = "https://api.dualclass.example/dualteachersys/winsys/exam.php?version=" + getAppVersion() + "&tvclientcode="
                + GetMacClientIdUtil.getClientId() + "&kejianid=" + runkejianid + "&examtype=" + examtype;
            webBrowser1.Navigate(url.Replace(" ", ""));
            webBrowser1.ObjectForScripting = this;
        }

        /// <summary>
        /// Shows the exam ranking for the given examtype, then starts background music in a second
        /// Invoke; ranking errors are printed and do not stop the music.
        /// </summary>
        private void endExamEvent(string examtype)
        {
            if (!this.IsHandleCreated)
            {
                return;
            }
            this.Invoke(new EventHandler(delegate (object sender, EventArgs e)
            {
                try
                {
                    webBrowser1.ObjectForScripting = this;
                    webBrowser1.Document.InvokeScript("showRank", new object[]
                    {
                    GetMacClientIdUtil.getClientId(),
                    runkejianid,
                    examtype
                    });
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.ToString());
                }
            }));
            this.Invoke(new EventHandler(delegate (object sender, EventArgs e)
            {
                Mp3PlayerUtil.play("bgmfile/audio_bgm.wav");
            }));
        }


        /// <summary>
        /// IsInClassroom is cleared on the UI thread inside Invoke, so MQTT messages already queued
        /// after exit are dropped by dispatchMsg.
        /// </summary>
        public void finishClassRoom()
        {
            if (!this.IsHandleCreated)
            {
                return;
            }

            this.Invoke(new EventHandler(delegate (object sender, EventArgs e)
            {
                IsInClassroom = false;
                webBrowser1.ObjectForScripting = this;
                webBrowser1.Document.InvokeScript("finishClassRoom");
            }));
        }

        /// <summary>
        /// Empty content becomes the client code. The mail settings are fetched, the Password field
        /// is Base64-decoded as UTF-8 twice in a row, and the text plus "__tvcode=" and the client
        /// code is mailed. A null response sends nothing and never calls uploadLogCompleted.
        /// </summary>
        public void uploadLog(string content)
        {
            if (string.IsNullOrEmpty(content))
            {
                content = getTvClientCode();
            }
            QGRequest.Get_Mail_Password<EMailEntity>(this, delegate (EMailEntity data)
            {
                if (data == null)
                {
                    return;
                }
                data.Password = Encoding.GetEncoding("UTF-8").GetString(Convert.FromBase64String(data.Password));
                data.Password = Encoding.GetEncoding("UTF-8").GetString(Convert.FromBase64String(data.Password));

                EMailSendUtilClass.SendMailUseZj(content + "__tvcode=" + getTvClientCode(), UploadLogCallback, data.Send, data.Receive, data.Password);

            }, delegate (string e, string t)
            {
            });
        }
        /// <summary>
        /// Runs when sending finishes and tells the page with uploadLogCompleted whether or not
        /// args reports an error.
        /// </summary>
        private void UploadLogCallback(object o, System.ComponentModel.AsyncCompletedEventArgs args)
        {
            Console.WriteLine(Thread.CurrentThread.Name + "====this is dddd " + Newtonsoft.Json.JsonConvert.SerializeObject(args));
            this.webBrowser1.ObjectForScripting = this;
            this.webBrowser1.Document.InvokeScript("uploadLogCompleted");
        }
        /// <summary>
        /// Close runs OnFormClosing cleanup first; Environment.Exit then ends the process,
        /// including any worker threads still running.
        /// </summary>
        public void closeWindow()
        {
            this.Close();
            Environment.Exit(0);
        }
        /// <summary>
        /// Hides the MQTT tip, stops intake, forgets all recorded actions and resets keypad names;
        /// clearStdentsBind ends in writeNameOk, which for base type "200" with an empty map only
        /// turns keep-on off.
        /// </summary>
        public void exitClassroom()
        {
            mqttTipDialog?.Hide();
            destoryMqtt();
            LiveActionMap.Clear();
            clearStdentsBind();
            MqttThreadInstance.getInstance().destory();
        }
        public string getAppVersion()
        {
            string[] versionArry = Assembly.GetExecutingAssembly().GetName().Version.ToString().Split('.');
            return (versionArry[0] + "." + versionArry[1] + "." + versionArry[2]);
        }
        public bool isBeta()
        {
            return true;
        }
        public string getTvClientCode()
        {
            return GetMacClientIdUtil.getClientId();
        }
        /// <summary>
        /// Returns JSON for the page; needshowtime is 5000 until a question result object exists.
        /// </summary>
        public string getClassInfoParams()
        {
            JObject obj1 = new JObject();
            obj1.Add("kejianid", runkejianid);
            obj1.Add("shijianid", runshijianid);
            obj1.Add("examtype", runexamtype);
            obj1.Add("needshowtime", suitangtiwenResult == null ? 5000 : suitangtiwenResult.NeedShowTime);
            LogUtil.Log(LogType.NORMAL_LOG, obj1.ToString());
            return obj1.ToString();
        }
        /// <summary>
        /// When the base is not connected, shows a tip dialog and returns false, so the page can
        /// stop before starting a keypad action.
        /// </summary>
        public bool sunVoteIsConnected()
        {
            if (!SunVoteUtil.IsConnected)
            {
                FormTipDialog dialog = new FormTipDialog(this, "基站异常", "您的基站连接状态异常，请检查基站连接！", "确定", false, true);
                dialog.Show();
                return false;
            }
            else
            {
                return true;
            }
        }
        /// <summary>
        /// Opens the download page through the shell, then closes and exits the process.
        /// </summary>
        public void downloadAppMSI()
        {
            Process.Start("https://www.dualclass.example/dwinclass.php");
            this.Close();
            Environment.Exit(0);
        }


        public void onlyMaxOfWindow()
        {
            WindowState = FormWindowState.Maximized;
        }
        /// <summary>
        /// Toggles between Normal and Maximized; a minimized window goes to Normal. Either way the
        /// form is then centered in the working area.
        /// </summary>
        public void maxWindow()
        {
            if (this.WindowState == FormWindowState.Normal)
            {
                this.WindowState = FormWindowState.Maximized;
            }
            else
            {
                this.WindowState = FormWindowState.Normal;
            }
            setInCenter();
        }
        public void miniWindow()
        {
            WindowState = FormWindowState.Minimized;
        }
        /// <summary>
        /// Stores the cursor's offset inside the form, so Drag keeps the same point of the form
        /// under the cursor.
        /// </summary>
        public void DragStart()
        {
            PointUtil.POINT p;
            PointUtil.GetCursorPos(out p);
            px = p.X - this.Left;
            py = p.Y - this.Top;
        }
        /// <summary>
        /// Example: offset (100,50) with the cursor at (600,320) places the form at (500,270).
        /// </summary>
        public void Drag()
        {
            PointUtil.POINT p;
            PointUtil.GetCursorPos(out p);
            Left = p.X - px;
            Top = p.Y - py;
        }
        public void DragEnd()
        {
            px = 0;
            py = 0;
        }


        //检查和重新连接SunVote设备
        public void reConnectSunVote()
        {
            // The flag makes the next connect callback report the base status to the page through
            // checkBaseConnectionStatus.
            SunVoteUtil.SetIsCheckSunVote(true);
            connectSunVote();
        }
        /// <summary>
        /// Reports network status first; if the base is down, reconnects and the base result comes
        /// later through SunVoteConnectCallback, otherwise it is reported right away.
        /// </summary>
        public void startEvnCheck()
        {
            checkNetWorkStatus();
            if (!SunVoteUtil.IsConnected)
            {
                reConnectSunVote();
                return;
            }
            //check base connect status
            checkBaseConnectionStatus();
        }
        /// <summary>
        /// Blocking request on the calling thread; the page gets "1" only when the body is exactly
        /// "200", and "0" for any other body or a WebException.
        /// </summary>
        private void checkNetWorkStatus()
        {
            string[] param;
            try
            {
                if (new WebClient().DownloadString("http://api.dualclass.example/dualteachersys/winsys/checknetconnect.php") == "200")
                {
                    param = new string[] { "1" };
                }
                else
                {
                    param = new string[] { "0" };
                }
            }
            catch (WebException)
            {
                //网络断开或服务器无法访问
                param = new string[] { "0" };
            }
            webBrowser1.Document.InvokeScript("evnNetConnectResult", param);
        }
        /// <summary>
        /// Sends "1" to the page only when the SDK check returns 1; every other value becomes "0".
        /// </summary>
        private void checkBaseConnectionStatus()
        {
            string[] param;
            if (SunVoteUtil.CheckBaseConnectionA() == 1)
            {
                param = new string[] { "1" };
            }
            else
            {
                param = new string[] { "0" };
            }
            webBrowser1.Document.InvokeScript("evnJizhanConnectResult", param);
        }
        public void startZtDatiqiCheck()
        {
            SunVoteUtil.StartZtDatiqiCheck();
        }
        public void stopZtDatiqiCheck()
        {
            SunVoteUtil.VoteStopA();
        }
        /// <summary>
        /// Quick matching works only with base type "200"; other bases get a tip dialog and
        /// matching is not started.
        /// </summary>
        public void startKeyPadMatch()
        {
            if (!SunVoteUtil.BaseType.Equals("200"))
            {
                FormTipDialog dialog = new FormTipDialog(this, "基站异常", "您的基站不支持快速配对，请联系总部升级您的基站！！", "确定", false, true);
                dialog.Show();
                return;
            }
            SunVoteUtil.StartKeyPadMatch();
        }
        /// <summary>
        /// Clearing the list means each keypad is reported again in the next match session.
        /// </summary>
        public void stopKeyPadMatch()
        {
            KeyPadMatchList.Clear();
            SunVoteUtil.VoteStopA();
        }

        /// <summary>
        /// Registers this client with the classroom and class; on success it resets the map, keeps
        /// the base on, puts the keypads in bind mode, marks binding and classroom state, and
        /// starts MQTT. The catch covers only errors thrown before the request returns.
        /// </summary>
        public void startBindStudents(string classid, string classroomid, string kejianid)
        {
            try
            {
                string macClientId = GetMacClientIdUtil.getClientId();
                LogUtil.Log(LogType.HTTP_LOG, "======" + classid + "=" + classroomid + "=" + kejianid + "===" + macClientId);

                Hashtable postDataparam = new Hashtable();
                postDataparam.Add("tvclientcode", macClientId);
                postDataparam.Add("classroomid", classroomid);
                postDataparam.Add("classid", classid);
                QGRequest.BindWinClient<object>(this, postDataparam,
                delegate (object data)
                {
                    SnStuMap.Clear();
                    SunVoteUtil.SetBaseKeepOn(true);
                    SunVoteUtil.StartBindStudents();
                    IsBindingStu = true;
                    IsInClassroom = true;
                    GetMqttParams(classroomid);
                },
                delegate (string ecode, string tmsg)
                {
                });
            }
            catch (Exception)
            {
                MessageBox.Show("获取设备地址失败！");
            }
        }

        /// <summary>
        /// Stops bind mode. On base type "200" with bound keypads it queues every device and writes
        /// names one by one; with none bound it returns at once. Other bases go straight to
        /// writeNameOk.
        /// </summary>
        public void bindStudentsComplete(string classroomid)
        {
            SunVoteUtil.VoteStopA();
            SnStuList.Clear();
            if (SunVoteUtil.BaseType.Equals("200"))
            {
                if (SnStuMap.Count <= 0)
                {
                    return;
                }
                foreach (SunVoteItemDeviceInfo tempinfo in SnStuMap.Values)
                {
                    LogUtil.Log(LogType.NORMAL_LOG, "What bind relation of stu with sunvote ===" + $"IBaseID={tempinfo.IBaseID},KeyId= {tempinfo.KeyId},KeySN={tempinfo.KeySN},ParamType= {ParamType.Keypad_UserName},UserName={tempinfo.UserName}");
                    SnStuList.Add(tempinfo);
                }
                writeNextName();
                return;
            }
            writeNameOk();
        }

        /// <summary>
        /// Starts binding again from scratch: local maps cleared, page reset with bindStudentsInit,
        /// keypads back in bind mode.
        /// </summary>
        public void reBindStudent()
        {
            SnStuMap.Clear();
            SnStuList.Clear();
            webBrowser1.Document.InvokeScript("bindStudentsInit");
            SunVoteUtil.StartBindStudents();
        }

        /// <summary>
        /// On base type "200" with nothing bound it only turns keep-on off. Otherwise it posts
        /// completion and, on success, opens the blank page, ends binding so dispatchMsg handles
        /// actions, and reads the optional meeting id and URL before fetching the current classroom
        /// state.
        /// </summary>
        private void writeNameOk()
        {
            if (SunVoteUtil.BaseType.Equals("200") && SnStuMap.Count <= 0)
            {
                SunVoteUtil.SetBaseKeepOn(false);
                return;
            }
            Hashtable postDataparam = new Hashtable();
            postDataparam.Add("tvclientcode", GetMacClientIdUtil.getClientId());
            QGRequest.BindStudentComplete<JObject>(this, postDataparam,
            delegate (JObject data)
            {
                String url = "https://api.dualclass.example/dualteachersys/winsys/blank.php?version=" + getAppVersion() + "&tvclientcode=" + GetMacClientIdUtil.getClientId();
                webBrowser1.Navigate(new Uri(url));
                webBrowser1.ObjectForScripting = this;
                IsBindingStu = false;

                //for zoom metting
                string zoomid = "";
                string zoomurl = "";

                if (data.ContainsKey("zoomid"))
                {
                    zoomid = data.GetValue("zoomid").ToString();
                }
                if (data.ContainsKey("zoomactionurl"))
                {
                    zoomurl = data.GetValue("zoomactionurl").ToString();
                }
                getNewMqttMsgData(zoomid, zoomurl);
            },
            delegate (string ecode, string tmsg)
            {

            });
        }

        /// <summary>
        /// Precondition: a game must have been started; the state is cleared here, so it can be
        /// fetched only once per game.
        /// </summary>
        public string getGuardTeacherPostData()
        {
            JObject obj = guardTeacherData.getPostData();
            guardTeacherData = null;
            return obj.ToString();
        }

        /// <summary>
        /// A null response shows an error in the tip dialog; otherwise the classroom id is stamped
        /// on the parameters and the MQTT thread starts with the status callback and msgReceived.
        /// </summary>
        private void GetMqttParams(String classroomid)
        {
            QGRequest.GetMqttConstant<MqttParamsEntity>(this,
            delegate (MqttParamsEntity data)
            {
                if (data == null)
                {
                    mqttTipDialog.setTipMessage("Mqtt初始化参数失败！");
                    if (!mqttTipDialog.Visible)
                    {
                        mqttTipDialog.Show();
                    }
                    return;
                }
                Console.WriteLine("this is data of mqttparams before" + Thread.CurrentThread.GetHashCode().ToString());
                data.Classroomid = classroomid;
                MqttThreadInstance.getInstance().start(this, data, mqttConnectStatusCallback, msgReceived);
                Console.WriteLine("this is data of mqttparams after" + Thread.CurrentThread.GetHashCode().ToString());
            },
            delegate (string e, string t)
            {

            });
        }
        /// <summary>
        /// Replays only an exam already in progress through dispatchMsg, so a client that joins
        /// late still opens the exam; the meeting is joined on both success and failure.
        /// </summary>
        private void getNewMqttMsgData(string zoomid, string zoom_uri)
        {
            QGRequest.GetClassroomEventOrExamStatus(this, delegate (MqttMsgEntity data)
            {
                if (data != null && data.Liveaction.Equals("event_startexam"))
                {
                    dispatchMsg(data, "COME IN HTTP");
                }
                JoinZoomMetting(zoomid, zoom_uri);
            }, delegate (string e, string t)
            {
                JoinZoomMetting(zoomid, zoom_uri);
            });
        }
        /// <summary>
        /// Cancels binding without writing any names and turns base keep-on off.
        /// </summary>
        public void stopStudentsBind()
        {
            SnStuMap.Clear();
            SunVoteUtil.VoteStopA();
            SunVoteUtil.SetBaseKeepOn(false);
        }

        /// <summary>
        /// Queues every bound device with a fixed placeholder name and empties the map, so
        /// writeNextName overwrites keypad names and then reaches writeNameOk with an empty map.
        /// </summary>
        public void clearStdentsBind()
        {
            SunVoteUtil.VoteStopA();
            SnStuList.Clear();
            foreach (SunVoteItemDeviceInfo tempinfo in SnStuMap.Values)
            {
                tempinfo.UserName = "未绑定学生";
                SnStuList.Add(tempinfo);
            }
            SnStuMap.Clear();
            writeNextName();
        }


        /// <summary>
        /// Called by the page; the background loop continues until a later spplayer.Stop, such as
        /// the one in endHongBaoEvent.
        /// </summary>
        public void startHongbaoMstToKeyPad()
        {
            SunVoteUtil.StartHongbaoMstToKeyPad();
            spplayer.SoundLocation = "bgmfile/audio_red_packet_bgm.wav";
            spplayer.PlayLooping();
        }

        /// <summary>
        /// Stops current audio, then -1 plays the countdown mp3, 0 loops background music, 1 and 2
        /// play the end sounds, and any other value leaves silence.
        /// </summary>
        public void playGuardTeacherMusic(int caseType)
        {
            spplayer.Stop();
            switch (caseType)
            {
                case -1:
                    Mp3PlayerUtil.play("bgmfile/audio_game_guard_teacher_start321.mp3");
                    break;
                case 0:
                    spplayer.SoundLocation = "bgmfile/audio_game_guard_teacher_bg_music.wav";
                    spplayer.PlayLooping();
                    break;
                case 1:
                    spplayer.SoundLocation = "bgmfile/audio_game_guard_teacher_success.wav";
                    spplayer.Play();
                    break;
                case 2:
                    spplayer.SoundLocation = "bgmfile/audio_game_guard_teacher_fail.wav";
                    spplayer.Play();
                    break;
                default: break;
            }
        }

        /// <summary>
        /// Each hit gets its own thread so rapid attacks do not wait for one another; isAttacked
        /// chooses between the two sound files.
        /// </summary>
        public void playGuardTeacherAttackMusic(Boolean isAttacked)
        {
            Thread playThread = new Thread(new ThreadStart(() =>
            {
                if (isAttacked)
                {
                    Mp3PlayerUtil.play("bgmfile/audio_game_guard_teacher_attacked.mp3");
                    return;
                }
                Mp3PlayerUtil.play("bgmfile/audio_game_guard_teacher_frie.mp3");
            }));
            playThread.Start();
        }

        #region sunvote callback
        /// <summary>
        /// Base connection events, moved onto the UI thread. sInfo "1" marks connected and, in
        /// class, replays the latest recorded action to the keypads; outside class it reads
        /// hardware parameters. "2" disconnects once, restores the window and shows a dialog whose
        /// retry button reconnects while in class.
        /// </summary>
        private void SunVoteConnectCallback(int iBaseID, int iMode, String sInfo)
        {
            if (!this.IsHandleCreated)
            {
                return;
            }
            this.Invoke(new EventHandler(delegate (object sender, EventArgs e)
            {
                // Set by reConnectSunVote; cleared here so only the first callback after a check
                // reports to the page.
                if (SunVoteUtil.IsCheckSunVote)
                {
                    SunVoteUtil.SetIsCheckSunVote(false);
                    checkBaseConnectionStatus();
                }
                LogUtil.Log(LogType.SUNVOTE_LOG, string.Format(":===SunVoteConnectCallback===iBaseID={0}  iMode={1}   sInfo={2}", iBaseID, iMode, sInfo));
                if (sInfo != null)
                {
                    switch (sInfo)
                    {
                        case "1":
                            SunVoteUtil.SetIsConnected(true);
                            if (IsInClassroom)
                            {

                                // A kejianid with no history gives null here, so nothing is
                                // replayed.
                                ArrayList arrayList = LiveActionMap[runkejianid] as ArrayList;
                                if (arrayList != null && arrayList.Count > 0)
                                {
                                    Object obj = arrayList[arrayList.Count - 1];
                                    if (obj != null)
                                    {
                                        MqttMsgEntity msgEntity = obj as MqttMsgEntity;
                                        // Default isFromSunvote true, so a red-packet start is
                                        // pushed to the keypads on reconnect.
                                        dispatchSunvoteMsg(msgEntity);
                                    }
                                }
                                break;
                            }
                            // The reply arrives in HDParamEventCallback, which writes the
                            // follow-up settings.
                            SunVoteUtil.ReadHDParam();
                            break;
                        case "2":
                            try
                            {
                                if (SunVoteUtil.IsConnected)
                                {
                                    SunVoteUtil.SetIsConnected(false);
                                    SunVoteUtil.DisConnect();
                                    if (WindowState == FormWindowState.Minimized)
                                    {
                                        WindowState = FormWindowState.Maximized;
                                        TopMost = true;
                                    }
                                    Show();
                                }
                                string tipmessage = IsInClassroom ? "基站断开请重新连接，如尝试重试多次仍无法连接，请点击关闭按钮，暂停答题器的使用，课后与总部进行联系。" : "基站连接异常，请检查您的基站是否正常！";
                                FormTipDialog dialog = new FormTipDialog(this, "基站异常", tipmessage, (IsInClassroom ? "重试" : "确定"), IsInClassroom, true);
                                dialog.setAction(delegate ()
                                {
                                    dialog.Close();
                                    if (IsInClassroom)
                                    {
                                        connectSunVote();
                                    }
                                });
                                dialog.Show();
                            }
                            catch (Exception)
                            {
                            }
                            break;
                        default:
                            break;
                    }
                }
            }));
        }

        /// <summary>
        /// Maps each start action to its base-station mode and each end action to VoteStopA; exit
        /// and unknown actions do nothing. Errors are logged and not rethrown, so dispatchMsg still
        /// updates the page.
        /// </summary>
        private void dispatchSunvoteMsg(MqttMsgEntity msgEntity, bool isFromSunvote = true)
        {
            LogUtil.Log(LogType.SUNVOTE_LOG, "come int the method of dispatchSunvoteMsg liveaction:" + msgEntity.Liveaction);
            try
            {

                switch (msgEntity.Liveaction)
                {
                    case "event_startcallname":
                        SunVoteUtil.StartDianmingEvent();
                        break;
                    case "event_startsuitangtiwen":
                        SunVoteUtil.StartTiwenEvent();
                        break;
                    case "event_starthongbao":
                        if (!isFromSunvote)
                        {
                            break;
                        }
                        SunVoteUtil.StartHongbaoMstToKeyPad();
                        break;
                    case "event_startexam":
                        SunVoteUtil.StartExamEvent(msgEntity.Needanswercount);
                        break;
                    case "event_startbwls":
                        SunVoteUtil.StartGuardTeacher();
                        break;
                    case "event_endcallname":
                    case "event_endsuitangtiwen":
                    case "event_endhongbao":
                    case "event_endbwls":
                    case "event_endexam":
                        SunVoteUtil.VoteStopA();
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                LogUtil.Log(LogType.SUNVOTE_LOG, "dispatchsunvote failure====" + ex.Message);
            }
        }

        /// <summary>
        /// Replies to ReadHDParam, handled on the UI thread: mode 33 stores sInfo as the base's
        /// exam type and writes identification mode "1", mode 19 writes the feedback configuration,
        /// and mode 37 with sInfo "0" writes power-off.
        /// </summary>
        private void HDParamEventCallback(int iBaseID, int iMode, String sInfo)
        {
            if (!this.IsHandleCreated)
            {
                return;
            }
            this.Invoke(new EventHandler(delegate (object sender, EventArgs e)
            {
                LogUtil.Log(LogType.SUNVOTE_LOG, string.Format(":===HDParamEventCallback===iBaseID={0}  iMode={1}   sInfo={2}", iBaseID, iMode, sInfo));
                switch (iMode)
                {
                    case 33:
                        SunVoteUtil.SetExamType(iBaseID, sInfo);
                        SunVoteUtil.WriteHDParam(iBaseID, ParamType.Keypad_IdentificationMode, "1");
                        break;
                    case 19:
                        SunVoteUtil.WriteHDParam(iBaseID, ParamType.Keypad_FeedBackConfig, "0,2,0,0,0");
                        break;
                    case 37:
                        if (sInfo.Equals("0"))
                        {
                            SunVoteUtil.WriteHDParam(0, ParamType.KeyPad_PowerOff, null);
                        }
                        break;
                    default: break;
                }
            }));
        }
        /// <summary>
        /// Two exact short status strings are not logged; every other SDK message goes to the SDK
        /// log.
        /// </summary>
        private void LogEventCallback(String sInfo)
        {
            if (sInfo.Trim().Equals("1?") || sInfo.Trim().Equals("1!"))
            {
                return;
            }
            LogUtil.Log(LogType.SDK_LOG, "LogEventCallback===" + sInfo);
        }

        /// <summary>
        /// Result of a name write for the head of SnStuList (mode 35, base type "200"). Any reply
        /// except "FAIL" removes the head and writes the next. A FAIL with TryNum up to 2 retries
        /// silently with TryNum + 1; above 2 a dialog offers another try while TryNum is below 6
        /// and rebinding from 6. With an empty map, as during clearStdentsBind, the failed device
        /// is skipped.
        /// </summary>
        private void MyKeypadParamCallBack(int iBaseID, int iKeyID, string sKeySn, int iMode, string sInfo)
        {
            try
            {
                if (!this.IsHandleCreated)
                {
                    return;
                }
                lock (sInfo)
                {
                    this.Invoke(new EventHandler(delegate (object sender, EventArgs e)
                    {
                        LogUtil.Log(LogType.SUNVOTE_LOG, string.Format(":===MyKeypadParamCallBack===iBaseID={0}  iMode={1}   sInfo={2}", iBaseID, iMode, sInfo));
                        if (iMode == 35 && SunVoteUtil.BaseType.Equals("200") && SnStuList.Count > 0)
                        {
                            if (sInfo.Equals("FAIL"))
                            {
                                SunVoteItemDeviceInfo stuItemInfo = SnStuList[0] as SunVoteItemDeviceInfo;
                                if (stuItemInfo.TryNum > 2)
                                {
                                    if (SnStuMap.Count > 0)
                                    {
                                        FormTipDialog dialog = new FormTipDialog(this, "答题器异常", (stuItemInfo.TryNum < 6 ? "请确保您的答题器处于点亮状态,并点击重新写入试试!" : "写入姓名失败,请点击确定重新绑定学生与答题器的关系!"), (stuItemInfo.TryNum < 6 ? "重新写入" : "确定"), false, true);
                                        dialog.setAction(delegate ()
                                        {
                                            dialog.Close();
                                            if (stuItemInfo.TryNum >= 6)
                                            {
                                                reBindStudent();
                                            }
                                            else
                                            {
                                                stuItemInfo.TryNum += 1;
                                                writeNextName();
                                            }
                                        });
                                        dialog.Show();
                                    }
                                    else
                                    {
                                        SnStuList.RemoveAt(0);
                                        writeNextName();
                                    }
                                }
                                else
                                {
                                    stuItemInfo.TryNum += 1;
                                    writeNextName();
                                }
                            }
                            else
                            {
                                SnStuList.RemoveAt(0);
                                writeNextName();
                            }
                        }
                    }));
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Writes the head device's name, with null sent as "", to that keypad SN using key id
        /// 65535; its result returns through MyKeypadParamCallBack mode 35. An empty queue finishes
        /// with writeNameOk.
        /// </summary>
        private void writeNextName()
        {
            if (SnStuList.Count > 0)
            {
                SunVoteItemDeviceInfo tempinfo = SnStuList[0] as SunVoteItemDeviceInfo;
                SunVoteUtil.WriteKeypadParam(tempinfo.IBaseID, 65535, tempinfo.KeySN, ParamType.Keypad_UserName, (tempinfo.UserName == null ? "" : tempinfo.UserName));
                return;
            }
            writeNameOk();
        }

        /// <summary>
        /// Keypad press entry. Key 65535 in mode 2 is ignored. In mode 1 with "a,b", b is read as a
        /// number and the press is dropped when a is not "1" and b is outside 2–3.5: "2,3.8" is
        /// dropped, "1,3.8" and "2,3.0" pass. The rest runs on the UI thread and is routed by
        /// SunVoteUtil.MyType.
        /// </summary>
        private void DatiqiCallbackFunction(int iBaseID, int KeyID, String keySN, int iMode, float Time, String sInfo)
        {

            if (!this.IsHandleCreated)
            {
                return;
            }

            if (KeyID == 65535 && iMode == 2)
            {
                return;
            }
            if (iMode == 1)
            {
                if (sInfo.Contains(","))
                {
                    String[] ss = sInfo.Split(',');
                    if (ss.Length > 1)
                    {
                        double volt = double.Parse(ss[1]);
                        if (!ss[0].Equals("1"))
                        {
                            if (volt > 3.5 || volt < 2)
                            {
                                LogUtil.Log(LogType.SUNVOTE_LOG, SunVoteUtil.BaseType + "===DatiqiCallbackFunction=== error ===" + sInfo);
                                return;
                            }
                        }
                    }
                }
            }
            this.Invoke(new EventHandler(delegate (object sender, EventArgs e)
            {
                LogUtil.Log(LogType.SUNVOTE_LOG, $"{SunVoteUtil.BaseType}===DatiqiCallbackFunction==={iBaseID},{KeyID}," + keySN + $", {iMode}, {Time}, {sInfo}");
                // On base type "200" everything from the last comma on is removed, e.g. "2,3.0"
                // becomes "2" and "1:A,9" becomes "1:A".
                if (SunVoteUtil.BaseType.Equals("200") && sInfo.Contains(","))
                {
                    sInfo = sInfo.Substring(0, sInfo.LastIndexOf(","));
                }

                MyVoteType temptype = SunVoteUtil.MyType;
                switch (temptype)
                {
                    case MyVoteType.CHECK_TYPE:
                        checkDatiqiCallbackFunction(iBaseID, KeyID, keySN, iMode, Time, sInfo);
                        break;
                    case MyVoteType.BINDSTU_TYPE:
                        bindStudentsZtDtqCallbackFunction(iBaseID, KeyID, keySN, iMode, Time, sInfo);
                        break;
                    case MyVoteType.KEYPAD_MATCH:
                        keyPadMatchSuccess(iBaseID, KeyID, keySN, iMode, Time, sInfo);
                        break;
                    default: inClassroomCallback(iBaseID, KeyID, keySN, iMode, Time, sInfo); break;
                }
            }));

        }
        /// <summary>
        /// On base type "200" presses from keypads not bound this session are ignored; the rest go
        /// to the handler for the current mode.
        /// </summary>
        private void inClassroomCallback(int iBaseID, int KeyID, String keySN, int iMode, float Time, String sInfo)
        {
            if (SunVoteUtil.BaseType.Equals("200") && !SnStuMap.ContainsKey(keySN))
            {
                return;
            }
            MyVoteType temptype = SunVoteUtil.MyType;
            switch (temptype)
            {
                case MyVoteType.DIANMING_TYPE:
                    dianmingZtDtqCallbackFunction(iBaseID, KeyID, keySN, iMode, Time, sInfo);
                    break;
                case MyVoteType.HONGBAO_TYPE:
                    hongbaoZtDtqCallbackFunction(iBaseID, KeyID, keySN, iMode, Time, sInfo);
                    break;
                case MyVoteType.TIWEN_TYPE:
                    tiwenZtDtqCallbackFunction(iBaseID, KeyID, keySN, iMode, Time, sInfo);
                    break;
                case MyVoteType.EXAM_TYPE:
                    examZtDtqCallbackFunction(iBaseID, KeyID, keySN, iMode, Time, sInfo);
                    break;
                case MyVoteType.GUARD_TEACHER_TYPE:
                    // attackedMonster returning true ends the game; otherwise the page animates
                    // the hit with goAttack. Presses after health reaches 0 are ignored.
                    if (guardTeacherData != null && guardTeacherData.MonsterHasBlood > 0)
                    {
                        if (guardTeacherData.attackedMonster(keySN))
                        {
                            endGuardTeacher();
                        }
                        else
                        {
                            webBrowser1.ObjectForScripting = this;
                            webBrowser1.Document.InvokeScript("goAttack");
                        }
                    }
                    break;
                default: break;
            }
        }
        /// <summary>
        /// Only the first press from each keypad during a match session is reported.
        /// </summary>
        private void keyPadMatchSuccess(int iBaseID, int KeyID, String keySN, int iMode, float Time, String sInfo)
        {
            if (KeyPadMatchList.Contains(keySN))
            {
                return;
            }
            KeyPadMatchList.Add(keySN);
            webBrowser1.Document.InvokeScript("matchSuccess");
        }
        /// <summary>
        /// Any press while checking counts as a working keypad.
        /// </summary>
        private void checkDatiqiCallbackFunction(int iBaseID, int KeyID, String keySN, int iMode, float Time, String sInfo)
        {

            webBrowser1.Document.InvokeScript("showCheckDaTiQiOk");
        }
        /// <summary>
        /// The student chosen on the page at the moment of the press is bound to that keypad SN on
        /// the server. Only base type "200" records the pairing locally, and the map is checked
        /// again in the callback because another press may have bound the same SN meanwhile.
        /// </summary>
        private void bindStudentsZtDtqCallbackFunction(int iBaseID, int KeyID, String keySN, int iMode, float Time, String sInfo)
        {
            if (SnStuMap.ContainsKey(keySN))
            {
                return;
            }
            String studentuid = Convert.ToString(webBrowser1.Document.InvokeScript("getStudentUidToBind"));
            String tobinduname = Convert.ToString(webBrowser1.Document.InvokeScript("getStudentName"));
            Hashtable postDataparam = new Hashtable();
            postDataparam.Add("sn", keySN);
            postDataparam.Add("tvclientcode", GetMacClientIdUtil.getClientId());
            postDataparam.Add("studentuid", studentuid);
            postDataparam.Add("action", "bindstudent");
            QGRequest.BindStudent<object>(this, postDataparam,
                delegate (object data)
                {
                    if (SunVoteUtil.BaseType.Equals("200") && !SnStuMap.ContainsKey(keySN))
                    {
                        webBrowser1.Document.InvokeScript("setStudentBindOk");
                        SnStuMap.Add(keySN, new SunVoteItemDeviceInfo(iBaseID, KeyID, keySN, tobinduname));
                    }
                },
            delegate (string errorcode, string tipmsg)
            {
            });
        }
        /// <summary>
        /// Posts one check-in. istop "1" sends type "frist", "0" sends "last", any other value
        /// "common", together with name, avatar, count and percent.
        /// </summary>
        private void dianmingZtDtqCallbackFunction(int iBaseID, int KeyID, String keySN, int iMode, float Time, String sInfo)
        {
            if (!runkejianid.Equals("0") && !runshijianid.Equals("0"))
            {
                Hashtable param = new Hashtable();
                param.Add("sn", keySN);
                param.Add("tvclientcode", GetMacClientIdUtil.getClientId());
                param.Add("kejianid", runkejianid);
                param.Add("shijianid", runshijianid);
                QGRequest.StudentDianMing<JObject>(this, param,
                    delegate (JObject result)
                    {
                        try
                        {
                            String type = "common";
                            if (result["istop"].ToString().Equals("1"))
                            {
                                type = "frist";
                            }
                            if (result["istop"].ToString().Equals("0"))
                            {
                                type = "last";
                            }
                            webBrowser1.Document.InvokeScript("dianmingEventResult", new object[]
                                {
                                result["studentname"],
                                result["avatar"],
                                type,
                                result["count"],
                                result["percent"]
                                });
                            Mp3PlayerUtil.play("bgmfile/audio_sign_in.mp3");
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex.ToString());
                        }
                    }, delegate (string ecode, string tmsg)
                    {

                    });
            }
        }
        /// <summary>
        /// Needs both ids; the answer sound plays before the post so the press is heard at once,
        /// and the raw sInfo is sent as sjresult.
        /// </summary>
        private void tiwenZtDtqCallbackFunction(int iBaseID, int KeyID, String keySN, int iMode, float Time, String sInfo)
        {
            if (!(runkejianid.Equals("0") || runshijianid.Equals("0")))
            {
                spplayer.SoundLocation = "bgmfile/audio_post_answer.wav";
                spplayer.Play();
                Hashtable param = new Hashtable();
                param.Add("sn", keySN);
                param.Add("tvclientcode", GetMacClientIdUtil.getClientId());
                param.Add("kejianid", runkejianid);
                param.Add("shijianid", runshijianid);
                param.Add("sjresult", sInfo);
                repostTiwenData(0, param);
            }
        }
        /// <summary>
        /// At most three attempts, count 0, 1 and 2; each failure calls this again with count + 1.
        /// </summary>
        private void repostTiwenData(int count, Hashtable paramTable)
        {
            if (count > 2)
            {
                return;   //post tiwen failure
            }
            QGRequest.StudentTiwen<JObject>(this, paramTable,

            delegate (JObject result)
            {
                webBrowser1.Document.InvokeScript("postTiwenResult", new object[]
                    {
                result["uid"]
                    });
                // After the last answer the result page opens 1 s later unless it is already
                // showing, and its show time is stored for endTiwenEvent.
                if (result["islast"].ToString().Equals("1"))
                {
                    Task.Factory.StartNew(() =>
                    {
                        Task.Delay(1000).Wait();
                        this.Invoke(new EventHandler(delegate (object sender, EventArgs e)
                        {
                            if (suitangtiwenResult != null && suitangtiwenResult.IsShowing)
                            {
                                return;
                            }
                            webBrowser1.Document.InvokeScript("showResult", new object[]
                                {
                                        GetMacClientIdUtil.getClientId(),
                                        runshijianid,
                                        runkejianid
                                });
                            suitangtiwenResult = new SuitangtiwenResult();
                            suitangtiwenResult.IsShowing = true;
                            suitangtiwenResult.ShowTime = DateTime.UtcNow;
                        }));
                    });
                }
            },

            delegate (string ecode, string tmsg)
            {
                repostTiwenData(count + 1, paramTable);
            });
        }
        /// <summary>
        /// Only when isget is "0": hb "-1" sends ishongbao "1", and any hb of 0 or more sends "0",
        /// e.g. hb "5" gives "0". The grab sound plays even when the page call fails.
        /// </summary>
        private void hongbaoZtDtqCallbackFunction(int iBaseID, int KeyID, String keySN, int iMode, float Time, String sInfo)
        {
            if (!runkejianid.Equals("0"))
            {
                Hashtable postDataparam = new Hashtable();
                postDataparam.Add("sn", keySN);
                postDataparam.Add("tvclientcode", GetMacClientIdUtil.getClientId());
                postDataparam.Add("kejianid", runkejianid);
                postDataparam.Add("shijianid", runshijianid);
                QGRequest.Student_Get_Hongbao<JObject>(this, postDataparam,
                    delegate (JObject result)
                    {
                        String ishongbao = "0";
                        if (result["isget"].ToString().Equals("0"))
                        {
                            if (result["hb"].ToString().Equals("-1"))  //没抢到红包
                            {
                                ishongbao = "1";
                            }
                            if (int.Parse(result["hb"].ToString()) >= 0)   //抢到红包
                            {
                                ishongbao = "0";
                            }
                            try
                            {
                                webBrowser1.Document.InvokeScript("showWin", new object[]
                                {
                                    result["studentinfo"]["uid"],
                                    result["studentinfo"]["nickname"],
                                    result["studentinfo"]["avatar"],
                                    result["hb"],
                                    ishongbao
                                });
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine(ex.ToString());
                            }
                            Mp3PlayerUtil.play("bgmfile/audio_red_packet_get.mp3");
                        }
                    }, delegate (string ecode, string tmsg)
                    {

                    });
            }

        }

        /// <summary>
        /// Other bases submit every press directly. Base type "200" keeps a table per keypad. A
        /// press starting with "101:" submits the collected answers, e.g. {1:A,2:C} becomes
        /// "1:A,2:C". A keypad's first ordinary press creates a blank table for every question,
        /// stores that answer and submits it right away. A first press that is already "101:" with
        /// three questions sends "1:,2:,3:". Any error drops the press.
        /// </summary>
        private void examZtDtqCallbackFunction(int iBaseID, int KeyID, String keySN, int iMode, float Time, String sInfo)
        {
            if (runkejianid.Equals("0"))
            {
                return;
            }
            try
            {
                if (!SunVoteUtil.BaseType.Equals("200"))
                {
                    SubmitStuAnswer(keySN, sInfo);
                    return;
                }

                if (StuExamMap.ContainsKey(keySN))
                {
                    if (sInfo.StartsWith("101:"))
                    {
                        Hashtable tableres = (Hashtable)StuExamMap[keySN];
                        String studentanswer = "";
                        foreach (Object key in tableres.Keys)
                        {
                            studentanswer += String.Format("{0}:{1} ", key, tableres[key]);
                        }
                        // Pairs are joined by spaces, then the ends are trimmed and the inner
                        // spaces become commas.
                        sInfo = studentanswer.TrimEnd().TrimStart().Replace(" ", ",");
                        SubmitStuAnswer(keySN, sInfo.Trim());
                    }
                    else
                    {
                        Hashtable tableres = (Hashtable)StuExamMap[keySN];
                        String itemNum = sInfo.Split(':')[0];
                        String itemAnswer = sInfo.Split(':')[1];
                        if (tableres.ContainsKey(itemNum))
                        {
                            tableres[itemNum] = itemAnswer;
                        }
                        else
                        {
                            tableres.Add(itemNum, itemAnswer);
                        }
                        StuExamMap[keySN] = tableres;
                    }

                }
                else
                {
                    if (sInfo.StartsWith("101:"))
                    {
                        sInfo = "";
                        for (int i = 0; i < ExamItemNum; i++)
                        {
                            sInfo += $"{i + 1}: ";
                        }
                        sInfo = sInfo.TrimEnd().Replace(" ", ",");
                    }
                    else
                    {
                        Hashtable tableres = new Hashtable();
                        for (int i = 0; i < ExamItemNum; i++)
                        {
                            tableres.Add((i + 1).ToString(), "");
                        }
                        tableres[sInfo.Split(':')[0]] = sInfo.Split(':')[1];
                        StuExamMap.Add(keySN, tableres);
                    }
                    SubmitStuAnswer(keySN, sInfo);
                }
            }
            catch (System.Exception)
            {
            }
        }
        /// <summary>
        /// Wraps one keypad's answer text with the current kejianid and examtype and posts it with
        /// retries.
        /// </summary>
        private void SubmitStuAnswer(String keySN, String sInfo)
        {
            Hashtable param = new Hashtable();
            param.Add("sn", keySN);
            param.Add("tvclientcode", GetMacClientIdUtil.getClientId());
            param.Add("kejianid", runkejianid);
            param.Add("result", sInfo);
            param.Add("examtype", runexamtype);
            repostExamData(0, param);
        }
        /// <summary>
        /// At most three attempts as in repostTiwenData; the page is told only when
        /// isfinishpostexam is "1".
        /// </summary>
        private void repostExamData(int count, Hashtable paramTable)
        {
            if (count > 2)
            {
                return;   //post exam failure
            }
            QGRequest.Student_Exam<JObject>(this, paramTable, delegate (JObject result)
            {
                if (result["isfinishpostexam"].ToString().Equals("1"))
                {
                    webBrowser1.Document.InvokeScript("postExamResult", new object[]
                    {
                    result["studentinfo"]["uid"]
                    });
                }
            },

            delegate (string ecode, string tmsg)
            {
                repostExamData(count + 1, paramTable);
            });
        }
        #endregion


        /// <summary>
        /// The login page gets a fixed client size before centering; every other page keeps its
        /// size and is only centered.
        /// </summary>
        public void resizeForm()
        {
            if (getWebPageName().Equals("login"))
            {
                setLoginFormSize();
            }
            setInCenter();
        }
        private void setLoginFormSize()
        {
            ClientSize = new Size(388, 536);
        }
        /// <summary>
        /// Centers within the working area, e.g. 1920×1040 with a 980×640 form gives (470,200);
        /// StartPosition is set to Manual first so Location is used.
        /// </summary>
        private void setInCenter()
        {
            int screenWidth = SystemInformation.WorkingArea.Width;
            int screenHeight = SystemInformation.WorkingArea.Height;
            int x = (screenWidth - this.Size.Width) / 2;
            int y = (screenHeight - this.Size.Height) / 2;
            StartPosition = FormStartPosition.Manual;
            Location = new Point(x, y);
        }
        /// <summary>
        /// Uses Invoke because callers such as dispatchMsg can run off the UI thread; does nothing
        /// before the handle exists.
        /// </summary>
        public void doMaxWindowsAndMoveTop()
        {
            if (!this.IsHandleCreated)
            {
                return;
            }
            this.Invoke(new EventHandler(delegate (object sender, EventArgs e)
            {
                WindowState = FormWindowState.Maximized;
                TopMost = true;
            }));
        }

        public void cancelToplayer()
        {
            if (!this.IsHandleCreated)
            {
                return;
            }
            this.Invoke(new EventHandler(delegate (object sender, EventArgs e)
            {
                // Setting TopMost true then false raises the window once and then lets other
                // windows cover it again.
                TopMost = true;
                TopMost = false;
            }));
        }
        /// <summary>
        /// Asks the page for its name with one null argument; resizeForm compares the result with
        /// "login".
        /// </summary>
        public string getWebPageName()
        {
            return (string)this.webBrowser1.Document.InvokeScript("getPageName", new object[1]);
        }
        #region zoom metting
        /// <summary>
        /// Builds a meeting protocol link from the id, or uses zoom_uri when given, and opens it in
        /// a hidden WebBrowser added to the form so the system protocol handler starts.
        /// </summary>
        public void JoinZoomMetting(string myzoomid, String zoom_uri)
        {
            Uri zoomuri = new Uri("zoommtg://zoom.us/join?action=join&confno=" + myzoomid);
            if (!string.IsNullOrEmpty(zoom_uri))
            {
                zoomuri = new Uri(zoom_uri);
            }
            if (zoomuri != null)
            {
                WebBrowser zoomBrowser = new WebBrowser();
                zoomBrowser.Navigate(zoomuri);
                zoomBrowser.Visible = false;
                this.Controls.Add(zoomBrowser);
            }
            else
            {
                String zoomPath = GetZoomPathUtil.GetZoom();
                if (!string.IsNullOrEmpty(zoomPath))
                {
                    Process.Start(zoomPath + "\\Zoom.exe");
                }
                else
                {
                    MessageBox.Show("您的电脑还没有安装Zoom,请下载并安装Zoom!\n如果已经安装请打开并手动进入教室");
                }
            }
        }
        #endregion
        private void webBrowser1_Navigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            Console.WriteLine($"sender=={sender}  e=={e}");
        }

        /// <summary>
        /// The result comes back asynchronously through SunVoteConnectCallback.
        /// </summary>
        public void connectSunVote()
        {
            SunVoteUtil.Connect();
        }

        /// <summary>
        /// Stops the MQTT thread, the HTTP poller and base voting on every call, whatever disposing
        /// is.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            MqttThreadInstance.getInstance().destory();
            GetClassRoomMqttMsgUtil.getInstance().stop();
            SunVoteUtil.VoteStopA();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lime is both the back color and the transparency key, so lime areas are see-through;
        /// with no border, moving the window relies on the page calling the Drag methods.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WebMain));
            this.webBrowser1 = new System.Windows.Forms.WebBrowser();
            this.SuspendLayout();
            // 
            // webBrowser1
            // 
            this.webBrowser1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webBrowser1.Location = new System.Drawing.Point(0, 0);
            this.webBrowser1.MinimumSize = new System.Drawing.Size(20, 20);
            this.webBrowser1.Name = "webBrowser1";
            this.webBrowser1.Size = new System.Drawing.Size(980, 640);
            this.webBrowser1.TabIndex = 0;
            this.webBrowser1.WebBrowserShortcutsEnabled = false;
            this.webBrowser1.Navigated += new System.Windows.Forms.WebBrowserNavigatedEventHandler(this.webBrowser1_Navigated);
            // 
            // WebMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Lime;
            this.ClientSize = new System.Drawing.Size(980, 640);
            this.Controls.Add(this.webBrowser1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "WebMain";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "WebMain";
            this.TransparencyKey = System.Drawing.Color.Lime;
            this.Load += new System.EventHandler(this.WebMain_Load);
            this.ResumeLayout(false);
        }
    }
}
