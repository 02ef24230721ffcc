/*
 * Runs each public call of KEdPasce against the test server over a real net.tcp channel, so the
 * assertions pin down how KEdPasce converts values on the way: DBNull.Value reaches the server as
 * an empty string, a null reply comes back as DBNull.Value, and server faults surface as
 * COMException. Each test builds its own Servidor, which logs in unless the password is null.
 * Stored rows live in a static table of the server, and each test writes under its own provider
 * name.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Xunit;

namespace KEdPasceBD.Tests
{
    public class KEdPasceTests
    {
        private static object ownerData;

        /// <summary>
        /// Checks two things every caller relies on: RecsOut equals the number of rows returned,
        /// and the ref parameter always comes back as an empty string, whether it held an array, a
        /// number or DBNull.Value. CommandText is null here and the server calls Trim on it, so the
        /// call only works if KEdPasce sends some other text.
        /// </summary>
        private static object[] Filas(KEdPasce kEdPasce, string proveedor, int count, object parametros)
        {
            int recsOut;
            object[] filas = (object[])kEdPasce.AS_GetRecords(proveedor, count, out recsOut, 0, null, ref parametros, ref ownerData);
            Assert.Equal(filas.Length, recsOut);
            Assert.Equal("", parametros);
            return filas;
        }

        private static void Agregar(KEdPasce kEdPasce, string proveedor)
        {
            int errores;
            kEdPasce.AS_ApplyUpdates(proveedor, new object[] { new object[] { 1, "Ana" }, new object[] { 2, "Luis" }, new object[] { 1, "Eva" } }, -1, out errores, ref ownerData);
        }

        [Fact]
        public void ProgramLogin_DevuelveElUsuarioOElMotivo()
        {
            // A null password leaves the session without a login, so ProgramLogin is tested on its
            // own: result 0 with the user in dataOut, or 1 with the reason.
            using (Servidor servidor = new Servidor(null))
            {
                object dataOut;
                string error;
                Assert.Equal(0, servidor.KEdPasce.ProgramLogin(new object[] { "luis", "clave" }, out dataOut, out error));
                Assert.Equal(new object[] { "luis" }, dataOut);
                Assert.Equal(1, servidor.KEdPasce.ProgramLogin(new object[] { "luis", "" }, out dataOut, out error));
                Assert.Equal("Usuario o contraseña vacíos", error);
            }
        }

        [Fact]
        public void AS_ApplyUpdates_GuardaLasFilasYDevuelveLasRechazadas()
        {
            using (Servidor servidor = new Servidor("clave"))
            {
                int errores;
                // The server stores only items that are arrays. The string mal is counted in
                // ErrorCount and returned.
                object rechazados = servidor.KEdPasce.AS_ApplyUpdates("Apply", new object[] { new object[] { 1, "Ana" }, "mal", new object[] { 2, "Luis" } }, -1, out errores, ref ownerData);
                Assert.Equal(1, errores);
                Assert.Equal(new object[] { "mal" }, rechazados);
                // With nothing rejected the server answers null, which is expected back as
                // DBNull.Value. This leaves three stored rows: Ana, Luis and Eva.
                Assert.Equal(DBNull.Value, servidor.KEdPasce.AS_ApplyUpdates("Apply", new object[] { new object[] { 3, "Eva" } }, -1, out errores, ref ownerData));
                Assert.Equal(3, Filas(servidor.KEdPasce, "Apply", -1, DBNull.Value).Length);
            }
        }

        [Fact]
        public void AS_GetRecords_EnvuelveParamsYCommandText()
        {
            using (Servidor servidor = new Servidor("clave"))
            {
                Agregar(servidor.KEdPasce, "Records");
                // Rows match when their first element equals the first element of Params. Key 1
                // gives Ana and Eva in stored order. A bare 2 must be wrapped into an array and
                // gives Luis. DBNull.Value, sent as an empty string, matches all three.
                Assert.Equal(new object[] { new object[] { 1, "Ana" }, new object[] { 1, "Eva" } }, Filas(servidor.KEdPasce, "Records", -1, new object[] { 1 }));
                Assert.Equal(new object[] { new object[] { 2, "Luis" } }, Filas(servidor.KEdPasce, "Records", -1, 2));
                Assert.Equal(3, Filas(servidor.KEdPasce, "Records", -1, DBNull.Value).Length);
            }
        }

        [Fact]
        public void AS_DataRequest_EnviaLosDatosODBNullComoVacio()
        {
            using (Servidor servidor = new Servidor("clave"))
            {
                Assert.Equal(new object[] { 1, "dos" }, servidor.KEdPasce.AS_DataRequest("Data", new object[] { 1, "dos" }));
                Assert.Equal(new object[] { "" }, servidor.KEdPasce.AS_DataRequest("Data", DBNull.Value));
            }
        }

        [Fact]
        public void AS_GetProviderNames_AS_GetParams_AS_RowRequest_AS_Execute_TrabajanSobreElProveedor()
        {
            using (Servidor servidor = new Servidor("clave"))
            {
                Agregar(servidor.KEdPasce, "Provider");
                // Names come back as one comma-joined string that also holds other tests'
                // providers, so only membership is checked.
                Assert.Contains("Provider", ((string)servidor.KEdPasce.AS_GetProviderNames()).Split(','));
                Assert.Equal(3, servidor.KEdPasce.AS_GetParams("Provider", ref ownerData));
                Assert.Equal(new object[] { 2, "Luis" }, servidor.KEdPasce.AS_RowRequest("Provider", 2, 0, ref ownerData));
                object parametros = new object[] { 1, "x" };
                // Execute removes every row whose key equals the first parameter element, 1,
                // dropping Ana and Eva and leaving 1 row.
                servidor.KEdPasce.AS_Execute("Provider", "DELETE", ref parametros, ref ownerData);
                Assert.Equal(1, servidor.KEdPasce.AS_GetParams("Provider", ref ownerData));
            }
        }

        [Fact]
        public void AsignaEmpresa_ActualizarSalidas_Generic_SeVenEnLaRespuesta()
        {
            using (Servidor servidor = new Servidor("clave"))
            {
                object dataOut;
                servidor.KEdPasce.AsignaEmpresa(new object[] { "EMP01", "otra" });
                servidor.KEdPasce.ActualizarSalidas("NOM001");
                // This session now holds the first AsignaEmpresa element and the program code.
                // Generic puts both ahead of its input and returns the input length.
                Assert.Equal(2, servidor.KEdPasce.Generic(new object[] { 7, "x" }, out dataOut));
                Assert.Equal(new object[] { "EMP01", "NOM001", 7, "x" }, dataOut);
                // DBNull.Value arrives as a one-item array with an empty string, so the length is
                // 1.
                Assert.Equal(1, servidor.KEdPasce.Generic(DBNull.Value, out dataOut));
                Assert.Equal(new object[] { "EMP01", "NOM001", "" }, dataOut);
            }
        }

        [Fact]
        public void EjecutarSQL_Procesar_Progreso_DevuelvenLaRespuestaDelServidor()
        {
            using (Servidor servidor = new Servidor("clave"))
            {
                object dataOut;
                string error;
                Assert.Equal(2, servidor.KEdPasce.EjecutarSQL(new object[] { "SELECT 1", 5 }, out dataOut, out error));
                // A new session has an empty company and program code, hence the two leading empty
                // strings.
                Assert.Equal(new object[] { "", "", "SELECT 1", 5 }, dataOut);
                Assert.Equal(2, servidor.KEdPasce.Procesar(new object[] { "P1", 6 }, out dataOut, out error));
                Assert.Equal(new object[] { "", "", "P1", 6 }, dataOut);
                Assert.Equal(2, servidor.KEdPasce.Progreso(new object[] { "P2", 7 }, out dataOut, out error));
                Assert.Equal(new object[] { "", "", "P2", 7 }, dataOut);
                Assert.Equal("", error);
            }
        }

        [Fact]
        public void BuscarPathProgramaArreglo_GenerarRMT_BuscarFechaServidor()
        {
            using (Servidor servidor = new Servidor("clave"))
            {
                object dataOut;
                servidor.KEdPasce.BuscarPathProgramaArreglo(new object[] { "P1", "P2" }, "x=1", "A", "ana", out dataOut);
                Assert.Equal(new object[] { "A/ana/P1?x=1", "A/ana/P2?x=1" }, dataOut);
                Assert.Equal(3, servidor.KEdPasce.GenerarRMT(new object[] { 1, 2, 3 }));
                Assert.InRange(servidor.KEdPasce.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            }
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            using (Servidor servidor = new Servidor("clave"))
            {
                servidor.KEdPasce.Dispose();
                // The private channel is read by reflection to show that Dispose on KEdPasce
                // closed it.
                Assert.Equal(CommunicationState.Closed, servidor.Canal.State);
            }
        }

        [Fact]
        public void SinLogin_LaFallaLlegaComoCOMExceptionConElMotivo()
        {
            using (Servidor servidor = new Servidor(null))
            {
                object dataOut;
                // Without a login the server faults with a message naming the call. The test
                // expects the same message in a COMException.
                COMException ex = Assert.Throws<COMException>(() => servidor.KEdPasce.Generic(new object[] { 1 }, out dataOut));
                Assert.Equal("Sesión no iniciada: ejecute ProgramLogin antes de Generic", ex.Message);
            }
        }
    }
}
