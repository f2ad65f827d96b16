/*
 * Tests that GetRemoteVersions.Request turns the JSON answer from the version-list address into
 * VersionData entries, using a local HTTP server instead of the real one. VersionServer points
 * Constants.GET_VERS_DOMESTIC at a listener on a free loopback port and answers every request with
 * one fixed body on a background thread. On dispose it restores the address and closes the
 * listener. Each test wraps its request in a using block, so the address is put back even when an
 * assertion fails.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using NorriTia.Biz;
using NorriTia.Common;
using NorriTia.Model;
using Xunit;

namespace NorriTia.Tests
{
    public class RemoteVersionsTests
    {
        /// <summary>
        /// Serves body to every request on 127.0.0.1 until disposed, with the version list's
        /// address pointed at it.
        /// </summary>
        private sealed class VersionServer : IDisposable
        {
            private readonly HttpListener listener = new HttpListener();
            /// <summary>
            /// Captured before the constructor overwrites the address, so Dispose can restore the
            /// value that was in force before the server existed.
            /// </summary>
            private readonly string original = Constants.GET_VERS_DOMESTIC;

            public VersionServer(string body)
            {
                // Binding to port 0 lets the OS choose a free port, and the probe is stopped at
                // once so HttpListener can take that port.
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                string prefix = "http://127.0.0.1:" + port + "/";
                listener.Prefixes.Add(prefix);
                listener.Start();
                // The listener answers any path under the prefix with the same body, so this path
                // and query only need to form a valid address.
                Constants.GET_VERS_DOMESTIC = prefix + "apklist/?type=1";
                new Thread(() =>
                {
                    try
                    {
                        // The loop ends when Dispose closes the listener and GetContext throws;
                        // the empty catch lets the background thread exit quietly.
                        while (true)
                        {
                            HttpListenerContext context = listener.GetContext();
                            byte[] bytes = Encoding.UTF8.GetBytes(body);
                            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                            context.Response.Close();
                        }
                    }
                    catch (Exception) { }
                }) { IsBackground = true }.Start();
            }

            public void Dispose()
            {
                Constants.GET_VERS_DOMESTIC = original;
                listener.Close();
            }
        }

        [Fact]
        public void EachResultEntryBecomesAVersion()
        {
            using (new VersionServer("{\"sucess\":true,\"message\":\"\",\"result\":{\"2.1.0\":\"http://127.0.0.1/tc/ats-2.1.0.apk\",\"2.0.3\":\"http://127.0.0.1/tc/ats-2.0.3.apk\"}}"))
            {
                GetRemoteVersions.Request(out ObservableCollection<VersionData> versions);

                // Versions come out in the order of the result object's keys, "2.1.0" then
                // "2.0.3". Each key becomes Version and its value becomes URL.
                Assert.Equal(new[] { "2.1.0", "2.0.3" }, versions.Select(v => v.Version));
                Assert.Equal("http://127.0.0.1/tc/ats-2.1.0.apk", versions[0].URL);
            }
        }

        [Fact]
        public void FailedAnswerGivesNoVersions()
        {
            // The result object is not empty, so an empty collection here can only come from the
            // false flag under the "sucess" key.
            using (new VersionServer("{\"sucess\":false,\"message\":\"busy\",\"result\":{\"2.1.0\":\"http://127.0.0.1/a.apk\"}}"))
            {
                GetRemoteVersions.Request(out ObservableCollection<VersionData> versions);

                Assert.Empty(versions);
            }
        }
    }
}
