// Stand-in for the school's server (the HTTP API that QGRequestConstant names): a small program that answers
// the calls QGWinClass makes, computed from what it was sent and from classroom.json (the class, its students
// and the keypads they are bound to, the log mailbox). It learns the classroom's events from the MQTT broker's
// classroom topic, as they are published there. It listens on 127.0.0.1:SERVER_PORT (default 8080), also as an
// http proxy for the plain-http addresses in the code, and prints each request and its answer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;
using uPLibrary.Networking.M2Mqtt;

namespace QGServerStandIn
{
    class Server
    {
        private static readonly object stateLock = new object();
        private static readonly Random random = new Random();
        private static JObject classroom;
        private static String brokerHost = Environment.GetEnvironmentVariable("MQTT_BROKER") ?? "127.0.0.1";
        private static int port = Int32.Parse(Environment.GetEnvironmentVariable("SERVER_PORT") ?? "8080");
        private static readonly Dictionary<String, String> snToUid = new Dictionary<String, String>();
        private static readonly HashSet<String> boundClients = new HashSet<String>();
        private static JObject latestEvent;
        private static readonly Dictionary<String, JObject> eventsByShijian = new Dictionary<String, JObject>();
        private static readonly Dictionary<String, int> examQuestions = new Dictionary<String, int>();
        private static readonly Dictionary<String, List<String>> signIns = new Dictionary<String, List<String>>();
        private static readonly Dictionary<String, Dictionary<String, String>> tiwenAnswers = new Dictionary<String, Dictionary<String, String>>();
        private static readonly Dictionary<String, Dictionary<String, int>> hongbaoGrabs = new Dictionary<String, Dictionary<String, int>>();
        private static readonly Dictionary<String, Dictionary<String, String>> examAnswers = new Dictionary<String, Dictionary<String, String>>();

        static void Main(String[] args)
        {
            classroom = JObject.Parse(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "classroom.json")));
            foreach (JObject student in classroom["students"])
            {
                snToUid[(String)student["sn"]] = (String)student["uid"];
            }
            new Thread(FollowClassroomTopic) { IsBackground = true }.Start();
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("server stand-in on 127.0.0.1:" + port + ", classroom " + classroom["classroomid"]);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                ThreadPool.QueueUserWorkItem(state => Serve(client));
            }
        }

        // learns the classroom's events from the broker, as the teacher's side publishes them
        private static void FollowClassroomTopic()
        {
            MqttClient mqtt = new MqttClient(brokerHost);
            mqtt.MqttMsgPublishReceived += (sender, e) => Learn(Encoding.UTF8.GetString(e.Message));
            while (true)
            {
                if (!mqtt.IsConnected)
                {
                    try
                    {
                        mqtt.Connect("QGServerStandIn-" + port, null, null, true, 30);
                        mqtt.Subscribe(new String[] { "shuangshitvmqtopic/" + classroom["classroomid"] }, new byte[] { 1 });
                        Console.WriteLine("following shuangshitvmqtopic/" + classroom["classroomid"] + " on " + brokerHost);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("broker: " + e.Message);
                    }
                }
                Thread.Sleep(2000);
            }
        }

        private static void Learn(String json)
        {
            try
            {
                JObject evt = JObject.Parse(json);
                lock (stateLock)
                {
                    latestEvent = evt;
                    if (evt["shijianid"] != null && ((String)evt["liveaction"] ?? "").StartsWith("event_start"))
                    {
                        eventsByShijian[(String)evt["shijianid"]] = evt;
                    }
                    if ((String)evt["liveaction"] == "event_startexam")
                    {
                        examQuestions[evt["kejianid"] + "/" + evt["examtype"]] = (int?)evt["needanswercount"] ?? 0;
                    }
                }
                Console.WriteLine("event: " + json);
            }
            catch (Exception e)
            {
                Console.WriteLine("event not understood: " + e.Message);
            }
        }

        private static void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    NetworkStream stream = client.GetStream();
                    StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                    String requestLine = reader.ReadLine();
                    if (String.IsNullOrEmpty(requestLine))
                    {
                        return;
                    }
                    while (!String.IsNullOrEmpty(reader.ReadLine()))
                    {
                    }
                    String target = requestLine.Split(' ')[1];
                    Uri uri = new Uri(target.StartsWith("/") ? "http://127.0.0.1" + target : target);
                    Dictionary<String, String> query = uri.Query.TrimStart('?').Split(new char[] { '&' }, StringSplitOptions.RemoveEmptyEntries)
                        .Select(p => p.Split(new char[] { '=' }, 2))
                        .ToDictionary(p => Uri.UnescapeDataString(p[0]), p => p.Length > 1 ? Uri.UnescapeDataString(p[1].Replace('+', ' ')) : "");
                    String name = uri.Segments.Last();
                    String body;
                    String status = "200 OK";
                    String type = "application/json; charset=utf-8";
                    if (name == "checknetconnect.php")
                    {
                        body = "200";
                        type = "text/plain";
                    }
                    else
                    {
                        JObject answer;
                        lock (stateLock)
                        {
                            answer = Answer(name, query);
                        }
                        if (answer == null)
                        {
                            status = "404 Not Found";
                            answer = Fail(404, "no such call: " + name);
                        }
                        body = answer.ToString(Newtonsoft.Json.Formatting.None);
                    }
                    Console.WriteLine(requestLine + "\n  -> " + body);
                    byte[] bytes = Encoding.UTF8.GetBytes(body);
                    byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Type: " + type + "\r\nContent-Length: " + bytes.Length + "\r\nConnection: close\r\n\r\n");
                    stream.Write(head, 0, head.Length);
                    stream.Write(bytes, 0, bytes.Length);
                }
                catch (Exception e)
                {
                    Console.WriteLine("request failed: " + e.Message);
                }
            }
        }

        private static JObject Answer(String name, Dictionary<String, String> q)
        {
            switch (name)
            {
                case "getaccessidkey.php":
                    JObject mqtt = (JObject)classroom["mqtt"].DeepClone();
                    mqtt["brokerUrl"] = brokerHost;
                    return Ok(mqtt);
                case "getemailinfo.php":
                    JObject mailbox = (JObject)classroom["mailbox"].DeepClone();
                    mailbox["password"] = Base64(Base64((String)mailbox["password"]));
                    return Ok(mailbox);
                case "api_bindwinclient.php":
                    return Need(q, "tvclientcode", "classroomid", "classid") ?? BindWinClient(q);
                case "api_execsunvotecommand.php":
                    return Need(q, "sn", "studentuid", "action") ?? BindStudent(q);
                case "api_bindstudentok.php":
                    return Need(q, "tvclientcode") ?? Bound(q) ?? Ok(new JObject { ["zoomid"] = classroom["zoomid"], ["zoomactionurl"] = classroom["zoomactionurl"] });
                case "getclassroomstatus.php":
                    return Need(q, "tvclientcode") ?? Bound(q) ?? Ok(latestEvent);
                case "getclassstudentlist.php":
                    return Need(q, "tvclientcode") ?? Ok(classroom["students"]);
                case "api_execdianming.php":
                    return Need(q, "sn", "kejianid", "shijianid") ?? Student(q) ?? SignIn(q);
                case "api_dianmingresult.php":
                    return Need(q, "kejianid", "shijianid") ?? SignInResult(q);
                case "api_exectiwen.php":
                    return Need(q, "sn", "shijianid", "sjresult") ?? Student(q) ?? TiwenAnswer(q);
                case "api_gettiweneventresult.php":
                    return Need(q, "kejianid", "shijianid") ?? TiwenResult(q);
                case "api_exechongbao.php":
                    return Need(q, "sn", "shijianid") ?? Student(q) ?? Hongbao(q);
                case "api_execexam.php":
                    return Need(q, "sn", "kejianid", "result", "examtype") ?? Student(q) ?? Exam(q);
                default:
                    return null;
            }
        }

        private static JObject BindWinClient(Dictionary<String, String> q)
        {
            if (q["classroomid"] != (String)classroom["classroomid"] || q["classid"] != (String)classroom["classid"])
            {
                return Fail(10006, "no such classroom or class");
            }
            boundClients.Add(q["tvclientcode"]);
            return Ok(new JObject { ["classroomid"] = q["classroomid"], ["classid"] = q["classid"] });
        }

        private static JObject BindStudent(Dictionary<String, String> q)
        {
            if (q["action"] != "bindstudent")
            {
                return Fail(10003, "unknown action " + q["action"]);
            }
            if (FindStudent(q["studentuid"]) == null)
            {
                return Fail(10002, "student not in this class");
            }
            foreach (String oldSn in snToUid.Where(p => p.Value == q["studentuid"]).Select(p => p.Key).ToList())
            {
                snToUid.Remove(oldSn);
            }
            snToUid[q["sn"]] = q["studentuid"];
            return Ok(new JObject { ["sn"] = q["sn"], ["studentuid"] = q["studentuid"] });
        }

        private static JObject SignIn(Dictionary<String, String> q)
        {
            JObject student = FindStudent(snToUid[q["sn"]]);
            List<String> signed = Get(signIns, q["shijianid"]);
            if (signed.Contains((String)student["uid"]))
            {
                return Fail(10004, "already signed in");
            }
            signed.Add((String)student["uid"]);
            int total = classroom["students"].Count();
            int istop = signed.Count == 1 ? 1 : signed.Count == total ? 0 : 2;
            return Ok(new JObject
            {
                ["uid"] = student["uid"], ["studentname"] = student["nickname"], ["avatar"] = student["avatar"],
                ["istop"] = istop, ["count"] = signed.Count, ["percent"] = signed.Count * 100 / total
            });
        }

        private static JObject SignInResult(Dictionary<String, String> q)
        {
            List<String> signed = Get(signIns, q["shijianid"]);
            String text = "本次点名" + signed.Count + "人签到，共" + classroom["students"].Count() + "人";
            return Ok(EventResult(text, signed.Count > 0 ? FindStudent(signed[0]) : null, "最先签到"));
        }

        private static JObject TiwenAnswer(Dictionary<String, String> q)
        {
            String uid = snToUid[q["sn"]];
            Dictionary<String, String> answers = Get(tiwenAnswers, q["shijianid"]);
            answers[uid] = q["sjresult"];
            int bound = classroom["students"].Count(s => snToUid.ContainsValue((String)s["uid"]));
            return Ok(new JObject { ["uid"] = uid, ["islast"] = answers.Count >= bound ? 1 : 0 });
        }

        private static JObject TiwenResult(Dictionary<String, String> q)
        {
            Dictionary<String, String> answers = Get(tiwenAnswers, q["shijianid"]);
            JObject evt;
            eventsByShijian.TryGetValue(q["shijianid"], out evt);
            String rule = evt == null ? null : (String)evt["sjresultrule"];
            List<String> right = answers.Where(p => !String.IsNullOrEmpty(rule) && p.Value == rule).Select(p => p.Key).ToList();
            String text = "本次提问" + answers.Count + "人回答" + (String.IsNullOrEmpty(rule) ? "" : "，" + right.Count + "人答对");
            return Ok(EventResult(text, right.Count > 0 ? FindStudent(right[0]) : null, "最先答对"));
        }

        private static JObject Hongbao(Dictionary<String, String> q)
        {
            JObject student = FindStudent(snToUid[q["sn"]]);
            Dictionary<String, int> grabs = Get(hongbaoGrabs, q["shijianid"]);
            int isget = 1;
            if (!grabs.ContainsKey((String)student["uid"]))
            {
                isget = 0;
                Boolean remains = grabs.Values.Count(hb => hb >= 0) < (int)classroom["hongbaocount"];
                grabs[(String)student["uid"]] = remains ? random.Next(1, 11) : -1;
            }
            return Ok(new JObject
            {
                ["isget"] = isget, ["hb"] = grabs[(String)student["uid"]],
                ["studentinfo"] = new JObject { ["uid"] = student["uid"], ["nickname"] = student["nickname"], ["avatar"] = student["avatar"] }
            });
        }

        private static JObject Exam(Dictionary<String, String> q)
        {
            String uid = snToUid[q["sn"]];
            String exam = q["kejianid"] + "/" + q["examtype"];
            Dictionary<String, String> answers = Get(examAnswers, exam + "/" + uid);
            foreach (String item in q["result"].Split(','))
            {
                String[] pair = item.Split(new char[] { ':' }, 2);
                if (pair.Length == 2 && pair[1].Trim().Length > 0)
                {
                    answers[pair[0].Trim()] = pair[1].Trim();
                }
            }
            int questions;
            examQuestions.TryGetValue(exam, out questions);
            return Ok(new JObject
            {
                ["isfinishpostexam"] = questions > 0 && answers.Count >= questions ? 1 : 0, ["answered"] = answers.Count,
                ["studentinfo"] = new JObject { ["uid"] = uid }
            });
        }

        // an EventResultEntity: the action's text and its spoken audio, and the praised student
        private static JObject EventResult(String text, JObject praised, String praiseReason)
        {
            JObject result = new JObject
            {
                ["actionresultusetts"] = 1, ["actionresulttxt"] = text, ["actionresultaudio"] = new JArray(Speech(text)),
                ["ispraise"] = praised == null ? -1 : 1, ["praiseresultusetts"] = praised == null ? 0 : 1
            };
            if (praised != null)
            {
                String praise = "表扬" + praised["nickname"] + praiseReason;
                result["praisetxt"] = praise;
                result["praiseaudio"] = new JArray(Speech(praise));
                result["praiseuserinfo"] = new JObject { ["uid"] = praised["uid"], ["nickname"] = praised["nickname"], ["avatar"] = praised["avatar"] };
            }
            return result;
        }

        // the address of the text's speech; speech synthesis itself is not rebuilt here
        private static String Speech(String text)
        {
            return "http://127.0.0.1:" + port + "/tts.php?text=" + Uri.EscapeDataString(text);
        }

        private static JObject Need(Dictionary<String, String> q, params String[] names)
        {
            String missing = names.FirstOrDefault(n => !q.ContainsKey(n) || q[n].Length == 0);
            return missing == null ? null : Fail(10003, "missing parameter " + missing);
        }

        private static JObject Bound(Dictionary<String, String> q)
        {
            return boundClients.Contains(q["tvclientcode"]) ? null : Fail(10005, "this client is not bound to a classroom");
        }

        private static JObject Student(Dictionary<String, String> q)
        {
            if (!snToUid.ContainsKey(q["sn"]))
            {
                return Fail(10001, "keypad " + q["sn"] + " is not bound to a student");
            }
            return FindStudent(snToUid[q["sn"]]) == null ? Fail(10002, "student not in this class") : null;
        }

        private static JObject FindStudent(String uid)
        {
            return classroom["students"].Cast<JObject>().FirstOrDefault(s => (String)s["uid"] == uid);
        }

        private static T Get<T>(Dictionary<String, T> table, String key) where T : new()
        {
            if (!table.ContainsKey(key))
            {
                table[key] = new T();
            }
            return table[key];
        }

        private static String Base64(String text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        }

        private static JObject Ok(JToken data)
        {
            return new JObject { ["code"] = 10000, ["data"] = data };
        }

        private static JObject Fail(int code, String desc)
        {
            return new JObject { ["code"] = code, ["desc"] = desc };
        }
    }
}
