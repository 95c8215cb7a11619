// Stand-in for the licence web service that EvtalixServicesClient calls (/Accounts/...): it can't
// be had, and it refuses every request (activation, trial, check, update, download) with 403.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace LicensingServer
{
    public static class Program
    {
        /// <summary>Listens on 127.0.0.1 at the given port, or a free one; returns its base address.</summary>
        public static string Start(int port = 0)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }

            var address = $"http://127.0.0.1:{port}/";
            var listener = new HttpListener();
            listener.Prefixes.Add(address);
            listener.Start();
            listener.BeginGetContext(Refuse, listener);
            return address.TrimEnd('/');
        }

        private static void Refuse(IAsyncResult result)
        {
            var listener = (HttpListener)result.AsyncState;
            var context = listener.EndGetContext(result);
            listener.BeginGetContext(Refuse, listener);

            var body = Encoding.UTF8.GetBytes("Refused: no licence is issued here.");
            context.Response.StatusCode = (int)HttpStatusCode.Forbidden;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        public static void Main(string[] args)
        {
            Console.WriteLine(Start(args.Length > 0 ? int.Parse(args[0]) : 0));
            Console.ReadLine();
        }
    }
}
