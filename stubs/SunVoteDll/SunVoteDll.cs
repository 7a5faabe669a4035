// Stand-in for the vendor's SunVoteDll (the SunVote base station SDK). The USB base station and the
// students' answer keypads are a device that is not here, so this plain stand-in plays the base:
// - Connect returns at once; as a real base does once its USB handshake is done, about a second later it
//   reports "1" through the connect callback on the worker thread, or "2" when SUNVOTE_NO_BASE=1 (no base attached);
// - keypad presses come from this machine: it listens on 127.0.0.1:SUNVOTE_KEYPAD_PORT (default 7070),
//   each text line "<keyId> <keySN> <mode> <answer>" is one press, delivered on a worker thread while a vote runs;
// - ReadHDParam answers mode 33 with the base type (SUNVOTE_BASE_TYPE, default "200"), other modes from its state;
// - WriteKeypadParam answers "OK" for a keypad it has heard from, "FAIL" for one it hasn't.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace QGWinClass.utils
{
    public class SunVoteDll
    {
        public delegate void ConnectEventCallbackDelegate(int iBaseID, int iMode, String sInfo);
        public delegate void KeyEventCallbackDelegate(int iBaseID, int iKeyID, String sKeySN, int iMode, float fTime, String sInfo);
        public delegate void KeypadParamCallBack(int iBaseID, int iKeyID, String sKeySN, int iMode, String sInfo);
        public delegate void HDParamEventCallbackDelegate(int iBaseID, int iMode, String sInfo);
        public delegate void LogEventCallbackDelegate(String sInfo);

        public enum ParamType { Keypad_FeedBackConfig = 19, Keypad_IdentificationMode = 34, Keypad_UserName = 35, KeyPad_PowerOff = 37 }

        private const int BASE_ID = 1;
        private static ConnectEventCallbackDelegate connectCallback;
        private static KeyEventCallbackDelegate keyCallback;
        private static KeypadParamCallBack keypadParamCallback;
        private static HDParamEventCallbackDelegate hdParamCallback;
        private static LogEventCallbackDelegate logCallback;
        private static Boolean connected;
        private static int voteMode = -1;
        private static Stopwatch voteTime = new Stopwatch();
        private static TcpListener keypadListener;
        private static readonly BlockingCollection<Action> callbacks = new BlockingCollection<Action>();
        private static Thread callbackThread;
        private static readonly HashSet<String> heardKeypads = new HashSet<String>();
        private static readonly Dictionary<int, String> hdParams = new Dictionary<int, String> { { 19, "1,1,1,1,1" }, { 37, "0" } };

        public static void SetCallbacks(ConnectEventCallbackDelegate connect, KeyEventCallbackDelegate key, KeypadParamCallBack keypadParam,
            HDParamEventCallbackDelegate hdParam, LogEventCallbackDelegate log)
        {
            connectCallback = connect;
            keyCallback = key;
            keypadParamCallback = keypadParam;
            hdParamCallback = hdParam;
            logCallback = log;
        }

        public static int Connect(int iBaseID)
        {
            connected = Environment.GetEnvironmentVariable("SUNVOTE_NO_BASE") != "1";
            Log("Connect " + (connected ? "1" : "2"));
            if (connected && keypadListener == null)
            {
                keypadListener = new TcpListener(IPAddress.Loopback, Int32.Parse(Environment.GetEnvironmentVariable("SUNVOTE_KEYPAD_PORT") ?? "7070"));
                keypadListener.Start();
                new Thread(ListenKeypads) { IsBackground = true }.Start();
            }
            String info = connected ? "1" : "2";
            Deliver(() =>
            {
                Thread.Sleep(1000);
                connectCallback?.Invoke(BASE_ID, 1, info);
            });
            return connected ? 1 : 0;
        }

        public static int DisConnect(int iBaseID)
        {
            connected = false;
            voteMode = -1;
            Log("DisConnect");
            return 1;
        }

        public static int CheckBaseConnection(int iBaseID)
        {
            return connected ? 1 : 0;
        }

        public static int VoteStart(int iBaseID, int iMode, String sSetting)
        {
            if (!connected)
            {
                return 0;
            }
            voteMode = iMode;
            voteTime.Restart();
            Log("VoteStart mode=" + iMode + " setting=" + sSetting);
            return 1;
        }

        public static int VoteStop(int iBaseID)
        {
            voteMode = -1;
            Log("VoteStop");
            return 1;
        }

        public static int SetBaseKeepOn(int iBaseID, int iOn)
        {
            Log("SetBaseKeepOn " + iOn);
            return connected ? 1 : 0;
        }

        public static int ReadHDParam(int iBaseID, int iMode)
        {
            if (!connected)
            {
                return 0;
            }
            String value;
            if (iMode == 33)
            {
                value = Environment.GetEnvironmentVariable("SUNVOTE_BASE_TYPE") ?? "200";
            }
            else
            {
                lock (hdParams)
                {
                    hdParams.TryGetValue(iMode, out value);
                }
            }
            Deliver(() => hdParamCallback?.Invoke(BASE_ID, iMode, value ?? ""));
            return 1;
        }

        public static int WriteHDParam(int iBaseID, int iMode, String sValue)
        {
            lock (hdParams)
            {
                hdParams[iMode] = sValue ?? "1";
            }
            Log("WriteHDParam mode=" + iMode + " value=" + sValue);
            return connected ? 1 : 0;
        }

        public static int WriteKeypadParam(int iBaseID, int iKeyID, String sKeySN, int iMode, String sValue)
        {
            Boolean heard;
            lock (heardKeypads)
            {
                heard = heardKeypads.Contains(sKeySN);
            }
            Log("WriteKeypadParam sn=" + sKeySN + " mode=" + iMode + " value=" + sValue);
            String answer = connected && heard ? "OK" : "FAIL";
            Deliver(() => keypadParamCallback?.Invoke(BASE_ID, iKeyID, sKeySN, iMode, answer));
            return 1;
        }

        private static void ListenKeypads()
        {
            while (true)
            {
                using (TcpClient client = keypadListener.AcceptTcpClient())
                using (StreamReader reader = new StreamReader(client.GetStream()))
                {
                    String line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        String[] press = line.Trim().Split(new char[] { ' ' }, 4, StringSplitOptions.RemoveEmptyEntries);
                        int keyId, mode;
                        if (press.Length < 4 || !Int32.TryParse(press[0], out keyId) || !Int32.TryParse(press[2], out mode))
                        {
                            Log("bad keypad line: " + line);
                            continue;
                        }
                        lock (heardKeypads)
                        {
                            heardKeypads.Add(press[1]);
                        }
                        Log("Key " + line);
                        if (!connected || voteMode < 0)
                        {
                            continue;
                        }
                        float time = (float)voteTime.Elapsed.TotalSeconds;
                        Deliver(() => keyCallback?.Invoke(BASE_ID, keyId, press[1], mode, time, press[3]));
                    }
                }
            }
        }

        private static void Log(String info)
        {
            Deliver(() => logCallback?.Invoke(info));
        }

        // the base's callbacks come one after the other on the SDK's own worker thread
        private static void Deliver(Action callback)
        {
            lock (callbacks)
            {
                if (callbackThread == null)
                {
                    callbackThread = new Thread(RunCallbacks) { IsBackground = true };
                    callbackThread.Start();
                }
            }
            callbacks.Add(callback);
        }

        private static void RunCallbacks()
        {
            foreach (Action callback in callbacks.GetConsumingEnumerable())
            {
                try
                {
                    callback();
                }
                catch (Exception e)
                {
                    Console.WriteLine("SunVoteDll callback failure==" + e.Message);
                }
            }
        }
    }
}
