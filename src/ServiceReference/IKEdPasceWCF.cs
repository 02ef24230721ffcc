/*
 * Declares the WCF service contract that KEdPasce calls through its channel, one operation for
 * each method of the COM-facing class. Values passed from COM are typed as object or object[], and
 * most operations declare object[] as a known type for the serializer. The contract requires a
 * sessionful binding, so every channel the wrapper builds starts a new session. After building a
 * new channel, the wrapper calls ProgramLogin again before repeating the failed call.
 */
namespace KEdPasceBD.ServiceReference
{
    /// <summary>
    /// The Namespace value and every Action and ReplyAction string must match the service side, or
    /// calls fail to dispatch. SessionMode.Required rejects bindings that do not support sessions.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.ServiceModel.ServiceContractAttribute(Namespace="http://kactus", ConfigurationName="ServiceReference.IKEdPasceWCF", SessionMode=global::System.ServiceModel.SessionMode.Required)]
    public interface IKEdPasceWCF
    {
        
        /// <summary>
        /// ServiceKnownType(object[]) tells the serializer that values typed as object may hold
        /// object[] arrays, which is how COM clients pass them. The wrapper repeats this operation
        /// after a connection loss.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKEdPasceWCF/AS_ApplyUpdates", ReplyAction="http://kactus/IKEdPasceWCF/AS_ApplyUpdatesResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);
        
        /// <summary>
        /// Params is ref object[] here even though the COM method takes object. KEdPasce wraps a
        /// single value into a one-element array before calling, and it repeats this operation
        /// after both a connection loss and a timeout.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKEdPasceWCF/AS_GetRecords", ReplyAction="http://kactus/IKEdPasceWCF/AS_GetRecordsResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);
        
        /// <summary>
        /// Data is object[] here; KEdPasce turns DBNull into [""] and casts every other value
        /// before sending it.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKEdPasceWCF/AS_DataRequest", ReplyAction="http://kactus/IKEdPasceWCF/AS_DataRequestResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_DataRequest(string ProviderName, object[] Data);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKEdPasceWCF/AS_GetProviderNames", ReplyAction="http://kactus/IKEdPasceWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKEdPasceWCF/AS_GetParams", ReplyAction="http://kactus/IKEdPasceWCF/AS_GetParamsResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKEdPasceWCF/AS_RowRequest", ReplyAction="http://kactus/IKEdPasceWCF/AS_RowRequestResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);
        
        /// <summary>
        /// KEdPasce never resends this operation; results come back only through the ref
        /// parameters.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKEdPasceWCF/AS_Execute", ReplyAction="http://kactus/IKEdPasceWCF/AS_ExecuteResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);
        
        /// <summary>
        /// A result of 1 is what InicializaServer treats as a failed login, in which case it throws
        /// with pStError. The out array and the error text come back in the reply.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKEdPasceWCF/ProgramLogin", ReplyAction="http://kactus/IKEdPasceWCF/ProgramLoginResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKEdPasceWCF/Generic", ReplyAction="http://kactus/IKEdPasceWCF/GenericResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int Generic(object[] pDataIN, out object[] pDataOUT);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKEdPasceWCF/BuscarFechaServidor", ReplyAction="http://kactus/IKEdPasceWCF/BuscarFechaServidorResponse")]
        System.DateTime BuscarFechaServidor();
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKEdPasceWCF/ActualizarSalidas", ReplyAction="http://kactus/IKEdPasceWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKEdPasceWCF/BuscarPathProgramaArreglo", ReplyAction="http://kactus/IKEdPasceWCF/BuscarPathProgramaArregloResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKEdPasceWCF/GenerarRMT", ReplyAction="http://kactus/IKEdPasceWCF/GenerarRMTResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int GenerarRMT(object[] pDataIN);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKEdPasceWCF/AsignaEmpresa", ReplyAction="http://kactus/IKEdPasceWCF/AsignaEmpresaResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);
        
        /// <summary>
        /// This operation may be sent twice after a reconnect, because the wrapper retries it on
        /// connection loss.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKEdPasceWCF/EjecutarSQL", ReplyAction="http://kactus/IKEdPasceWCF/EjecutarSQLResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
        
        /// <summary>
        /// KEdPasce never resends this operation. A transport error comes back to COM as result 0,
        /// with the exception text in pStError.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKEdPasceWCF/Procesar", ReplyAction="http://kactus/IKEdPasceWCF/ProcesarResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int Procesar(object[] pDataIn, out object[] pDataOut, out string pStError);
        
        /// <summary>
        /// KEdPasce repeats this operation after both a connection loss and a timeout, so the
        /// service may receive the same request twice.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKEdPasceWCF/Progreso", ReplyAction="http://kactus/IKEdPasceWCF/ProgresoResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int Progreso(object[] pDataIn, out object[] pDataOut, out string pStError);
    }
}
