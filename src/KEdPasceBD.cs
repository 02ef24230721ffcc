/*
 * Exposes a remote WCF service to COM clients: KEdPasce forwards each COM call to a channel of
 * IKEdPasceWCF and turns service faults and transport errors into COMException or into error
 * outputs. Set_Appserver must run first, because it builds the channel from host and port.
 * ProgramLogin must run before any reconnect, since it stores the login input that
 * InicializaServer replays. Several methods handle a CommunicationException by calling
 * InicializaServer, which builds a fresh channel and logs in again, and then repeat the call once;
 * AS_GetRecords and Progreso do the same on a timeout. Arguments arrive as object and are cast or
 * wrapped into object[] before the call, and AS_GetRecords, AS_DataRequest and Generic send DBNull
 * as an empty string.
 */
using System;
using System.ServiceModel;
using System.Runtime.InteropServices;
using KactusDiscovery;
using KEdPasceBD.ServiceReference;

namespace KEdPasceBD
{
    /// <summary>
    /// COM identity of the callable interface. COM clients bind to the GUID and to the member
    /// signatures, so changing either breaks existing clients.
    /// </summary>
    [ComVisible(true)]
    [Guid("6610D125-042B-4CBE-8E0B-D9B05C9634FD")]  // Identificador único para la interfaz
    public interface IKEdPasce
    {
        /// <summary>
        /// Must be called before any other member, since it builds the channel every other call
        /// uses; host and port are also kept for reconnects.
        /// </summary>
        void Set_Appserver(string host, string port);

        /// <summary>
        /// p_data_in must hold an object[] at run time; the implementation casts it and keeps the
        /// original for replaying the login after a reconnect.
        /// </summary>
        Int32 ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);

        int Generic(object pDataIN, out object pDataOUT);

        DateTime BuscarFechaServidor();

        void ActualizarSalidas(string pStCodProg);
        
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);

        int GenerarRMT(object pDataIN);

        void AsignaEmpresa(object pDataIN);

        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);

        int Procesar(object pDataIn, out object pDataOut, out string pStError);

        int Progreso(object pDataIn, out object pDataOut, out string pStError);

    }

    /// <summary>
    /// AutoDual exposes the class members as a dual COM interface whose layout follows member
    /// order, so reordering or inserting public members changes what early-bound clients see.
    /// ProgId is the name late-bound clients use to create the object.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("A298CA4D-8EEA-4B74-A080-341AC7EEA369")]  // Identificador único para la clase
    [ProgId("KEdPasceBD.KEdPasce")]  // Identificador de tipo único para la clasee
    public class KEdPasce : IKEdPasce, Midas.IAppServer, IDisposable
    {
        #region Variables
        /// <summary>
        /// Client channel to the service, created by Set_Appserver and replaced on each reconnect.
        /// It is null until Set_Appserver runs, so an earlier call fails with a
        /// NullReferenceException inside the try block, and the catch-all turns that into a
        /// COMException.
        /// </summary>
        private IKEdPasceWCF com;
        
        /// <summary>
        /// Login input from the last ProgramLogin call, replayed by InicializaServer. It is stored
        /// before the cast and the remote call, so even a failed login replaces it.
        /// </summary>
        object g_data_in;
        /// <summary>
        /// Outputs of the login replayed by InicializaServer; g_Txterror becomes the COMException
        /// text when that login returns 1.
        /// </summary>
        object g_data_out;
        string g_Txterror;        
        /// <summary>
        /// Host and port from the last Set_Appserver call, reused to rebuild the channel on
        /// reconnect.
        /// </summary>
        string g_host;
        string g_port;

        /// <summary>
        /// Session-expired text appended to the exception type name when a timeout is reported, and
        /// in some methods a connection loss too. The AS_ methods and Generic append it with no
        /// separator, for example "System.TimeoutException" followed directly by the text, while
        /// the other methods put two spaces between them.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        #endregion

        #region Envolturas de DataSnap

        /// <summary>
        /// A CommunicationException triggers one reconnect and one repeat of the call. A failure
        /// during the repeat is thrown from inside the catch block, so it reaches the caller
        /// unwrapped. A timeout is reported without repeating, since the server may have applied
        /// the delta.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                // A null result is replaced by DBNull so the COM caller receives a null variant
                // instead of an empty one.
                object valor = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return valor == null ? System.DBNull.Value : valor;
            }
            catch (FaultException ex)
            {
                // Service faults keep only their own message, while the other failures below are
                // prefixed with the exception type name.
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object valor = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return valor == null ? System.DBNull.Value : valor;
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Normalizes Params to an object[] before the call: DBNull becomes "" and is sent as [""],
        /// a single value such as 5 is sent as [5], and an object[] passes through unchanged.
        /// Unlike AS_ApplyUpdates, this method also reconnects and repeats the call after a
        /// timeout.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {

            object[] Params1;
            // A null CommandText is sent as an empty string.
            CommandText = CommandText == null ? "" : CommandText;
            Params = Params is DBNull ? "" : Params;

            if (Params is object[] && !(Params is DBNull))
            {
                Params1 = (object[])Params;
            }
            else
            {
                Params1 = new object[1];
                Params1[0] = Params;
            }
            
            try
            {
                object ns = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Params1, ref OwnerData);
                // The Params1 array updated by the service is not copied back, so after a
                // successful call the caller gets an empty string in Params.
                Params = "";
                return ns;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object ns = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Params1, ref OwnerData);
                Params = "";
                return ns;
            }
            catch (TimeoutException)
            {
                // The repeat sends the same normalized Params1 and CommandText on the new channel.
                // A failure during the repeat is thrown from inside this catch block and reaches
                // the caller unconverted.
                InicializaServer();
                object ns = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Params1, ref OwnerData);
                Params = "";
                return ns;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Any Data that is not DBNull is cast to object[] before the try block, so a value of
        /// another type fails with an InvalidCastException that is not turned into a COMException.
        /// A null Data passes the cast and is sent as a null array, and DBNull is sent as [""].
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] Data1;
            if (!(Data is DBNull))
            {
                Data1 = (object[])Data;
            }
            else
            {
                Data1 = new object[1];
                Data1[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, Data1);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, Data1);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// AS_GetProviderNames, AS_GetParams and AS_RowRequest follow one pattern: a connection
        /// loss causes one reconnect and a repeat, and a timeout is reported with the
        /// session-expired text.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Unlike the other AS_ wrappers, this method does not retry after a connection loss; only
        /// the exception message is passed on. The updated Params and OwnerData reach the caller
        /// only when the call succeeds.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref  Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        #endregion
        
        #region KFuncMed
        /// <summary>
        /// A connection loss or timeout does not throw here. The method returns 0, sets p_data_out
        /// to the boxed integer 0 and sets p_txtError to the exception message, so callers have to
        /// read p_txtError as well as the result.
        /// </summary>
        public Int32 ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {            
            try
            {
                g_data_in = p_data_in;
                // The cast runs inside the try block, so a non-array input becomes a COMException
                // carrying the InvalidCastException message.
                object[] p_data_In1 = (object[])p_data_in;
                object[] p_data_Out1;
                Int32 Resultado = com.ProgramLogin(p_data_In1, out p_data_Out1, out p_txtError);
                p_data_out = p_data_Out1;
                return Resultado;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                p_data_out = 0; 
                p_txtError = ex.Message;
                return 0;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }

        /// <summary>
        /// DBNull input is sent as [""]. Any other value is cast to object[] before the try block,
        /// so a wrong type throws an InvalidCastException that is not converted. Neither a
        /// connection loss nor a timeout is retried; both are reported with the session-expired
        /// text.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {            
            object[] pDataIN1;
             if (pDataIN is DBNull)
            {
                pDataIN1 = new object[1];
                pDataIN1[0] = "";
            }
            else
            {
                pDataIN1 = (object[]) pDataIN;
            }
            try
            {
                object[] pDataOUT1;
                int Resultado = com.Generic(pDataIN1, out pDataOUT1);
                pDataOUT = pDataOUT1;
                
                return Resultado;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
             catch (Exception ex)
             {
                 throw new COMException(ex.GetType().FullName + ex.Message);
             }
        }

        /// <summary>
        /// This method and the four that follow never retry: a connection loss and a timeout both
        /// throw a COMException with the type name, two spaces and the session-expired text.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();                
                
            }            
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }                
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }            
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }                
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast runs inside the try block, so a value that is not an array is reported
                // as a COMException that names InvalidCastException.
                object[] pArrPrograma1 = (object[])pArrPrograma;
                object[] pDataOUT1;
                com.BuscarPathProgramaArreglo(pArrPrograma1, pStParams, pStTipUsua, pStCodUsua, out pDataOUT1);
                pDataOUT = pDataOUT1;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] pDataIN1 = (object[])pDataIN;
                return com.GenerarRMT(pDataIN1);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] pDataIN1 = (object[])pDataIN;
                com.AsignaEmpresa(pDataIN1);                
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// On connection loss, the session is rebuilt and logged in again, and the same SQL request
        /// is sent a second time. A timeout is reported without resending, since the server may
        /// have run the request.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            // Both arrays are declared outside the try block so that the catch block below can
            // reuse them for the repeated call.
            object[] pDataIN1, pDataOUT1;
            int Resultado;
            try
            {
                pDataIN1 = (object[])pDataIN;                
                Resultado = com.EjecutarSQL(pDataIN1, out pDataOUT1, out pStError);
                pDataOUT = pDataOUT1;                
                return Resultado;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // If the replayed login returns 1, InicializaServer throws a COMException here and
                // the SQL request is not sent again.
                InicializaServer();
                // The input is assigned again because the compiler does not treat pDataIN1 as
                // definitely assigned inside the catch block.
                pDataIN1 = (object[])pDataIN;
                Resultado = com.EjecutarSQL(pDataIN1, out pDataOUT1, out pStError);
                pDataOUT = pDataOUT1;
                return Resultado;
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Like ProgramLogin, a connection loss or timeout returns 0, with the boxed integer 0 in
        /// pDataOut and the exception message in pStError, and no reconnect is made.
        /// </summary>
        public int Procesar(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] pDataIn1 = (object[])pDataIn;
                object[] pDataOut1;
                Int32 Resultado = com.Procesar(pDataIn1, out pDataOut1, out pStError);
                pDataOut = pDataOut1;
                return Resultado;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                pDataOut = 0;
                pStError = ex.Message;
                return 0;
            }
            catch (TimeoutException ex)
            {
                pDataOut = 0;
                pStError = ex.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Both a connection loss and a timeout cause a reconnect and one repeat. A failure during
        /// the repeat is thrown from inside the catch block and reaches the caller unconverted.
        /// </summary>
        public int Progreso(object pDataIn, out object pDataOut, out string pStError)
        {
            object[] pDataIn1, pDataOut1;
            Int32 Resultado;            
            try
            {
                pDataIn1 = (object[])pDataIn;
                Resultado = com.Progreso(pDataIn1, out pDataOut1, out pStError);
                pDataOut = pDataOut1;
                return Resultado;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                pDataIn1 = (object[])pDataIn;
                Resultado = com.Progreso(pDataIn1, out pDataOut1, out pStError);
                pDataOut = pDataOut1;
                return Resultado;
            }
            catch (TimeoutException)
            {
                // A timeout is retried here, unlike in EjecutarSQL, so the same request may reach
                // the service twice.
                InicializaServer();
                pDataIn1 = (object[])pDataIn;
                Resultado = com.Progreso(pDataIn1, out pDataOut1, out pStError);
                pDataOut = pDataOut1;
                return Resultado;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        #endregion

        #region Dispose y CerrarConexioness
        public KEdPasce()
        {

        }

        /// <summary>
        /// Rebuilds the channel from the stored host and port, then replays the stored login. It
        /// needs earlier calls to Set_Appserver and ProgramLogin; otherwise the host, port and
        /// login input are still null. A login result of 1 throws the returned error text. A
        /// connection loss during the replay makes ProgramLogin return 0 instead, so nothing is
        /// thrown here and the caller repeats its request on the new channel.
        /// </summary>
        private void InicializaServer()
        {
            this.Set_Appserver(g_host, g_port);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
        }

        public void Set_Appserver(string host, string port)
        {
            g_host = host;
            g_port = port;
            // Assigning a new channel to com is the only step that moves later calls onto a fresh
            // connection; reconnects depend on it.
            this.com = new ServiceWrapper<IKEdPasceWCF>(host, port).Channel;    
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// A faulted channel is aborted, because closing a faulted WCF channel throws; any other
        /// channel is closed normally. If Set_Appserver never ran, nothing happens.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                // WCF channel proxies implement IClientChannel, so the contract-typed field can be
                // cast to it to read the state and close the channel.
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    ((IClientChannel)com).Close();
                }
            }
        }
        #endregion        
    }
}
