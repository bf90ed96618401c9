/*
 * Wraps synchronous HttpWebRequest calls to two base URLs. There are three kinds: GETs whose body
 * is returned as text, GETs whose body is returned as bytes, and JSON POSTs whose reply is
 * deserialised into ResponseResult. The request methods log Entry and Exit through LoggerHelper.
 * On a caught exception they post an error record to the InsertLog path through the static
 * objSerHpr instance, then return an empty string, null or the default ResponseResult.
 * insertlogfromMobile swallows its own exceptions, so a failed log post is not reported anywhere.
 */
using ValvoLix.Helpers;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using Xamarin.Forms;

namespace ValvoLix.Helper
{
    public class ServiceHelper : IDisposable
    {
        /*Working URL*/
        public static string WebServiceURL = "https://logistics-service.example/Mobile.svc/";
        public static string WebServicePDFURL = "https://logistics-service.example/PDFService.svc/";
        /// <summary>
        /// Computed once at type initialisation; DeclaringType here is ServiceHelper, so every log
        /// record carries that name.
        /// </summary>
        private static string LogClassName = MethodBase.GetCurrentMethod().DeclaringType.Name.ToString();
        /// <summary>
        /// Read on every use. The Properties indexer throws KeyNotFoundException when the user id
        /// was never stored, including when the read happens inside a catch block.
        /// </summary>
        private static string userid => Application.Current.Properties[Constants.App_Prop_UserId].ToString();

        /*Call Logger*/
        public LoggerHelper ObjLogger = new LoggerHelper();
        /// <summary>
        /// Shared static instance that the catch blocks use to send error logs; building it also
        /// creates its own LoggerHelper.
        /// </summary>
        public static ServiceHelper objSerHpr = new ServiceHelper();

        /// <summary>
        /// Releases nothing, so wrapping a ServiceHelper in a using block only limits its scope.
        /// </summary>
        void IDisposable.Dispose()
        {

        }

        public byte[] GetWebServiceStreamResponse(string UrlContent)
        {
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), nameof(GetWebServiceStreamResponse));
            byte[] Pdfbytes = null;
            try
            {
                // The concatenated path is used as a format string, so a '{' or '}' in UrlContent
                // raises FormatException, which the catch below handles.
                var request = HttpWebRequest.Create(String.Format(WebServicePDFURL + UrlContent));
                request.ContentType = "application/json";
                request.Method = "GET";
                using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
                {
                    // GetResponse throws WebException for error statuses, so this branch only sees
                    // other non-200 replies, and those end with a null result.
                    if (response.StatusCode != HttpStatusCode.OK)
                    {

                    }
                    else
                    {
                        // The whole body is buffered in memory, and ToArray returns a new array of
                        // exactly the body's length.
                        var contentStream = new MemoryStream();
                        response.GetResponseStream().CopyTo(contentStream);
                        Pdfbytes = contentStream.ToArray();
                        // Returning here skips the Exit log below, so Exit is written only when
                        // the method returns null.
                        return Pdfbytes;
                    }
                }
            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), nameof(GetWebServiceStreamResponse));
            return null;
        }
        public ResponseResult SetSignatureWebService(string UrlContent, string jsoncontent)
        {
            // A new ResponseResult has code 0, which the code == 1 rule below treats as failure.
            ResponseResult result = new ResponseResult();
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), nameof(SetSignatureWebService));
            try
            {
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(WebServiceURL + UrlContent);
                httpWebRequest.Method = "POST";
                httpWebRequest.ContentType = "application/json";
                // ASCII encoding turns each non-ASCII character into '?', so ContentLength equals
                // the character count, e.g. "é" is sent as one '?' byte.
                byte[] jsonbyte = Encoding.ASCII.GetBytes(jsoncontent);
                httpWebRequest.ContentLength = jsonbyte.Length;
                Stream stream = httpWebRequest.GetRequestStream();
                stream.Write(jsonbyte, 0, jsonbyte.Length);
                stream.Close();
                HttpWebResponse httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                string resultJson = "";
                HttpWebResponse Webresponse = (HttpWebResponse)httpWebRequest.GetResponse();

                if (Webresponse.StatusCode == HttpStatusCode.OK)
                {
                    using (var streamReader = new StreamReader(Webresponse.GetResponseStream()))
                    {
                        resultJson = streamReader.ReadToEnd();
                    }
                }
                // An empty body deserialises to null, so the initial empty result is kept and
                // gets the common error.
                result = JsonConvert.DeserializeObject<ResponseResult>(resultJson) ?? result;
                // Only code 1 counts as success; any other value, including an id such as 42, gets
                // the common error text.
                result.msg = result.code == 1 ? Constants.Msg_Saved_Success : Constants.Msg_Common_Error;
            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), nameof(SetSignatureWebService));
            return result;
        }
        public string GetWebServiceJsonResponse(string UrlContent)
        {
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), nameof(GetWebServiceJsonResponse));
            // Starting empty means an exception or a non-200 reply returns "" rather than null.
            string result = String.Empty;
            try
            {
                // The same brace rule applies as in the byte request, because the path is again
                // used as a format string.
                var request = HttpWebRequest.Create(String.Format(WebServiceURL + UrlContent));
                request.ContentType = "application/json";
                request.Method = "GET";
                using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
                {
                    if (response.StatusCode != HttpStatusCode.OK)
                    {

                    }
                    else
                    {
                        using (var streamReader = new StreamReader(response.GetResponseStream()))
                        {
                            result = streamReader.ReadToEnd();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), nameof(GetWebServiceJsonResponse));
            return result;
        }
        /// <summary>
        /// Same request as SetSignatureWebService, used for general saves. The code is the saved
        /// record's id, or -1 on failure; msg is set from it.
        /// </summary>
        public ResponseResult SaveData(string UrlContent, string jsoncontent)
        {
            ResponseResult result = new ResponseResult { code = -1 };
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), nameof(SaveData));
            try
            {
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(WebServiceURL + UrlContent);
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Method = "POST";
                // UTF-8 keeps non-ASCII text, unlike SetSignatureWebService. ContentLength is the
                // byte count, which can exceed the character count: "é" is 2 bytes.
                byte[] jsonbyte = Encoding.UTF8.GetBytes(jsoncontent);
                httpWebRequest.ContentLength = jsonbyte.Length;
                Stream stream = httpWebRequest.GetRequestStream();
                stream.Write(jsonbyte, 0, jsonbyte.Length);
                stream.Close();
                HttpWebResponse httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                string resultJson = "";
                HttpWebResponse Webresponse = (HttpWebResponse)httpWebRequest.GetResponse();

                if (Webresponse.StatusCode == HttpStatusCode.OK)
                {
                    using (var streamReader = new StreamReader(Webresponse.GetResponseStream()))
                    {
                        resultJson = streamReader.ReadToEnd();
                    }
                }
                // An empty or "null" body keeps the -1 default. A reply without a code field
                // deserialises with code 0, and that counts as success, as does {"code":42}.
                result = JsonConvert.DeserializeObject<ResponseResult>(resultJson) ?? result;
                result.msg = result.code != -1 ? Constants.Msg_Saved_Success : Constants.Msg_Common_Error;
            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), nameof(SaveData));
            return result;
        }

        /*Log Service */
        public void insertlogfromMobile(string UrlContent, string classname, string errormessage, string type, string userid,string methodname)
        {
            // Created before the try, so an invalid URL throws UriFormatException to the caller.
            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(WebServiceURL + UrlContent);
            try
            {
                var request = HttpWebRequest.Create(String.Format(WebServiceURL + UrlContent));
                // Json.NET writes the logclass property names as the JSON keys, e.g. ClassName,
                // LogInformation and userid.
                var jsoncontent = JsonConvert.SerializeObject(new logclass { ClassName = classname, LogInformation = errormessage, LogType = type, userid = userid, MethodName= methodname});
                // ASCII again, so non-ASCII characters in exception messages reach the log as '?'.
                byte[] jsonbyte = Encoding.ASCII.GetBytes(jsoncontent);
                request.Method = "POST";
                request.ContentType = "application/json";
                request.ContentLength = jsonbyte.Length;
                // The request body is written, then the response is read and closed, which sends it.
                using (var stream = request.GetRequestStream())
                {
                    stream.Write(jsonbyte, 0, jsonbyte.Length);
                }
                // Closing the response releases the connection; the reply body is never read.
                request.GetResponse().Close();
            }
            catch (Exception Exc)
            {

            }
        }

    }
    /// <summary>
    /// Payload serialised by insertlogfromMobile; its property names, including lower-case userid,
    /// become the JSON keys exactly as written.
    /// </summary>
    public class logclass
    {
        public string ClassName { get; set; }
        public string LogInformation { get; set; }
        public string LogType { get; set; }

        public string MethodName { get; set; }

        public string userid { get; set; }
    }
}
