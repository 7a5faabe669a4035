using System;
using static QGWinClass.utils.SunVoteDll;

namespace QGWinClass.utils
{
    /// <summary>
    /// SunVote基站与答题器的操作
    /// </summary>
    public class SunVoteUtil
    {
        //0：当前连接的基站
        private static int baseId = 0;
        /// <summary>
        /// baseId starts at 0 and is replaced by SetExamType with the id of the reporting base.
        /// Every call here uses it, except WriteHDParam and WriteKeypadParam, which take their own
        /// id.
        /// </summary>
        private static Boolean isConnected = false;
        private static Boolean isCheckSunVote = false;
        /// <summary>
        /// myType is set by startVote and goes back to NORMAL in VoteStopA and DisConnect.
        /// </summary>
        private static MyVoteType myType = MyVoteType.NORMAL;
        private static String baseType = "";

        public static Boolean IsConnected
        {
            get { return isConnected; }
        }
        public static Boolean IsCheckSunVote
        {
            get { return isCheckSunVote; }
        }
        public static MyVoteType MyType
        {
            get { return myType; }
        }
        public static String BaseType
        {
            get { return baseType; }
        }

        public static void InitSunVote(ConnectEventCallbackDelegate connect, KeyEventCallbackDelegate key, KeypadParamCallBack keypadParam,
            HDParamEventCallbackDelegate hdParam, LogEventCallbackDelegate log)
        {
            SunVoteDll.SetCallbacks(connect, key, keypadParam, hdParam, log);
        }

        public static void SetIsConnected(Boolean connected)
        {
            isConnected = connected;
        }

        public static void SetIsCheckSunVote(Boolean check)
        {
            isCheckSunVote = check;
        }

        public static void Connect()
        {
            LogUtil.Log(LogType.SUNVOTE_LOG, "Connect==" + SunVoteDll.Connect(baseId));
        }

        public static void DisConnect()
        {
            // The vote type is cleared before the SDK call, so no vote type survives a disconnect.
            myType = MyVoteType.NORMAL;
            SunVoteDll.DisConnect(baseId);
        }

        public static int CheckBaseConnectionA()
        {
            return SunVoteDll.CheckBaseConnection(baseId);
        }

        /// <summary>
        /// 基站回传的类型（HD参数33）
        /// </summary>
        public static void SetExamType(int iBaseID, String sInfo)
        {
            baseId = iBaseID;
            // A null type becomes "", so BaseType is never null.
            baseType = sInfo ?? "";
        }

        public static void ReadHDParam()
        {
            //33：基站类型 19：答题器反馈设置 37：答题器关机设置
            foreach (int mode in new int[] { 33, 19, 37 })
            {
                // The three reads go out in the order 33, 19, 37, and their return values are
                // ignored.
                SunVoteDll.ReadHDParam(baseId, mode);
            }
        }

        public static void WriteHDParam(int iBaseID, ParamType paramType, String value)
        {
            // The enum's integer value is the parameter mode passed to the SDK.
            SunVoteDll.WriteHDParam(iBaseID, (int)paramType, value);
        }

        public static void WriteKeypadParam(int iBaseID, int keyId, String keySN, ParamType paramType, String value)
        {
            SunVoteDll.WriteKeypadParam(iBaseID, keyId, keySN, (int)paramType, value);
        }

        public static void SetBaseKeepOn(Boolean keepOn)
        {
            // The SDK takes 1 for on and 0 for off.
            SunVoteDll.SetBaseKeepOn(baseId, keepOn ? 1 : 0);
        }

        public static void StartZtDatiqiCheck()
        {
            startVote(MyVoteType.CHECK_TYPE, "");
        }
        public static void StartBindStudents()
        {
            startVote(MyVoteType.BINDSTU_TYPE, "");
        }
        public static void StartKeyPadMatch()
        {
            startVote(MyVoteType.KEYPAD_MATCH, "");
        }
        public static void StartDianmingEvent()
        {
            startVote(MyVoteType.DIANMING_TYPE, "");
        }
        public static void StartTiwenEvent()
        {
            startVote(MyVoteType.TIWEN_TYPE, "");
        }
        public static void StartHongbaoMstToKeyPad()
        {
            startVote(MyVoteType.HONGBAO_TYPE, "");
        }
        public static void StartExamEvent(int questions)
        {
            // The question count goes to the base as its setting text, so 10 becomes "10".
            startVote(MyVoteType.EXAM_TYPE, questions.ToString());
        }
        public static void StartGuardTeacher()
        {
            startVote(MyVoteType.GUARD_TEACHER_TYPE, "");
        }

        public static void VoteStopA()
        {
            myType = MyVoteType.NORMAL;
            SunVoteDll.VoteStop(baseId);
        }

        private static void startVote(MyVoteType type, String setting)
        {
            // myType changes before VoteStart. It keeps the new type even when VoteStart reports
            // failure, because the result is only logged.
            myType = type;
            int result = SunVoteDll.VoteStart(baseId, (int)type, setting);
            LogUtil.Log(LogType.SUNVOTE_LOG, "VoteStart==" + type + "==" + result);
        }
    }
}
