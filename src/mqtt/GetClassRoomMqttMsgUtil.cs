using System;
using System.Threading;
using QGWinClass.http;

namespace QGWinClass.mqtt
{
    /// <summary>
    /// MQTT断开时，定时通过HTTP获取课堂的最新事件
    /// </summary>
    class GetClassRoomMqttMsgUtil
    {
        private static GetClassRoomMqttMsgUtil instance;
        private Action<MqttMsgEntity, String> action;
        private WebMain webMain;
        private Thread thread;
        private volatile Boolean running;

        private GetClassRoomMqttMsgUtil()
        { }
        public static GetClassRoomMqttMsgUtil getInstance()
        {
            if (instance == null)
            {
                instance = new GetClassRoomMqttMsgUtil();
            }
            return instance;
        }
        public void setAction(Action<MqttMsgEntity, String> action)
        {
            this.action = action;
        }
        public void setWebMain(WebMain webMain)
        {
            this.webMain = webMain;
        }
        /// <summary>
        /// Starts polling on a background thread. A second call while running does nothing.
        /// </summary>
        public void getMqttMsg()
        {
            if (running)
            {
                return;
            }
            running = true;
            thread = new Thread(run);
            thread.IsBackground = true;
            thread.Start();
        }
        /// <summary>
        /// Only clears the flag. The loop exits after its current sleep, and later results are
        /// dropped by the running check.
        /// </summary>
        public void stop()
        {
            running = false;
        }
        private void run()
        {
            // The thread check makes a loop left over from an earlier start exit once stop() and
            // getMqttMsg() have replaced it with a new thread.
            while (running && thread == Thread.CurrentThread)
            {
                QGRequest.GetClassroomEventOrExamStatus(webMain, delegate (MqttMsgEntity data)
                {
                    if (running && action != null)
                    {
                        action.Invoke(data, "HTTP");
                    }
                },
                delegate (String code, String desc)
                {
                });
                // One poll every 3 seconds.
                Thread.Sleep(3000);
            }
        }
    }
}
