using System;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using QGWinClass.entity;
using QGWinClass.utils;

namespace QGWinClass.http
{
    public class QGRequestClient

    {
       
        /// <summary>
        /// 发送get请求
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="url"></param>
        public static void getMethod<T>(Form form, String url, Action<T> successAction,Action<String, String> failureAction)
        {
            try
            {
                // The request runs on a pool thread. Exceptions there never reach the catch below;
                // they end up in the OnlyOnFaulted continuation.
                Task.Factory.StartNew(() =>
                {
                    Console.WriteLine("thisis getMethod thread=="+ System.Threading.Thread.CurrentThread.GetHashCode());
                    // Strips every space, including any inside query values.
                    url = url.Replace(" ", "");
                    LogUtil.Log(LogType.HTTP_LOG, ":===:" + url);
                    WebClient webClient = new WebClient();
                    webClient.Headers.Add("Cookie", "PHPSESSID=" + new CookieWorker().GetCookieString(url) + ";");
                    //App版本添加
                    webClient.Headers.Add("version", getAppVersion());
                    String response = webClient.DownloadString(url);
                    // Responses from the MQTT key and e-mail endpoints carry secrets, so their
                    // bodies are not logged.
                    Boolean hasSecret = url.StartsWith(QGRequestConstant.GETMQTT) || url.StartsWith(QGRequestConstant.GET_EMAIL);
                    String logData = hasSecret ? "[内容已隐藏]" : response;
                    Console.WriteLine("thisis data==" + logData);
                    LogUtil.Log(LogType.HTTP_LOG, ":===:" + logData);
                    // Expected envelope is {code, desc, data}, where code "10000" means success.
                    JObject dataJson = JsonConvert.DeserializeObject<JObject>(response);
                    if (dataJson.ContainsKey("code"))
                    {
                        String code = dataJson.GetValue("code").ToString();
                        if (code.Equals("10000"))
                        {
                            //成功返回数据
                            String dataStr;
                            if (dataJson.ContainsKey("data"))
                            {
                                dataStr = dataJson.GetValue("data").ToString();
                            }
                            else
                            {
                                // With no data field, T is deserialised from "{}".
                                dataStr = JsonConvert.SerializeObject(new Object());
                            }
                            T data = JsonConvert.DeserializeObject<T>(dataStr);
                            // With a form, the callback runs on its UI thread. form.Invoke blocks
                            // this worker until the callback returns.
                            if (form != null)
                            {
                                form.Invoke(new Action(() => {
                                    successAction.Invoke(data);
                                }));
                            }
                            else
                            {
                                successAction.Invoke(data);
                            }

                        }
                        else
                        {
                            //返回的数据不对
                            invokeFailure(form, failureAction, code, dataJson.GetValue("desc").ToString());

                        }

                    }
                    else
                    {
                        //返回的数据不对
                        invokeFailure(form, failureAction, "-10000", "接口请求错误！");

                    }
                }).ContinueWith(task =>
                {
                    //后台请求或回调出错
                    String message = task.Exception.GetBaseException().Message;
                    // Covers failures in the request, in parsing and in successAction itself,
                    // because Invoke rethrows callback exceptions on this thread.
                    LogUtil.Log(LogType.HTTP_LOG, message);
                    invokeFailure(form, failureAction, "-10000", message);
                }, TaskContinuationOptions.OnlyOnFaulted);

                
            }
            catch (Exception e)
            {
                // Only reached if the task cannot be started. Request errors are reported through
                // the continuation instead.
                failureAction.Invoke("-10000", e.Message);
                LogUtil.Log(LogType.HTTP_LOG, e.Message);
            }



        }
        //在窗口线程上（有窗口时）调用失败回调
        private static void invokeFailure(Form form, Action<String, String> failureAction, String code, String desc)
        {
            if (form != null)
            {
                form.Invoke(new Action(() => {
                    failureAction.Invoke(code, desc);
                }));
            }
            else
            {
                failureAction.Invoke(code, desc);
            }
        }
        public static String getAppVersion()
        {
            String[] versionArray = Assembly.GetExecutingAssembly().GetName().Version.ToString().Split('.');
            return versionArray[0]+"."+ versionArray[1] + "." + versionArray[2];
        }

    }
}
