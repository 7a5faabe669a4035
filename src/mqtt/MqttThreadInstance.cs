using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using QGWinClass.http;
using QGWinClass.http.httpentity;

namespace QGWinClass.mqtt
{
    /// <summary>
    /// Single instance that runs the MQTT connect and reconnect loop on its own thread, and passes
    /// events onto the form's UI thread.
    /// </summary>
    class MqttThreadInstance
    {
        private Thread thread;
        private Form form;
        private MqttParamsEntity mqttParams;
        public Action<Boolean, String> MqttConnectionAction;
        public Action<MqttMsgEntity> MsgReceivedAction;
        private MqttThreadInstance()
        { }
        private static MqttThreadInstance instance;

        private Boolean running;
        public static MqttThreadInstance getInstance() {
            if (instance == null) { instance = new MqttThreadInstance(); }
            return instance;
        }
        public void start(Form form,MqttParamsEntity mqttParams, Action<bool, string> connectionAction, Action<MqttMsgEntity> receivedAction)
        {
            // While running, a repeated start is ignored, and the first form and callbacks stay in
            // use.
            if (!running)
            {
                this.form = form;
                this.MqttConnectionAction = connectionAction;
                this.MsgReceivedAction = receivedAction;
                this.mqttParams = mqttParams;
                //启动线程
                running = true;
                thread = new Thread(run);
                thread.Start();
            }
        }
        private void run()
        {
            try
            {
                MqttClientUtil.getInstance().mqttParams = mqttParams;
                // Handlers are attached before Connect. Each run adds them again, so destory must
                // remove them first or they would fire twice.
                MqttClientUtil.getInstance().MqttConnectionDelegate += MqttConnectionDelegate;
                MqttClientUtil.getInstance().MsgReceivedDelegate += MsgReceivedDelegate;
                Console.WriteLine("start connect====" + Thread.CurrentThread.GetHashCode());
                if (MqttClientUtil.getInstance().Connect())
                {
                    MqttConnectionDelegate(true, "连接成功");
                }
                Console.WriteLine("end connect====" + Thread.CurrentThread.GetHashCode());
                while (running)
                {
                    // Every 5 seconds it checks the link and reconnects only when M2Mqtt reports
                    // it is not connected and running.
                    if (!uPLibrary.Networking.M2Mqtt.MqttConfig.IsMqttConnectedAndRunning && MqttClientUtil.getInstance().ReConnectMqtt())
                    {
                        MqttConnectionDelegate(true, "重连成功");
                    }
                    // Skips the sleep once destory has cleared running.
                    if (running)
                    {
                        Thread.Sleep(5000);
                    }
                }
            }
            catch (Exception)
            { }
        }
        public void destory()
        {
            Console.WriteLine("come in the method destory of MqttThread");
            // running is cleared first so the loop exits and a later start is allowed again.
            running = false;
            if (thread != null)
            {
                thread.Abort();
                thread = null;
            }
            MqttClientUtil.getInstance().MqttConnectionDelegate -= MqttConnectionDelegate;
            MqttClientUtil.getInstance().MsgReceivedDelegate -= MsgReceivedDelegate;
            //断开MQTT
            MqttClientUtil.getInstance().Disconnect();
        }
        private void MsgReceivedDelegate(MqttMsgEntity msgEntity)
        {
            Console.WriteLine("MsgReceivedDelegate thread====" + Thread.CurrentThread.GetHashCode());
            if (MsgReceivedAction == null) { return; }

            // form.Invoke blocks until the UI thread runs the action, so it is done on a pool task
            // rather than the MQTT thread. Messages are dropped while the form has no window
            // handle.
            Task.Factory.StartNew(() => {
                Console.WriteLine("come in the method MsgReceivedDelegate=" + msgEntity.Liveaction);
                if (form != null && form.IsHandleCreated)
                {
                    form.Invoke(new Action(() => {
                        MsgReceivedAction.Invoke(msgEntity);
                    }));
                }
            });
           
        }
        private void MqttConnectionDelegate(Boolean status, String tip)
        {
            Console.WriteLine("MqttConnectionDelegate thread====" + Thread.CurrentThread.GetHashCode());
            if (MqttConnectionAction == null) { return; }
            // Same as for messages: status changes are dropped when the form has no handle.
            Task.Factory.StartNew(() => {
            Console.WriteLine("come in the method MqttConnectionDelegate=" + status.ToString());
            if (form != null && form.IsHandleCreated)
            {
                form.Invoke(new Action(() => {
                    MqttConnectionAction.Invoke(status, tip);
                }));
            }
            });
            
        }
    }

}
