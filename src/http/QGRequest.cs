using System;
using System.Collections;
using System.Windows.Forms;
using QGWinClass.http.httpentity;
using QGWinClass.mqtt;
using QGWinClass.utils;

namespace QGWinClass.http
{
    /// <summary>
    /// Each method builds a GET URL from a QGRequestConstant endpoint plus query parameters. It
    /// then passes the URL, the form and both callbacks to QGRequestClient.getMethod, which parses
    /// the response into T.
    /// </summary>
    public class QGRequest
    {
        public static void TestHttp(String code)
        {
            // The code is concatenated into the query as given, and both callbacks are null.
            QGRequestClient.getMethod<Object>(null, "http://api.classroom.example/dualteachersys/winsys/getclassstudentlist.php?tvclientcode=" + code + "&listtype=inclass",null,null);
           

        }
        public static void GetMqttConstant<T>(Form form, Action<T> successAction, Action<String,String> failureAction)
        {
            Hashtable paramTable = new Hashtable();
            // The endpoint is always asked with business=jalnerianewmqtt and no other parameters.
            paramTable.Add("business", "jalnerianewmqtt");
            QGRequestClient.getMethod<T>(form, FormatGetMethodUrl(QGRequestConstant.GETMQTT, paramTable), successAction, failureAction);
          
        }
        /// <summary>
        /// 绑定应答客户端
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="form"></param>
        /// <param name="paramTable"></param>
        /// <param name="successAction"></param>
        /// <param name="failureAction"></param>
        public static void BindWinClient<T>(Form form, Hashtable paramTable, Action<T> successAction, Action<String, String> failureAction)
        {
            QGRequestClient.getMethod<T>(form, FormatGetMethodUrl(QGRequestConstant.BIND_WIN_CLIENT, paramTable), successAction, failureAction);

        }
        /// <summary>
        /// 进入教室后开始绑定学生
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="form"></param>
        /// <param name="paramTable"></param>
        /// <param name="successAction"></param>
        /// <param name="failureAction"></param>
        public static void BindStudent<T>(Form form, Hashtable paramTable, Action<T> successAction, Action<String, String> failureAction)
        {
            QGRequestClient.getMethod<T>(form, FormatGetMethodUrl(QGRequestConstant.BIND_STUDENT, paramTable), successAction, failureAction);

        }
        public static void BindStudentComplete<T>(Form form, Hashtable paramTable, Action<T> successAction, Action<String, String> failureAction)
        {
            QGRequestClient.getMethod<T>(form, FormatGetMethodUrl(QGRequestConstant.BIND_STUDENT_COMPLETE, paramTable), successAction, failureAction);

        }
        /// <summary>
        /// 开始点名
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="form"></param>
        /// <param name="paramTable"></param>
        /// <param name="successAction"></param>
        /// <param name="failureAction"></param>
        public static void StudentDianMing<T>(Form form, Hashtable paramTable, Action<T> successAction, Action<String, String> failureAction)
        {
            QGRequestClient.getMethod<T>(form, FormatGetMethodUrl(QGRequestConstant.STUDENT_DIANMING, paramTable), successAction, failureAction);

        }
        /// <summary>
        /// 获得点名结果
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="form"></param>
        /// <param name="paramTable"></param>
        /// <param name="successAction"></param>
        /// <param name="failureAction"></param>
        public static void StudentDianmingResult<T>(Form form, Hashtable paramTable, Action<T> successAction, Action<String, String> failureAction)
        {
            QGRequestClient.getMethod<T>(form, FormatGetMethodUrl(QGRequestConstant.STUDENT_DIANMING_RESULT, paramTable), successAction, failureAction);

        }
        /// <summary>
        /// 课堂提问
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="form"></param>
        /// <param name="paramTable"></param>
        /// <param name="successAction"></param>
        /// <param name="failureAction"></param>
        public static void StudentTiwen<T>(Form form, Hashtable paramTable, Action<T> successAction, Action<String, String> failureAction)
        {
            QGRequestClient.getMethod<T>(form, FormatGetMethodUrl(QGRequestConstant.STUDENT_SUITANGTIWEN, paramTable), successAction, failureAction);

        }
        /// <summary>
        /// 获得课堂提问结果
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="form"></param>
        /// <param name="paramTable"></param>
        /// <param name="successAction"></param>
        /// <param name="failureAction"></param>
        public static void Student_Get_Tiwen_Result<T>(Form form, Hashtable paramTable, Action<T> successAction, Action<String, String> failureAction)
        {
            QGRequestClient.getMethod<T>(form, FormatGetMethodUrl(QGRequestConstant.STUDENT_SUITANGTIWEN_RESULT, paramTable), successAction, failureAction);

        }
        /// <summary>
        /// 获取红包得分者
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="form"></param>
        /// <param name="paramTable"></param>
        /// <param name="successAction"></param>
        /// <param name="failureAction"></param>
        public static void Student_Get_Hongbao<T>(Form form, Hashtable paramTable, Action<T> successAction, Action<String, String> failureAction)
        {
            QGRequestClient.getMethod<T>(form, FormatGetMethodUrl(QGRequestConstant.STUDENT_GET_HONGBAO, paramTable), successAction, failureAction);

        }
        /// <summary>
        /// 开始随堂测
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="form"></param>
        /// <param name="paramTable"></param>
        /// <param name="successAction"></param>
        /// <param name="failureAction"></param>
        public static void Student_Exam<T>(Form form, Hashtable paramTable, Action<T> successAction, Action<String, String> failureAction)
        {
            QGRequestClient.getMethod<T>(form, FormatGetMethodUrl(QGRequestConstant.STUDENT_EXAM, paramTable), successAction, failureAction);

        }
        public static void Get_Mail_Password<T>(Form form, Action<T> successAction, Action<String, String> failureAction)
        {
            // The constant goes to getMethod as it is, without FormatGetMethodUrl, so no query is
            // added and no spaces are stripped.
            QGRequestClient.getMethod<T>(form,  QGRequestConstant.GET_EMAIL, successAction, failureAction);

        }
        /// <summary>
        /// 调用获取课堂的状态（如：是否开启课堂，是否在随堂测中）
        /// </summary>
        /// <param name="form"></param>
        /// <param name="succussAction"></param>
        /// <param name="failureAction"></param>
        public static void GetClassroomEventOrExamStatus(Form form,Action<MqttMsgEntity> succussAction, Action<String, String> failureAction)
        {
            Hashtable paramTable = new Hashtable();
            // The server identifies this client by the id from GetMacClientIdUtil, sent as
            // tvclientcode. The response is parsed as MqttMsgEntity.
            paramTable.Add("tvclientcode", GetMacClientIdUtil.getClientId());
            QGRequestClient.getMethod<MqttMsgEntity>(form, FormatGetMethodUrl(QGRequestConstant.GET_CLASSROOM_STATUS, paramTable), succussAction, failureAction);

        }
        /// <summary>
        /// Appends every table entry as key=value after a "?" and joins the pairs with "&amp;".
        /// Keys must be strings or the loop cast throws. Hashtable order is not defined, so {a:1,
        /// b:2} may give "url?a=1&amp;b=2" or "url?b=2&amp;a=1". Values pass through String.Format,
        /// so a null value becomes an empty string.
        /// </summary>
        private static String FormatGetMethodUrl(String url, Hashtable paramTable)
        {
            if (paramTable != null && paramTable.Count > 0)
            {
                String paramStr = "";
                foreach (String key in paramTable.Keys)
                {
                    paramStr += String.Format("&{0}={1}", key, paramTable[key]);
                }
                if (!String.IsNullOrEmpty(paramStr))
                {
                    // Substring(1) drops the leading "&" of the first pair.
                    url = url + "?" + paramStr.Substring(1);
                }
            }
            // Every space is stripped from the whole URL, values included: a value of "a b" is
            // sent as "ab". This also applies when the table is null or empty, which otherwise
            // leaves the URL as it is.
            url = url.Replace(" ", "");
            return url;
        }


    }
}
