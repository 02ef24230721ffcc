// Stand-in for the app server, which can't be had here. It hosts the library's own contract
// IKEdPasceWCF on net.tcp://localhost:<port>/ and computes every answer from what the call sends.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading;
using KactusDiscovery;
using KEdPasceBD.ServiceReference;

namespace KEdPasceServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class ServidorKEdPasce : IKEdPasceWCF
    {
        static readonly Dictionary<string, List<object[]>> Proveedores = new Dictionary<string, List<object[]>>();
        string usuario;
        string empresa = "";
        string ultimoPrograma = "";

        static void Main(string[] args)
        {
            Abrir(int.Parse(args[0]));
            Console.WriteLine("Servidor de prueba escuchando en net.tcp://localhost:" + args[0] + "/");
            Thread.Sleep(Timeout.Infinite);
        }

        public static ServiceHost Abrir(int puerto)
        {
            ServiceHost host = new ServiceHost(typeof(ServidorKEdPasce));
            ServiceEndpoint endpoint = host.AddServiceEndpoint(typeof(IKEdPasceWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + puerto + "/");
            OperationKnownTypesBehavior.Apply(endpoint.Contract);
            host.Open();
            return host;
        }

        void Registrar(string operacion, bool exigeLogin = true)
        {
            Console.WriteLine(DateTime.Now.ToString("HH:mm:ss") + " " + operacion + " (" + (usuario ?? "sin sesión") + ")");
            if (exigeLogin && usuario == null)
            {
                throw new FaultException("Sesión no iniciada: ejecute ProgramLogin antes de " + operacion);
            }
        }

        static List<object[]> Filas(string proveedor)
        {
            List<object[]> filas;
            if (!Proveedores.TryGetValue(proveedor, out filas))
            {
                filas = new List<object[]>();
                Proveedores[proveedor] = filas;
            }
            return filas;
        }

        int Responder(string operacion, object[] pDataIN, out object[] pDataOUT)
        {
            Registrar(operacion);
            pDataOUT = new object[] { empresa, ultimoPrograma }.Concat(pDataIN).ToArray();
            return pDataIN.Length;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Registrar("ProgramLogin", false);
            string user = pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : "";
            string password = pDataIN.Length > 1 ? Convert.ToString(pDataIN[1]) : "";
            pDataOUT = null;
            if (user == "" || password == "")
            {
                pStError = "Usuario o contraseña vacíos";
                return 1;
            }
            usuario = user;
            pDataOUT = new object[] { user };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            return Responder("Generic", pDataIN, out pDataOUT);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pStError = "";
            return Responder("EjecutarSQL", pDataIN, out pDataOUT);
        }

        public int Procesar(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            pStError = "";
            return Responder("Procesar", pDataIn, out pDataOut);
        }

        public int Progreso(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            pStError = "";
            return Responder("Progreso", pDataIn, out pDataOut);
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Registrar("GenerarRMT");
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Registrar("AsignaEmpresa");
            empresa = Convert.ToString(pDataIN[0]);
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Registrar("ActualizarSalidas");
            ultimoPrograma = pStCodProg;
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Registrar("BuscarPathProgramaArreglo");
            pDataOUT = pArrPrograma.Select(programa => (object)(pStTipUsua + "/" + pStCodUsua + "/" + programa + "?" + pStParams)).ToArray();
        }

        public DateTime BuscarFechaServidor()
        {
            Registrar("BuscarFechaServidor");
            return DateTime.Now;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Registrar("AS_ApplyUpdates " + ProviderName);
            object[] items = (object[])Delta;
            object[] rechazados = items.Where(item => !(item is object[])).ToArray();
            lock (Proveedores)
            {
                Filas(ProviderName).AddRange(items.OfType<object[]>());
            }
            ErrorCount = rechazados.Length;
            return rechazados.Length == 0 ? null : rechazados;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Registrar("AS_GetRecords " + ProviderName + " " + CommandText.Trim());
            object clave = Params[0];
            object[] filas;
            lock (Proveedores)
            {
                filas = Filas(ProviderName).Where(fila => "".Equals(clave) || Equals(fila[0], clave)).ToArray<object>();
            }
            if (Count > 0)
            {
                filas = filas.Take(Count).ToArray();
            }
            RecsOut = filas.Length;
            return filas;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Registrar("AS_RowRequest " + ProviderName);
            lock (Proveedores)
            {
                return Filas(ProviderName).FirstOrDefault(fila => Equals(fila[0], Row));
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Registrar("AS_Execute " + ProviderName);
            object clave = Params is object[] ? ((object[])Params)[0] : Params;
            lock (Proveedores)
            {
                Filas(ProviderName).RemoveAll(fila => Equals(fila[0], clave));
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Registrar("AS_GetParams " + ProviderName);
            lock (Proveedores)
            {
                return Filas(ProviderName).Count;
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Registrar("AS_DataRequest " + ProviderName);
            return Data;
        }

        public object AS_GetProviderNames()
        {
            Registrar("AS_GetProviderNames");
            lock (Proveedores)
            {
                return string.Join(",", Proveedores.Keys);
            }
        }
    }
}
