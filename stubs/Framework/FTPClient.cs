// Stand-in for the host's FTP client (DRAVEVIO.PCM.CP.Common.FTPClient): a real FTP download
// through the framework's FtpWebRequest.
using System;
using System.IO;
using System.Net;

namespace DRAVEVIO.PCM.CP.Common.FTPClient
{
    /// <summary>
    /// One FTP session with a server: log in, then fetch files.
    /// </summary>
    public class FTPSession
    {
        private string m_host;
        private int m_port;
        private NetworkCredential m_credential;

        public FTPSession(string host, int port)
        {
            m_host = host;
            m_port = port;
        }

        private FtpWebRequest Request(string file, string method)
        {
            FtpWebRequest request = (FtpWebRequest)WebRequest.Create("ftp://" + m_host + ":" + m_port + "/" + file);
            request.Method = method;
            request.Credentials = m_credential;
            request.UsePassive = true;
            request.Timeout = 10000;
            return request;
        }

        /// <summary>Checks that the host name is usable.</summary>
        public bool Initialize()
        {
            return Uri.CheckHostName(m_host) != UriHostNameType.Unknown;
        }

        /// <summary>Logs in: true when the server accepts the user and lists its folder.</summary>
        public bool LogIn(string user, string password)
        {
            m_credential = new NetworkCredential(user, password);
            try
            {
                using (WebResponse response = Request("", WebRequestMethods.Ftp.ListDirectory).GetResponse())
                {
                    return true;
                }
            }
            catch (WebException)
            {
                return false;
            }
        }

        /// <summary>Downloads a file into a local folder.</summary>
        public bool GetFile(string remoteName, string localFolder)
        {
            try
            {
                Directory.CreateDirectory(localFolder);
                using (WebResponse response = Request(remoteName, WebRequestMethods.Ftp.DownloadFile).GetResponse())
                using (Stream source = response.GetResponseStream())
                using (FileStream target = File.Create(Path.Combine(localFolder, remoteName)))
                {
                    source.CopyTo(target);
                }
                return true;
            }
            catch (WebException)
            {
                return false;
            }
        }

        public void End()
        {
            m_credential = null;
        }
    }
}
