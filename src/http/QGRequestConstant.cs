using System;

namespace QGWinClass.http
{
    public class QGRequestConstant
    {
        /// <summary>
        /// QG_DOMAIN overrides the API base and must end with '/', because paths are appended
        /// directly. Static fields initialise in textual order, so DOMAIN must stay above the URLs
        /// that use it.
        /// </summary>
        private static String DOMAIN = Environment.GetEnvironmentVariable("QG_DOMAIN") ?? "https://api.classroom.example/";
        /// <summary>
        /// QGRequestClient matches GETMQTT and GET_EMAIL by prefix to keep their response bodies
        /// out of the logs.
        /// </summary>
        public static String GETMQTT = DOMAIN + "qgclient/getaccessidkey.php";
        //绑定窗口客户端
        public static String BIND_WIN_CLIENT = DOMAIN+"dualteachersys/winsys/api_bindwinclient.php";
        //开始绑定学生客户端
        public static String BIND_STUDENT = DOMAIN + "dualteachersys/winsys/api_execsunvotecommand.php";
        //完成绑定学生客户端
        public static String BIND_STUDENT_COMPLETE = DOMAIN + "dualteachersys/winsys/api_bindstudentok.php";
        //开始点名
        public static String STUDENT_DIANMING = DOMAIN + "dualteachersys/winsys/api_execdianming.php";
        //获取点名结果
        public static String STUDENT_DIANMING_RESULT = DOMAIN + "dualteachersys/winsys/api_dianmingresult.php";
        //随堂提问
        public static String STUDENT_SUITANGTIWEN = DOMAIN + "dualteachersys/winsys/api_exectiwen.php";
        //随堂提问得分结果
        public static String STUDENT_SUITANGTIWEN_RESULT = DOMAIN + "dualteachersys/winsys/api_gettiweneventresult.php";
       //发送红包
       public static String STUDENT_GET_HONGBAO = DOMAIN + "dualteachersys/winsys/api_exechongbao.php";
        //随堂测
        public static String STUDENT_EXAM = DOMAIN + "dualteachersys/winsys/api_execexam.php";
        //获取邮箱地址
        public static String GET_EMAIL = DOMAIN + "dualteachersys/winsys/getemailinfo.php";


      

      

        



        //调用获取课堂的状态（如：是否开启课堂，是否在随堂测中）
        public static String GET_CLASSROOM_STATUS = DOMAIN + "dualteachersys/winsys/getclassroomstatus.php";


    }
}
