/*
 * Sends text as a form-encoded POST to a URL taken from the settings and returns the response body
 * as a string. PrepareRequest sets the method and headers first, then credentials, then the proxy,
 * all taken from user settings. SendRequest creates the request, passes it through PrepareRequest,
 * writes the UTF-8 body and reads the whole reply. Any failure is reported in a message box and
 * turned into a null result, which callers have to check for.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Forms;
using ObnoLin;

namespace AlraRio2
{
    public class GbConnect
    {
        /// <summary>
        /// Read once in the constructor, so later changes to the setting do not affect an existing
        /// instance.
        /// </summary>
        private readonly string _url;

        private string Url
        {
            get { return _url; }
        }

        public GbConnect()
        {
            _url = Settings.Default.MapRequestUrl;
        }

        public HttpWebRequest PrepareRequest(HttpWebRequest request)
        {
            request.ContentType = "application/x-www-form-urlencoded";
            request.Method      = "POST";
            request.AllowAutoRedirect              = false;
            request.UnsafeAuthenticatedConnectionSharing = true;
            request.KeepAlive                              = true;
            // This is a process-wide ServicePointManager setting, so it affects every later
            // request in the process, not only this one.
            ServicePointManager.Expect100Continue          = false;
            request.PreAuthenticate                        = true;
            // NetALogin selects the current Windows credentials; otherwise the stored login and
            // password with the current user's domain are used for both server and proxy.
            if (Settings.Default.NetALogin)
            {
                request.Proxy.Credentials = CredentialCache.DefaultCredentials;
            }
            else
            {
                request.Proxy.Credentials = new NetworkCredential(Settings.Default.NetUserLogin,
                                                                   Settings.Default.NetUserPassword,
                                                                   SystemInformation.UserDomainName);
                request.Credentials   = new NetworkCredential(Settings.Default.NetUserLogin,
                                                               Settings.Default.NetUserPassword,
                                                               SystemInformation.UserDomainName);
                request.UseDefaultCredentials = false;
            }
            // с прокси
            if (Settings.Default.NetAAutorization)
            {
                request.Proxy = WebRequest.DefaultWebProxy;
            }
            else
            {
                var proxy = new WebProxy(Settings.Default.NetPServer, Settings.Default.NetPort);
                request.Proxy         = proxy;
                request.PreAuthenticate = true;
                // The new proxy object has no credentials yet, so they are set again here in the
                // same way as above.
                if (Settings.Default.NetALogin)
                {
                    request.Proxy.Credentials = CredentialCache.DefaultCredentials;
                }
                else
                {
                    var netCred = new NetworkCredential(Settings.Default.NetUserLogin,
                                                         Settings.Default.NetUserPassword,
                                                         SystemInformation.UserDomainName);
                    request.Credentials   = netCred;
                    request.Proxy.Credentials = netCred;
                }
            }
            return request;
        }

        public string SendRequest(string data)
        {
            try
            {
                // TLS 1.2 is forced process-wide before the request is created.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                var request = (HttpWebRequest)WebRequest.Create(Url);

                request = PrepareRequest(request);
                var stream = request.GetRequestStream();

                // The data is sent as given, so it must already be form-encoded to match the
                // ContentType set in PrepareRequest.
                var buffer = Encoding.UTF8.GetBytes(data);

                stream.Write(buffer, 0, buffer.Length);
                stream.Close();

                // The body has to be fully written and the stream closed before GetResponse is
                // called.
                var response = (HttpWebResponse)request.GetResponse();
                var readText = new StreamReader(response.GetResponseStream()).ReadToEnd();

                response.Close();
                return readText;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Ошибка подключения к серверу Lorvarel.ru. \n\r" + ex.Message,
                                NorraLix.CommonMessages.LorvarelContours, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // Reached only after an exception, so null always means the request or the read
            // failed.
            return null;
        }
    }
}
