/*
 * Sends a JSON string by HTTP POST to the data service URL taken from settings and returns the
 * reply text. SendRequest creates the request and passes it through PrepareRequest, which sets the
 * method, headers and connection options. PrepareRequest then chooses credentials and a proxy from
 * settings: either the user's default credentials or a login and password with the user's domain,
 * and either the system proxy or a server and port taken from settings.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Forms;
using NorraLix;

namespace ObnoLin
{
    public class GbConnect
    {
        /// <summary>
        /// The URL is read once, when the instance is created, so a later change to the setting
        /// needs a new instance.
        /// </summary>
        private readonly string _url = Settings.Default.DataServiceUrl;

        public HttpWebRequest PrepareRequest(HttpWebRequest request)
        {
            request.ContentType = "application/json";
            request.Method = "POST";

            request.AllowAutoRedirect = false;
            request.UnsafeAuthenticatedConnectionSharing = true;
            request.KeepAlive = true;
            // This static setting applies to every request in the process, not just this one.
            ServicePointManager.Expect100Continue = false;
            request.PreAuthenticate = true;

            if (Settings.Default.NetALogin)
            {
                request.Proxy.Credentials = CredentialCache.DefaultCredentials;
            }
            else
            {
                // Explicit credentials go both to the proxy and to the target server, with the
                // domain of the logged-in user.
                request.Proxy.Credentials = new NetworkCredential(
                    Settings.Default.NetUserLogin, Settings.Default.NetUserPassword,
                    SystemInformation.UserDomainName);
                request.Credentials = new NetworkCredential(Settings.Default.NetUserLogin,
                    Settings.Default.NetUserPassword, SystemInformation.UserDomainName);
                request.UseDefaultCredentials = false;
            }

            if (Settings.Default.NetAAutorization)
            {
                request.Proxy = WebRequest.DefaultWebProxy;
            }
            else
            {
                // A new WebProxy carries no credentials, so they are assigned again below to the
                // new object.
                var wp = new WebProxy(Settings.Default.NetPServer, Settings.Default.NetPort);

                request.Proxy = wp;
                request.PreAuthenticate = true;

                if (Settings.Default.NetALogin)
                {
                    request.Proxy.Credentials = CredentialCache.DefaultCredentials;
                }
                else
                {
                    var cred = new NetworkCredential(Settings.Default.NetUserLogin,
                        Settings.Default.NetUserPassword, SystemInformation.UserDomainName);
                    request.Credentials = cred;
                    request.Proxy.Credentials = cred;
                }
            }

            return request;
        }

        public string SendRequest(string data)
        {
            try
            {
                // The protocol is set process-wide to TLS 1.2 before each request is created.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                var request = (HttpWebRequest)WebRequest.Create(_url);
                request = PrepareRequest(request);

                var postStream = request.GetRequestStream();
                // The body is UTF-8 encoded and written in one piece; the stream is closed before
                // GetResponse is called.
                var postBytes = Encoding.UTF8.GetBytes(data);

                postStream.Write(postBytes, 0, postBytes.Length);
                postStream.Close();

                var response = (HttpWebResponse)request.GetResponse();
                var reader = new StreamReader(response.GetResponseStream());
                var readReply = reader.ReadToEnd();
                response.Close();
                return readReply;
            }
            catch (Exception e)
            {
                // Any failure while connecting, sending or reading is shown to the user and not
                // rethrown.
                MessageBox.Show(@"Ошибка сервера данных:" + e.Message, CommonMessages.LorvarelContours,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }

            // Callers get null on failure and must check for it.
            return null;
        }
    }
}
