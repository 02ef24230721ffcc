using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.ServiceModel;
using System.Threading;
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

        /// <summary>
        /// The channel that KEdPasce keeps in its private field.
        /// </summary>
        public IClientChannel Canal
        {
            get { return (IClientChannel)typeof(KEdPasce).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(KEdPasce); }
        }

        public void Reiniciar()
        {
            host.Close();
            host = ServidorKEdPasce.Abrir(puerto);
        }

        /// <summary>
        /// Runs the call with a one-second timeout while the server's console, which logs each
        /// call before it runs, is held for three seconds: the server answers after the timeout.
        /// </summary>
        public void Demorar(Action llamada)
        {
            Canal.OperationTimeout = TimeSpan.FromSeconds(1);
            ManualResetEventSlim tomada = new ManualResetEventSlim();
            Thread consola = new Thread(() => { lock (Console.Out) { tomada.Set(); Thread.Sleep(3000); } });
            consola.Start();
            tomada.Wait();
            try
            {
                llamada();
            }
            finally
            {
                consola.Join();
            }
        }

        public void Dispose()
        {
            host.Abort();
        }
    }
}
