using System;
using System.Text;
using uPLibrary.Networking.M2Mqtt;
using uPLibrary.Networking.M2Mqtt.Messages;
using System.Security.Cryptography;
using Newtonsoft.Json;
using QGWinClass.utils;
using QGWinClass.http.httpentity;
using QGWinClass.http;

namespace QGWinClass.mqtt
{
    /// <summary>
    /// Singleton around one M2Mqtt client subscribed to parentTopic/Classroomid. mqttParams must be
    /// set before Connect.
    /// </summary>
    public class MqttClientUtil
    {
        private string parentTopic;
        private string clientId;
        private MqttClient mqttclient;
        public Action<Boolean, String> MqttConnectionDelegate;
        public Action<MqttMsgEntity> MsgReceivedDelegate;
        private bool canReconnect = true;
        public MqttParamsEntity mqttParams;
        private static MqttClientUtil instance;
        public static MqttClientUtil getInstance()
        {
            if (instance == null)
            {
                instance = new MqttClientUtil();
            }
            return instance;
        }
        private MqttClientUtil()
        {
            parentTopic = "shuangshitvmqtopic";
            // The id is fixed per machine. The MQTT protocol makes a broker drop an existing
            // session when another connects with the same client id.
            clientId = "GID_TMMSG@@@" + GetMacClientIdUtil.getClientId();
        }

        /// <summary>
        /// Clears canReconnect first, so the ConnectionClosed handler clears mqttParams and drops
        /// the client instead of reconnecting.
        /// </summary>
        public void Disconnect()
        {
            canReconnect = false;
            if(mqttclient!=null)
            {
                mqttclient.MqttMsgPublishReceived -= mqttMsgPublishReceived;
                if (mqttclient.IsConnected)
                {
                    if (!String.IsNullOrEmpty(mqttParams.Classroomid))
                    {
                        mqttclient.Unsubscribe(new string[] { parentTopic + "/" + mqttParams.Classroomid });
                    }
                    mqttclient.Disconnect();
                }
                else
                {
                    //未连接时不会触发ConnectionClosed，在此丢弃客户端，下次Connect重新创建
                    mqttclient.ConnectionClosed -= mqttConnectLose;
                    mqttclient = null;
                }
            }
        }
        public Boolean Connect()
        {
            // Creates the client only if absent. canReconnect is re-enabled after any earlier
            // Disconnect.
            InitMqttClient();
            canReconnect = true;
            return MonitorMqtt();
        }
        private void InitMqttClient()
        {
            
            // Without params no client is created, and MonitorMqtt then returns false.
            if (mqttParams == null)
            {
                LogUtil.Log(LogType.MQTT_LOG,"MonitorMqtt()==MQTT参数初始化失败");
                return;
            }
            String broker = mqttParams.BrokerUrl;
            // Handlers are attached only when the client is created, so a reused client never gets
            // them twice.
            if (mqttclient == null)
            {
                mqttclient = new MqttClient(broker);
                mqttclient.MqttMsgPublishReceived += mqttMsgPublishReceived;
                mqttclient.ConnectionClosed += mqttConnectLose;
            }
        }
        //监听MQTT服务
        public Boolean MonitorMqtt()
        {
            if (mqttclient == null )
            {
                return false;
            }
            // Serialises connect attempts from Connect and from the reconnect path on the same
            // client instance.
            lock (mqttclient)
            {

                Boolean isConnect = mqttclient != null && mqttclient.IsConnected;

                LogUtil.Log(LogType.MQTT_LOG, String.Format("===={0}==={1}连接MQTT ", isConnect, MqttConfig.IsMqttConnectedAndRunning));
                // Skips connecting only when both the app flag and the client report a connection.
                if (MqttConfig.IsMqttConnectedAndRunning && isConnect)
                {
                    return true;
                }
                try
                {
                    // Signature auth: the user name is "Signature|AccessKey|InstanceId" and the
                    // password is the Base64 HMAC-SHA1 of the client id keyed with SecretKey.
                    String userName = "Signature|" + mqttParams.AccessKey + "|" + mqttParams.InstanceId;
                    String password = HMACSHA1(mqttParams.SecretKey, clientId);
                    if (!MqttConfig.IsMqttConnectedAndRunning || !isConnect)
                    {
                        // Connects with cleanSession true and a 2-second keep-alive. A clean
                        // session drops broker-side subscriptions, so the topic is subscribed
                        // again after every connect.
                        mqttclient.Connect(clientId, userName, password, true, 2);
                        // One QoS entry per topic; the zero byte means QoS 0, at most once.
                        byte[] qosLevel = new byte[1];

                        mqttclient.Subscribe(new string[] { parentTopic + "/" + mqttParams.Classroomid }, qosLevel);
                    }
                    LogUtil.Log(LogType.MQTT_LOG, "=======连接MQTT 成功==");
                    return true;
                }
                catch (Exception e)
                {
                    LogUtil.Log(LogType.MQTT_LOG, "=======连接MQTT 失败==" + e.Message);
                    return false;
                }
            }
        }
        /// <summary>
        /// 收到推送的消息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mqttMsgPublishReceived(object sender, MqttMsgPublishEventArgs e)
        {
            // Raised on an M2Mqtt worker thread, not the UI thread. Null messages, empty payloads
            // and a JSON null are dropped silently.
            if (e == null || e.Message==null)
            {
                return;
            }
            String messageJson = System.Text.Encoding.UTF8.GetString(e.Message);
            if (String.IsNullOrEmpty(messageJson))
            {
                return;
            }
            MqttMsgEntity msgEntity = JsonConvert.DeserializeObject<MqttMsgEntity>(messageJson);
            if (msgEntity == null)
            {
                return;
            }
            if (MsgReceivedDelegate != null)
            {
                MsgReceivedDelegate.Invoke(msgEntity);
            }
        }

        /// <summary>
        /// ConnectionClosed handler. After Disconnect it tears everything down so the next Connect
        /// starts clean. Otherwise it reports the loss when the network is down, or reconnects when
        /// it is up.
        /// </summary>
        private void mqttConnectLose(object sender, EventArgs e)
        {
            LogUtil.Log(LogType.MQTT_LOG, String.Format("come int the method of mqttConnectLose canReconnect={0}",canReconnect));
            if (!canReconnect)
            {
                //不需要重连则清空参数列表
                mqttParams = null;
                if (mqttclient != null)
                {
                    mqttclient.ConnectionClosed -= mqttConnectLose;
                    mqttclient = null;
                }
                
            }
            else
            {
                // With no network it only notifies. This handler does not retry later.
                if (!NetWorkUtil.IsNetWorkConnect())
                {
                    if (MqttConnectionDelegate != null)
                    {
                        MqttConnectionDelegate.Invoke(false, "MQTT连接异常，已断开连接！");
                    }
                }
                else
                {
                    //网络正常 没有连接上MQTT则尝试连接
                    if (!MqttConfig.IsMqttConnectedAndRunning || mqttclient == null || !mqttclient.IsConnected)
                    {
                        ReConnectMqtt();
                    }
                }
            }
        }
        //重新连接
        public Boolean ReConnectMqtt()
        {
            if (!canReconnect)
            {
                return false;
            }
            if (mqttParams == null)
            {
                //缺少参数则不能重连
                return false;
            }
            if (MqttConfig.IsMqttConnectedAndRunning)
            {
                return false;
            }
            return MonitorMqtt();
           
        }
     

        /// <summary>
        /// Base64 of HMAC-SHA1 with key and data as UTF-8. The 20 hash bytes always give a
        /// 28-character string.
        /// </summary>
        public static String HMACSHA1(String key, String dataToSign)
        {
            HMACSHA1 hmacsha1 = new HMACSHA1(Encoding.UTF8.GetBytes(key));
            Byte[] dataBuffer = System.Text.Encoding.UTF8.GetBytes(dataToSign);
            Byte[] hashBytes = hmacsha1.ComputeHash(dataBuffer);
            return Convert.ToBase64String(hashBytes);
        }

    }
    /// <summary>
    /// 接受到的mqtt消息载体
    /// </summary>
    public class MqttMsgEntity
    {
        private String liveaction;

        public String Liveaction
        {
            get { return liveaction; }
            set { liveaction = value; }
        }
        private int classroomid;

        public int Classroomid
        {
            get { return classroomid; }
            set { classroomid = value; }
        }
        private Int32 examtype;

        public Int32 Examtype
        {
            get { return examtype; }
            set { examtype = value; }
        }
        private int needanswercount;//需要答题人数

        public int Needanswercount
        {
            get { return needanswercount; }
            set { needanswercount = value; }
        }
        private String kejianid;

        public String Kejianid
        {
            get { return kejianid; }
            set { kejianid = value; }
        }
        private String shijianid;

        public String Shijianid
        {
            get { return shijianid; }
            set { shijianid = value; }
        }
        private String sjresultrule;

        public String Sjresultrule
        {
            get { return sjresultrule; }
            set { sjresultrule = value; }
        }
        private String giftname;//名称

        public String Giftname
        {
            get { return giftname; }
            set { giftname = value; }
        }
        private String teacheravatar;//头像

        public String Teacheravatar
        {
            get { return teacheravatar; }
            set { teacheravatar = value; }
        }
        private String uid;

        public String Uid
        {
            get { return uid; }
            set { uid = value; }
        }
        private String scores;//加分数目

        public String Scores
        {
            get { return scores; }
            set { scores = value; }
        }
        private String avatar;//学生头像地址

        public String Avatar
        {
            get { return avatar; }
            set { avatar = value; }
        }
        private String nickname;

        public String Nickname
        {
            get { return nickname; }
            set { nickname = value; }
        }
        private String classname;

        public String Classname
        {
            get { return classname; }
            set { classname = value; }
        }
        private String campusname;

        public String Campusname
        {
            get { return campusname; }
            set { campusname = value; }
        }
        private Double onceblood;//每次掉血量

        public Double Onceblood
        {
            get { return onceblood; }
            set { onceblood = value; }
        }

        private Double maxtimes;//答题数

        public Double Maxtimes
        {
            get { return maxtimes; }
            set { maxtimes = value; }
        }
        private Int32 mode;

        public Int32 Mode
        {
            get { return mode; }
            set { mode = value; }
        }
        public MqttMsgEntity()
        {

        }
    }

    /// <summary>
    /// Values carried in MqttMsgEntity.Liveaction.
    /// </summary>
    class LiveactionEnum
    {
        //开始点名
        public const String EVENT_STARTCALLNAME = "event_startcallname";
        //结束点名
        public const String EVENT_ENDCALLNAME = "event_endcallname";
        //开始随堂提问
        public const String EVENT_STARTSUITANGTIWEN = "event_startsuitangtiwen";
        //结束随堂提问
        public const String EVENT_ENDSUITANGTIWEN = "event_endsuitangtiwen";
        //开始随堂测
        public const String EVENT_STARTEXAM = "event_startexam";
        //结束随堂测
        public const String EVENT_ENDEXAM = "event_endexam";
        //开始备王联赛
        public const String EVENT_STARTBWLS = "event_startbwls";
        //结束备王联赛
        public const String EVENT_ENDBWLS = "event_endbwls";
        //退出教室
        public const String EVENT_EXITCLASSROOM = "event_exitclassroom";
        //课堂开启推流
        public const String EVENT_STARTPUSHLIVE = "event_startpushlive";
        //课堂关闭推流
        public const String EVENT_ENDPUSHLIVE = "event_endpushlive";
        //助教发送红包
        public const String EVENT_STARTHONGBAO = "event_starthongbao";
        //结束红包
        public const String EVENT_ENDHONGBAO = "event_endhongbao";
        //添加学生得分
        public const String EVENT_ADDSTUDENTSCORES = "event_addstudentscores";
    }
}
