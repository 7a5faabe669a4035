using System;

namespace QGWinClass.http.httpentity
{
    /// <summary>
    /// mqtt参数集合
    /// </summary>
    public class MqttParamsEntity
    {
        private String id;

        public String Id
        {
            get { return id; }
            set { id = value; }
        }
        private String key;

        public String Key
        {
            get { return key; }
            set { key = value; }
        }
        private String host;

        public String Host
        {
            get { return host; }
            set { host = value; }
        }


        private String classroomid;

        public String Classroomid
        {
            get { return classroomid; }
            set { classroomid = value; }
        }
        public MqttParamsEntity()
        { }
        //accessKey	String	访问大盾（AccessKey）
        private String accessKey;

        public String AccessKey
        {
            get { return accessKey; }
            set { accessKey = value; }
        }
        //secretKey	String	签名秘钥（SecretKey）
        private String secretKey;

        public String SecretKey
        {
            get { return secretKey; }
            set { secretKey = value; }
        }
        //brokerUrl	String	MQTT Broker 接入点
        private String brokerUrl;

        public String BrokerUrl
        {
            get { return brokerUrl; }
            set { brokerUrl = value; }
        }
        //instanceId	String	MQTT Broker实例ID 
        private String instanceId;

        public String InstanceId
        {
            get { return instanceId; }
            set { instanceId = value; }
        }
    }
}
