// Stand-in for the M2Mqtt client library (uPLibrary.Networking.M2Mqtt), which no package registry here serves.
// Own code written from what MqttClientUtil and MqttThreadInstance call: an MQTT 3.1.1 client over TCP
// (CONNECT/CONNACK, SUBSCRIBE/SUBACK, incoming PUBLISH at QoS 0 and 1, PINGREQ, UNSUBSCRIBE, DISCONNECT).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using uPLibrary.Networking.M2Mqtt.Messages;

namespace uPLibrary.Networking.M2Mqtt
{
    public static class MqttConfig
    {
        // true while a client is connected and its reader runs
        public static Boolean IsMqttConnectedAndRunning { get; internal set; }
    }

    public class MqttClient
    {
        public delegate void MqttMsgPublishEventHandler(object sender, MqttMsgPublishEventArgs e);
        public delegate void ConnectionClosedEventHandler(object sender, EventArgs e);

        public event MqttMsgPublishEventHandler MqttMsgPublishReceived;
        public event ConnectionClosedEventHandler ConnectionClosed;

        private const int BROKER_PORT = 1883;
        private const int ACK_TIMEOUT = 10000;
        private readonly String brokerHostName;
        private readonly object sendLock = new object();
        private readonly object ackLock = new object();
        private Stream stream;
        private Timer pingTimer;
        private DateTime lastReceived;
        private int packetId;
        private int ackedId = -1;

        public Boolean IsConnected
        {
            get { return stream != null; }
        }

        public MqttClient(String brokerHostName)
        {
            this.brokerHostName = brokerHostName;
        }

        public byte Connect(String clientId, String username, String password, Boolean cleanSession, ushort keepAlivePeriod)
        {
            TcpClient tcp = new TcpClient(brokerHostName, BROKER_PORT);
            Stream connection = tcp.GetStream();
            byte flags = (byte)((username != null ? 0x80 : 0) | (password != null ? 0x40 : 0) | (cleanSession ? 0x02 : 0));
            List<byte> body = new List<byte>();
            AddString(body, "MQTT");
            body.Add(4);
            body.Add(flags);
            body.Add((byte)(keepAlivePeriod >> 8));
            body.Add((byte)keepAlivePeriod);
            AddString(body, clientId);
            if (username != null)
            {
                AddString(body, username);
            }
            if (password != null)
            {
                AddString(body, password);
            }
            Send(connection, 0x10, body);
            tcp.ReceiveTimeout = ACK_TIMEOUT;
            int type;
            byte[] connack = ReadPacket(connection, out type);
            if (type != 0x20 || connack.Length < 2 || connack[1] != 0)
            {
                tcp.Close();
                throw new IOException("MQTT connection refused, CONNACK code " + (connack.Length < 2 ? -1 : connack[1]));
            }
            tcp.ReceiveTimeout = 0;
            lastReceived = DateTime.UtcNow;
            stream = connection;
            MqttConfig.IsMqttConnectedAndRunning = true;
            new Thread(() => ReadLoop(connection)) { IsBackground = true }.Start();
            if (keepAlivePeriod > 0)
            {
                pingTimer = new Timer(state => Ping(connection, keepAlivePeriod), null, keepAlivePeriod * 1000, keepAlivePeriod * 1000);
            }
            return 0;
        }

        public ushort Subscribe(String[] topics, byte[] qosLevels)
        {
            List<byte> body = new List<byte>();
            ushort id = NextId(body);
            for (int i = 0; i < topics.Length; i++)
            {
                AddString(body, topics[i]);
                body.Add(qosLevels[i]);
            }
            return SendAndWaitAck(0x82, body, id);
        }

        public ushort Unsubscribe(String[] topics)
        {
            List<byte> body = new List<byte>();
            ushort id = NextId(body);
            foreach (String topic in topics)
            {
                AddString(body, topic);
            }
            return SendAndWaitAck(0xA2, body, id);
        }

        public void Disconnect()
        {
            Stream connection = stream;
            if (connection == null)
            {
                return;
            }
            try
            {
                Send(connection, 0xE0, new List<byte>());
            }
            catch (Exception)
            { }
            Close(connection);
        }

        private ushort NextId(List<byte> body)
        {
            ushort id = (ushort)(Interlocked.Increment(ref packetId) % 65535 + 1);
            body.Add((byte)(id >> 8));
            body.Add((byte)id);
            return id;
        }

        private ushort SendAndWaitAck(byte header, List<byte> body, ushort id)
        {
            Stream connection = stream;
            if (connection == null)
            {
                throw new IOException("MQTT client is not connected");
            }
            lock (ackLock)
            {
                Send(connection, header, body);
                DateTime deadline = DateTime.UtcNow.AddMilliseconds(ACK_TIMEOUT);
                while (ackedId != id)
                {
                    int wait = (int)(deadline - DateTime.UtcNow).TotalMilliseconds;
                    if (wait <= 0 || stream != connection)
                    {
                        throw new IOException("MQTT broker did not acknowledge packet " + id);
                    }
                    Monitor.Wait(ackLock, Math.Min(wait, 500));
                }
            }
            return id;
        }

        private void ReadLoop(Stream connection)
        {
            try
            {
                while (true)
                {
                    int type;
                    byte[] body = ReadPacket(connection, out type);
                    lastReceived = DateTime.UtcNow;
                    switch (type & 0xF0)
                    {
                        case 0x30:
                            ReceivePublish(connection, type, body);
                            break;
                        case 0x90:
                        case 0xB0:
                            lock (ackLock)
                            {
                                ackedId = (body[0] << 8) | body[1];
                                Monitor.PulseAll(ackLock);
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception)
            {
                Close(connection);
            }
        }

        private void ReceivePublish(Stream connection, int type, byte[] body)
        {
            int qos = (type >> 1) & 0x03;
            int topicLength = (body[0] << 8) | body[1];
            String topic = Encoding.UTF8.GetString(body, 2, topicLength);
            int offset = 2 + topicLength;
            if (qos > 0)
            {
                Send(connection, 0x40, new List<byte> { body[offset], body[offset + 1] });
                offset += 2;
            }
            byte[] message = new byte[body.Length - offset];
            Array.Copy(body, offset, message, 0, message.Length);
            MqttMsgPublishReceived?.Invoke(this, new MqttMsgPublishEventArgs(topic, message));
        }

        private void Ping(Stream connection, int keepAlivePeriod)
        {
            try
            {
                if ((DateTime.UtcNow - lastReceived).TotalSeconds > keepAlivePeriod * 2)
                {
                    throw new IOException("MQTT broker does not answer");
                }
                Send(connection, 0xC0, new List<byte>());
            }
            catch (Exception)
            {
                Close(connection);
            }
        }

        private void Close(Stream connection)
        {
            lock (sendLock)
            {
                if (stream != connection)
                {
                    connection.Dispose();
                    return;
                }
                stream = null;
                pingTimer?.Dispose();
                connection.Dispose();
            }
            MqttConfig.IsMqttConnectedAndRunning = false;
            ConnectionClosed?.Invoke(this, EventArgs.Empty);
        }

        private void Send(Stream connection, byte header, List<byte> body)
        {
            List<byte> packet = new List<byte> { header };
            int length = body.Count;
            do
            {
                byte digit = (byte)(length % 128);
                length /= 128;
                packet.Add(length > 0 ? (byte)(digit | 0x80) : digit);
            } while (length > 0);
            packet.AddRange(body);
            lock (sendLock)
            {
                connection.Write(packet.ToArray(), 0, packet.Count);
            }
        }

        private static byte[] ReadPacket(Stream connection, out int type)
        {
            type = ReadByte(connection);
            int length = 0;
            int multiplier = 1;
            int digit;
            do
            {
                digit = ReadByte(connection);
                length += (digit & 0x7F) * multiplier;
                multiplier *= 128;
            } while ((digit & 0x80) != 0);
            byte[] body = new byte[length];
            for (int read = 0; read < length;)
            {
                int n = connection.Read(body, read, length - read);
                if (n <= 0)
                {
                    throw new IOException("MQTT connection closed");
                }
                read += n;
            }
            return body;
        }

        private static int ReadByte(Stream connection)
        {
            int b = connection.ReadByte();
            if (b < 0)
            {
                throw new IOException("MQTT connection closed");
            }
            return b;
        }

        private static void AddString(List<byte> body, String text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            body.Add((byte)(bytes.Length >> 8));
            body.Add((byte)bytes.Length);
            body.AddRange(bytes);
        }
    }
}

namespace uPLibrary.Networking.M2Mqtt.Messages
{
    public class MqttMsgPublishEventArgs : EventArgs
    {
        public String Topic { get; private set; }
        public byte[] Message { get; private set; }

        public MqttMsgPublishEventArgs(String topic, byte[] message)
        {
            Topic = topic;
            Message = message;
        }
    }
}
