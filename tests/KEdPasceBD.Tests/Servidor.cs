using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using KEdPasceServer;

namespace KEdPasceBD.Tests
{
    /// <summary>
    /// Hosts the stand-in server on a free localhost port and points a new KEdPasce at it.
    /// </summary>
    public class Servidor : IDisposable
    {
        public readonly KEdPasce KEdPasce = new KEdPasce();
        private readonly int puerto;
        private ServiceHost host;

        public Servidor(string password)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            puerto = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            host = ServidorKEdPasce.Abrir(puerto);
            Conectar(password);
        }

        /// <summary>
        /// A new channel, logged in with the password unless it is null.
        /// </summary>
        public void Conectar(string password)
        {
            object dataOut;
            string error;
            KEdPasce.Set_Appserver("localhost", puerto.ToString());
            if (password != null)
            {
                KEdPasce.ProgramLogin(new object[] { "ana", password }, out dataOut, out error);
            }
        }

        public void Reiniciar()
        {
            host.Close();
            host = ServidorKEdPasce.Abrir(puerto);
        }

        public void Dispose()
        {
            host.Abort();
        }
    }
}
