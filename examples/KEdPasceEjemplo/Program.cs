/*
 * Drives KEdPasce the way a COM client would: it points it at the server given by the first two
 * arguments and logs in with the other two. It then stores two rows under the provider Clientes,
 * reads them back, runs one SQL text and prints the server date.
 */
using System;
using KEdPasceBD;

namespace KEdPasceEjemplo
{
    /// <summary>
    /// Plays the COM client's part: args are host, port, user and password of the app server.
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            using (KEdPasce kEdPasce = new KEdPasce())
            {
                object dataOut, ownerData = null;
                string txtError;
                kEdPasce.Set_Appserver(args[0], args[1]);
                int resultado = kEdPasce.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out txtError);
                Console.WriteLine("ProgramLogin: " + resultado + " " + txtError);
                // A non-zero ProgramLogin result is a refused login, so the program exits with 1
                // before any call that needs a session.
                if (resultado != 0)
                {
                    return 1;
                }

                int errores, recsOut;
                kEdPasce.AS_ApplyUpdates("Clientes", new object[] { new object[] { 1, "Ana" }, new object[] { 2, "Luis" } }, -1, out errores, ref ownerData);
                // DBNull.Value as the parameter with a Count of -1 asks for every row of the
                // provider. Against the test server that lists every row stored there since it
                // started.
                object parametros = DBNull.Value;
                object[] filas = (object[])kEdPasce.AS_GetRecords("Clientes", -1, out recsOut, 0, null, ref parametros, ref ownerData);
                foreach (object[] fila in filas)
                {
                    Console.WriteLine("Fila: " + string.Join(", ", fila));
                }
                Console.WriteLine("RecsOut: " + recsOut);

                kEdPasce.EjecutarSQL(new object[] { "SELECT * FROM Clientes" }, out dataOut, out txtError);
                Console.WriteLine("EjecutarSQL: " + string.Join(", ", (object[])dataOut) + " " + txtError);
                Console.WriteLine("BuscarFechaServidor: " + kEdPasce.BuscarFechaServidor());
            }
            return 0;
        }
    }
}
