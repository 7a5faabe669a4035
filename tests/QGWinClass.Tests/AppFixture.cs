using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using QGWinClass;
using QGWinClass.utils;
using Xunit;

namespace QGWinClass.Tests
{
    /// <summary>
    /// Runs the program's window on its own thread, as Program.Main does, against the stand-ins that test.sh starts.
    /// </summary>
    public class AppFixture : IDisposable
    {
        public const String ClassroomId = "301";
        public const String Student1Sn = "00A1B2C3";
        public const String Student2Sn = "00A1B2C4";
        public WebMain Window;

        public AppFixture()
        {
            // Relative paths then resolve next to the test binaries, whatever folder the runner
            // started in.
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            if (Directory.Exists(LogUtil.LogPath))
            {
                // Old logs are removed so that Count sees only this run's lines.
                Directory.Delete(LogUtil.LogPath, true);
            }
            ManualResetEventSlim loaded = new ManualResetEventSlim();
            Thread ui = new Thread(() =>
            {
                // the page's missing script (Document is null here) throws on the window's thread: keep the loop running
                Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
                Application.ThreadException += (sender, e) => Console.WriteLine("window thread: " + e.Exception.Message);
                Window = new WebMain();
                Window.Load += (sender, e) => loaded.Set();
                Application.Run(Window);
            });
            // Windows Forms needs a single-threaded apartment for the window and its message loop.
            ui.SetApartmentState(ApartmentState.STA);
            // As a background thread, a window that never closes cannot keep the test process
            // alive.
            ui.IsBackground = true;
            ui.Start();
            Assert.True(loaded.Wait(30000), "the window did not load");
        }

        // the base's type as it reports it; read again on a connect outside the classroom
        public void UseBase(String type)
        {
            Environment.SetEnvironmentVariable("SUNVOTE_BASE_TYPE", type);
            Ui(() => Window.connectSunVote());
            WaitFor(() => SunVoteUtil.BaseType == type, "base type " + type);
        }

        // the page's calls on entering the classroom: bind the client, then finish binding the students
        // on base "200" only keypads bound in this lesson count: they are pressed, then their names written
        public void EnterClassroom(params String[] boundSns)
        {
            // The count is taken before the call, so the wait looks for a new success line and not
            // an earlier one.
            int connected = Count(LogType.MQTT_LOG, "连接MQTT 成功");
            Ui(() => Window.startBindStudents("7", ClassroomId, "k1"));
            WaitFor(() => Count(LogType.MQTT_LOG, "连接MQTT 成功") > connected, "MQTT connected");
            foreach (String sn in boundSns)
            {
                SeedBoundKeypad(sn, "学生" + sn);
                // The press uses key 9 in mode 1, so the callback line to wait for carries base 1,
                // key 9 and this serial number.
                Press(9, sn, 1, "1,3.0");
                WaitFor(() => Log(LogType.SUNVOTE_LOG).Contains("DatiqiCallbackFunction===1,9," + sn), "the bound keypad");
            }
            Ui(() => Window.bindStudentsComplete(ClassroomId));
            // The flag is read through Ui because the window's thread owns the form.
            WaitFor(() => !Ui(() => Field<Boolean>("IsBindingStu")), "the students bound");
        }

        // the binding that the page's getStudentUidToBind makes on base "200" (the page is not here)
        public void SeedBoundKeypad(String sn, String name)
        {
            Ui(() => Field<System.Collections.Hashtable>("SnStuMap")[sn] = new SunVoteItemDeviceInfo(1, 1, sn, name));
        }

        public T Field<T>(String name)
        {
            // The field is found by name through reflection. A renamed field gives null here and a
            // NullReferenceException at run time.
            return (T)typeof(WebMain).GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Window);
        }

        public static FormTipDialog TipDialog(String message)
        {
            return OpenForm<FormTipDialog>(f => f.Controls.OfType<Label>().Any(l => l.Text.Contains(message)));
        }

        public void Press(FormTipDialog dialog)
        {
            Ui(() => dialog.Controls.OfType<Button>().First().PerformClick());
        }

        public static T OpenForm<T>(Func<T, Boolean> match) where T : Form
        {
            T found = null;
            WaitFor(() => (found = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible && match(f))) != null, "a " + typeof(T).Name);
            return found;
        }

        // the page's exitClassroom, and the names cleared from the keypads after it
        public void LeaveClassroom()
        {
            // The base type is read before leaving. On base "200" the sign is a new "SetBaseKeepOn
            // 0" in the SDK log, on other bases a new getclassroomstatus.php request.
            Boolean base200 = SunVoteUtil.BaseType == "200";
            int cleared = base200 ? Count(LogType.SDK_LOG, "SetBaseKeepOn 0") : Count(LogType.HTTP_LOG, "getclassroomstatus.php");
            Ui(() => Window.exitClassroom());
            WaitFor(() => (base200 ? Count(LogType.SDK_LOG, "SetBaseKeepOn 0") : Count(LogType.HTTP_LOG, "getclassroomstatus.php")) > cleared, "the bindings cleared");
        }

        public void Ui(Action action)
        {
            // Invoke blocks until the action has run on the window's thread, and its exception
            // reaches the caller.
            Window.Invoke(action);
        }

        public T Ui<T>(Func<T> func)
        {
            return (T)Window.Invoke(func);
        }

        public static void WaitFor(Func<Boolean> condition, String what, int milliseconds = 15000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                // A condition already true returns at once. Otherwise it is polled every 100 ms
                // until the limit, 15 s by default.
                Assert.True(watch.ElapsedMilliseconds < milliseconds, "timed out waiting for " + what);
                Thread.Sleep(100);
            }
        }

        // what the program wrote to one of its logs, and what a stand-in printed (test.sh's run folder)
        public static String Log(LogType type)
        {
            // Files are named after the type and today's date, as in SDK_LOG_yyyyMMdd.log. A run
            // that crosses midnight reads the new day's file.
            String file = Path.Combine(LogUtil.LogPath, type + "_" + DateTime.Now.ToString("yyyyMMdd") + ".log");
            return File.Exists(file) ? ReadShared(file) : "";
        }

        public static int Count(LogType type, String text)
        {
            return Count(Log(type), text);
        }

        private static int Count(String output, String text)
        {
            int count = 0;
            // The search resumes one character after each match, so overlapping matches count:
            // "aa" occurs twice in "aaa".
            for (int at = output.IndexOf(text); at >= 0; at = output.IndexOf(text, at + 1))
            {
                count++;
            }
            return count;
        }

        public static String StandInOutput(String name)
        {
            return ReadShared(Path.Combine(Environment.GetEnvironmentVariable("QG_RUN_DIR"), name + ".log"));
        }

        private static String ReadShared(String file)
        {
            // FileShare.ReadWrite lets the file be read while the writer still holds it open.
            using (StreamReader reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                return reader.ReadToEnd();
            }
        }

        // a student's keypad press, sent to the base stand-in
        public static void Press(int keyId, String sn, int mode, String answer)
        {
            using (TcpClient client = new TcpClient("127.0.0.1", Int32.Parse(Environment.GetEnvironmentVariable("SUNVOTE_KEYPAD_PORT") ?? "7070")))
            {
                // This is one line of the form "<keyId> <keySN> <mode> <answer>", ended by a
                // newline.
                byte[] line = Encoding.UTF8.GetBytes(keyId + " " + sn + " " + mode + " " + answer + "\n");
                client.GetStream().Write(line, 0, line.Length);
            }
        }

        // the teacher's classroom event, published on the broker
        public static void Publish(String json)
        {
            Process pub = Process.Start(new ProcessStartInfo("mosquitto_pub", "-h 127.0.0.1 -q 1 -t shuangshitvmqtopic/" + ClassroomId + " -m '" + json + "'") { UseShellExecute = false });
            pub.WaitForExit();
            Assert.Equal(0, pub.ExitCode);
        }

        // the broker that test.sh started, stopped and started again
        public static void StopBroker()
        {
            // pkill -f matches the whole command line, so only the broker started with
            // stubs/mosquitto.conf is stopped.
            Run("pkill", "-f \"mosquitto -c .*stubs/mosquitto.conf\"");
        }

        public static void StartBroker()
        {
            String conf = Path.Combine(Environment.GetEnvironmentVariable("QG_RUN_DIR"), "..", "stubs", "mosquitto.conf");
            int following = Following();
            Run("sh", "-c 'mosquitto -c " + conf + " > /dev/null 2>&1 &'");
            WaitFor(() => Following() > following, "the server following the broker again");
        }

        private static int Following()
        {
            return Count(StandInOutput("server"), "following shuangshitvmqtopic/");
        }

        // the school's server out of reach while the action runs: its addresses go through a proxy that nothing answers
        public static void ServerOutOfReach(Action action)
        {
            IWebProxy proxy = WebRequest.DefaultWebProxy;
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:9");
            try
            {
                action();
            }
            finally
            {
                // The earlier proxy is restored even when the action throws.
                WebRequest.DefaultWebProxy = proxy;
            }
        }

        // test.sh's link qgnet0, the tests' only network besides loopback: "up" or "down"
        public static void SetLink(String state)
        {
            Run("ip", "link set qgnet0 " + state);
        }

        private static void Run(String command, String arguments)
        {
            Process.Start(new ProcessStartInfo(command, arguments) { UseShellExecute = false }).WaitForExit();
        }

        public void Dispose()
        {
            // ExitThread ends the message loop on the window's own thread.
            Ui(() => Application.ExitThread());
        }
    }

    /// <summary>
    /// xUnit creates one AppFixture for all tests in the "app" collection and disposes it after the
    /// last one.
    /// </summary>
    [CollectionDefinition("app")]
    public class AppCollection : ICollectionFixture<AppFixture>
    {
    }
}
