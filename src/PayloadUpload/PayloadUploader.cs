using System;
using System.Text;
using System.Net;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Windows.Forms;
using System.ComponentModel;
using App.Encoding;

namespace PayloadUpload
{
    /// <summary>
    /// Posts one JSON object on a BackgroundWorker and reports the outcome to the listener from
    /// RunWorkerCompleted.
    /// </summary>
    class PayloadUploader
    {
        /// <summary>
        /// Checked against the encoded body, not the raw JSON.
        /// </summary>
        private const int dataLimit = 16 * 1024 * 1024;//最大请求16M数据  
        private string remoteUrl;
        private JObject jsonParam;
        private IUploadCallback listener;
        private BackgroundWorker backgroundWorker;
        public PayloadUploader(string url, JObject param, IUploadCallback listener)
        {
            this.remoteUrl = url;
            this.jsonParam = param;
            this.listener = listener;
            backgroundWorker = new BackgroundWorker();  //实例化后台对象  
            backgroundWorker.DoWork += new DoWorkEventHandler(backgroundWorker_DoWork);
            backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorker_RunWorkerCompleted);
        }

        private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Codes are stored as ints, hence the casts on each case.
            UploadResult cb = (UploadResult)e.Result;
            if (listener != null)
            {
                if (cb != null)
                {
                    switch (cb.GetCode())
                    {
                        case (int)Code.RESULT_SUCCESS:
                            if (cb.GetValue() == null)
                            {
                                listener.OnSuccess(null);
                            }else
                                listener.OnSuccess((JObject)cb.GetValue());
                            break;
                        case (int)Code.RESULT_FAILED:
                            // A failure carries the server's integer error code.
                            listener.OnFailed((int)cb.GetValue());
                            break;
                        case (int)Code.RESULT_ERROR:
                        default:
                            listener.OnError(cb.GetValue() == null ? "Error" : (string)cb.GetValue());
                            break;
                    }
                }else
                    listener.OnError("Error");
            }
        }
        /**
         * 后台操作线程
         **/
        private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            e.Result = null;
            // The whole compact JSON is encoded and sent as the raw body. The reply is decoded the
            // same way below.
            String content = Base64Utilities.UrlBase64Codec.EncodeUrlBase64(jsonParam.ToString(Newtonsoft.Json.Formatting.None));
            byte[] data = Encoding.UTF8.GetBytes(content);
            if (data.Length > dataLimit) {
                e.Result = new UploadResult((int)Code.RESULT_ERROR, "http:通信数据包超过最大限制");
            }
            else
            {
                try
                {
                    HttpWebRequest httpWebRequest = HttpWebRequest.Create(remoteUrl) as HttpWebRequest;//Url指向一个支持对POST数据进行处理的CGI程序  
                    httpWebRequest.Method = "POST"; //POST数据请求  
                    httpWebRequest.ContentType = "application/x-www-form-urlencoded"; //编码格式指定  
                    httpWebRequest.ContentLength = data.Length;
                    // Both limits are 2 s, and a timeout becomes the "Timeout" error.
                    httpWebRequest.Timeout = 2000;
                    httpWebRequest.ReadWriteTimeout = 2000;
                    //POST数据写入，发给CGI  
                    Stream postStream = httpWebRequest.GetRequestStream();
                    postStream.Write(data, 0, data.Length);
                    postStream.Close();
                    //检查返回，并解析返回数据  
                    HttpWebResponse response = httpWebRequest.GetResponse() as HttpWebResponse;
                    // Any other outcome, including a non-200 status or an exception, leaves Result
                    // null and ends as the generic "Error".
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        Stream instream = response.GetResponseStream();
                        StreamReader sr = new StreamReader(instream, Encoding.UTF8);
                        string revice = sr.ReadToEnd();
                        instream.Close();
                        JObject jsonObject = JObject.Parse(Base64Utilities.UrlBase64Codec.DecodeUrlBase64(revice));
                        if (jsonObject != null)
                        {
                            // A reply without the expected "success" or "error" field throws here
                            // and also ends as the generic "Error".
                            if (jsonObject.GetValue("success").Value<bool>() == true)
                            {
                                // A JSON null "data" is reported as success with a null result.
                                if (jsonObject.GetValue("data").Type != JTokenType.Null)
                                {
                                    e.Result = new UploadResult((int)Code.RESULT_SUCCESS, jsonObject.GetValue("data").Value<JObject>());
                                }
                                else
                                {
                                    e.Result = new UploadResult((int)Code.RESULT_SUCCESS, null);
                                }
                            }
                            else
                            {
                                e.Result = new UploadResult((int)Code.RESULT_FAILED, jsonObject.GetValue("error").Value<int>());
                            }
                        }
                        else
                        {
                            e.Result = new UploadResult((int)Code.RESULT_ERROR, null);
                        }
                    }
                }
                catch(WebException ex) when (ex.Status == WebExceptionStatus.Timeout)
                {
                    e.Result = new UploadResult((int)Code.RESULT_ERROR, "Timeout");
                }catch(Exception ex)
                {
                    Console.WriteLine(ex.StackTrace);
                }
                // This fallback ensures the completed handler always receives a result.
                if (e.Result == null)
                {
                    e.Result = new UploadResult((int)Code.RESULT_ERROR, "Error");
                }
            }
        }

        /// <summary>
        /// BackgroundWorker throws if a previous post is still running, so one uploader sends one
        /// request at a time.
        /// </summary>
        public void Post()
        {
            backgroundWorker.RunWorkerAsync();  //开始异步操作  
        }

        public interface IUploadCallback
        { 
            void OnSuccess(JObject result);
            void OnFailed(int error);
            void OnError(string result);
        }
        /// <summary>
        /// data is a JObject or null for success, the server's int error code for failure, and a
        /// message or null for error.
        /// </summary>
        public class UploadResult
        {
            private int code;
            private Object data;
            public int GetCode() { return code; }
            public void SetCode(int code) { this.code = code; }
            public Object GetValue() { return data; }
            public void SetValue(Object data) { this.data = data; }
            public UploadResult(int c, Object d)
            {
                SetCode(c);
                SetValue(d);
            }
        }
    }
}
