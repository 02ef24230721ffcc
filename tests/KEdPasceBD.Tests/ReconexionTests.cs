/*
 * Breaks the connection under KEdPasce. Reiniciar swaps the host on the same port, which leaves no
 * logged-in session while the static rows survive. Demorar makes a call outlast a one-second
 * timeout.
 */
using System;
using System.Runtime.InteropServices;
using Xunit;

namespace KEdPasceBD.Tests
{
    /// <summary>
    /// The connection is dropped by closing the host and opening a new one on the same port.
    /// </summary>
    public class ReconexionTests
    {
        /// <summary>
        /// Expected in the message of each COMException raised for a call the tests expect not to
        /// be retried.
        /// </summary>
        private const string Inactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        private static object ownerData;

        [Fact]
        public void ConReintento_LaLlamadaVuelveConElLoginRepetido()
        {
            using (Servidor servidor = new Servidor("clave"))
            {
                object dataOut, parametros = DBNull.Value;
                string error;
                int errores, recsOut;
                servidor.KEdPasce.AS_ApplyUpdates("Reconexion", new object[] { new object[] { 1 }, new object[] { 2 } }, -1, out errores, ref ownerData);
                servidor.Reiniciar();
                // The rows stored before the restart remain, and reading them needs a session that
                // only a repeated login can give.
                Assert.Equal(2, ((object[])servidor.KEdPasce.AS_GetRecords("Reconexion", -1, out recsOut, 0, "", ref parametros, ref ownerData)).Length);
                servidor.Reiniciar();
                Assert.Equal(2, servidor.KEdPasce.Progreso(new object[] { "P", 3 }, out dataOut, out error));
                // The empty company and program code show that a new server session began.
                Assert.Equal(new object[] { "", "", "P", 3 }, dataOut);
            }
        }

        [Fact]
        public void SinReintento_DevuelveElErrorOLanzaCOMException()
        {
            using (Servidor servidor = new Servidor("clave"))
            {
                object dataOut, parametros = "x";
                string error;
                int errores;
                servidor.Reiniciar();
                // After a restart ProgramLogin is expected to return 0 and put a non-empty error
                // text rather than raise.
                Assert.Equal(0, servidor.KEdPasce.ProgramLogin(new object[] { "ana", "clave" }, out dataOut, out error));
                Assert.NotEmpty(error);
                servidor.Conectar("clave");
                servidor.Reiniciar();
                Assert.Equal(0, servidor.KEdPasce.Procesar(new object[] { "P" }, out dataOut, out error));
                Assert.NotEmpty(error);
                servidor.Conectar("clave");
                servidor.Reiniciar();
                Assert.Contains(Inactividad, Assert.Throws<COMException>(() => servidor.KEdPasce.Generic(new object[] { 1 }, out dataOut)).Message);
                servidor.Conectar("clave");
                servidor.Reiniciar();
                Assert.Contains(Inactividad, Assert.Throws<COMException>(() => servidor.KEdPasce.BuscarFechaServidor()).Message);
                servidor.Conectar("clave");
                servidor.Reiniciar();
                Assert.Contains(Inactividad, Assert.Throws<COMException>(() => servidor.KEdPasce.AS_Execute("Reconexion", "", ref parametros, ref ownerData)).Message);
                servidor.Conectar("clave");
                // The server logs each call before running it and its console is held for three
                // seconds, so the timeout must surface with the inactivity message.
                Assert.Contains(Inactividad, Assert.Throws<COMException>(() => servidor.Demorar(() => servidor.KEdPasce.AS_ApplyUpdates("Demora", new object[] { new object[] { 1 } }, -1, out errores, ref ownerData))).Message);
                servidor.Conectar("clave");
                Assert.Contains(Inactividad, Assert.Throws<COMException>(() => servidor.Demorar(() => servidor.KEdPasce.EjecutarSQL(new object[] { "INSERT" }, out dataOut, out error))).Message);
            }
        }

        [Fact]
        public void LoginRepetidoRechazado_LanzaCOMExceptionConElMotivo()
        {
            // An empty password makes the first login fail. After the restart the repeated login
            // is expected to be refused with the server's reason.
            using (Servidor servidor = new Servidor(""))
            {
                object dataOut;
                string error;
                servidor.Reiniciar();
                COMException ex = Assert.Throws<COMException>(() => servidor.KEdPasce.Progreso(new object[] { "P" }, out dataOut, out error));
                Assert.Equal("Usuario o contraseña vacíos", ex.Message);
            }
        }
    }
}
