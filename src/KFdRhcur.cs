/*
 * Exposes a remote WCF session service to COM clients. KFdRhcur forwards each call through one
 * channel and wraps most failures in COMException. Set_Appserver must run first to create the
 * channel, and ProgramLogin must run before any reconnect, because they save the host, port and
 * login data that InicializaServer reuses to open a fresh channel and log in again after a
 * communication failure or timeout. What happens after a reconnect differs by method: the read
 * calls retry once, AS_ApplyUpdates and EjecutarSQL reconnect and then raise, and the rest raise
 * without reconnecting. COM variants are reshaped into the object[] arrays the service contract
 * expects.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.ServiceModel.Description;
using Midas;
using System.Data.SqlClient;
using KactusDiscovery;

namespace KFdRhcurBD
{
    /// <summary>
    /// AutoDual publishes the public members as a dual COM interface, so callers can bind early
    /// through the type library or late by name. The ProgId lets COM clients create the class by
    /// that string.
    /// </summary>
    [ComVisible(true)]
    [Guid("3D922B94-94D9-40A4-87C8-768C2CCFBC88")]
    [ProgId("KFdRhcurBD.KFdRhcur")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class KFdRhcur : IAppServerProxy, IAppServer, IDisposable
    {
        /// <summary>
        /// Appended after the exception's type name in the COMExceptions raised for communication
        /// failures and timeouts. Some methods join the two with two spaces and others with
        /// nothing, for example "System.TimeoutException" directly followed by the text.
        /// </summary>
        String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Session channel to the service. It is null until Set_Appserver runs and is replaced on
        /// every reconnect.
        /// </summary>
        KFdRhcurBD.ServiceReference.IKFdRhcurWCF com;
        /// <summary>
        /// g_data_in is the login input saved by ProgramLogin and sent again by InicializaServer.
        /// The output of that repeated login lands in g_data_out and is never handed to a caller.
        /// </summary>
        object g_data_in, g_data_out;
        /// <summary>
        /// Error text of the last reconnect login, used as the COMException message when that login
        /// returns 1.
        /// </summary>
        string g_Txterror;
        /// <summary>
        /// Host and port of the last Set_Appserver call, reused when InicializaServer rebuilds the
        /// channel.
        /// </summary>
        string g_host;
        string g_port;

        /// <summary>
        /// Creates no channel. If a service call comes before Set_Appserver, com is null, and the
        /// resulting NullReferenceException is turned into a COMException by the catch-all.
        /// </summary>
        public KFdRhcur()
        {

        }

        /// <summary>
        /// Reconnect step: a new channel first, then a login with the saved data, because the new
        /// session starts unauthenticated. A return of 1 from login is raised as a COMException
        /// with its error text, and the retry that follows never runs.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);

            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }   
        }
        #region IAppServerProxy Members

        /// <summary>
        /// Saves both values for later reconnects and replaces the current channel with a new one.
        /// The old channel is aborted, since after a failure it is often faulted or its session gone.
        /// </summary>
        public void Set_Appserver(string host, string port)
        {
            g_host = host;
            g_port = port;
            // Null on the first call, so nothing is aborted then.
            if (com != null)
                (com as IClientChannel).Abort();

            com = new ServiceWrapper<ServiceReference.IKFdRhcurWCF>(host, port).Channel; 
        }

        /// <summary>
        /// Sends the delta once. A null result from the service is returned as DBNull.Value, so the
        /// COM caller gets a Null variant rather than an empty one.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                return com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData ) ?? DBNull.Value;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // FaultException derives from CommunicationException, so the catch above must stay
                // first or faults would trigger a reconnect. The delta is not sent again, since the
                // server may have applied it before the connection dropped.
                InicializaServer();
                throw new COMException(e.Message);
            }
            catch (TimeoutException e)
            {
                // Timeouts also reconnect without resending. The message is the exception type
                // name followed directly by the inactivity text.
                InicializaServer();
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                // Any other exception keeps its own message, prefixed by its full type name with
                // no separator.
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }


        /// <summary>
        /// Read call that reconnects and retries once on both communication failures and timeouts.
        /// On success Params is set to "" for the caller, so any array the service returns in
        /// pArrParams is not handed back.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null CommandText is sent as "" and DBNull Params as "".
            if (CommandText == null)
            {
                CommandText = "";
            }
            if (Params is DBNull)
            {
                Params = "";
            }

            // A non-array Params is wrapped: Params = 5 is sent as { 5 }, DBNull as { "" }, and an
            // object[] is sent as it is.
            object[] pArrParams;
            if (Params is object[])
            {
                pArrParams = (object[])Params;
            }
            else
            {
                pArrParams = new object[1];
                pArrParams[0] = Params;
            }
            try
            {
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pArrParams, ref OwnerData );
                Params = "";
                return result;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // The retry sits outside the try, so a second failure propagates as its original
                // exception type, not as a COMException. If the reconnect login returns 1, its
                // COMException leaves before any retry.
                InicializaServer();
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pArrParams, ref OwnerData );
                Params = "";
                return result;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pArrParams, ref OwnerData );
                Params = "";
                return result;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] pArrParams;
            // A non-DBNull Data must already be an object[]. This cast runs before the try, so
            // another type leaves as an InvalidCastException rather than a COMException.
            if (!(Data is DBNull))
            {
                pArrParams = (object[])Data;
            }
            else
            {
                pArrParams = new object[1];
                pArrParams[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, pArrParams);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // Retries once after reconnecting. A timeout below neither reconnects nor retries
                // and only raises.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, pArrParams);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // Same pattern as AS_DataRequest: one retry after reconnecting on a communication
                // failure, none on a timeout.
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {   
                return com.AS_GetParams(ProviderName, ref OwnerData );
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // The retry sends the same ProviderName and OwnerData reference after the new
                // channel has logged in.
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData );
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }


        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData );
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // Reconnects and repeats the row request once with the same Row and RequestType.
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData );
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }


        /// <summary>
        /// Never reconnects or retries. Every failure, including a communication failure, becomes a
        /// COMException, and the channel is left as it is.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData );
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }

        }
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Saved before the call, so even the input of a failed login is what
                // InicializaServer sends on reconnect.
                g_data_in = p_data_in;

                object[] arrtemp;
                // p_data_in must be an object[]. The cast is inside the try, so a wrong type
                // reaches the catch-all and becomes a COMException carrying only its message.
                int intRetorno = com.ProgramLogin((object[])p_data_in, out arrtemp, out p_txtError);
                p_data_out = arrtemp;
                return intRetorno;

            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Communication and timeout failures return 1 with the error text instead of
                // throwing, so InicializaServer raises them and no retry follows.
                p_data_out = 0;
                p_txtError = e.Message;
                return 1;
            }
            catch (TimeoutException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 1;
            }
            catch (Exception e)
            {
                throw new COMException(e.Message);
            }
        }
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] pArrParams;
            // DBNull input is sent as { "" }. Any other value must be an object[], and because
            // this cast is before the try, a wrong type leaves as an InvalidCastException.
            if (pDataIN is DBNull)
            {
                pArrParams = new object[1];
                pArrParams[0] = "";
            }
            else
            {
                pArrParams = (object[])pDataIN;
            }
            try
            {
                object[] objTemp;
                int intRetorno = com.Generic(pArrParams, out objTemp);
                pDataOUT = objTemp;
                return intRetorno;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // No reconnect here. The channel is only rebuilt by Set_Appserver or by a method
                // that calls InicializaServer.
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Returns the DateTime the service reports. Failures other than faults are raised as the
        /// type name, two spaces and a message, without reconnecting.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Single forward with no reconnect, using the same three-part message format as
        /// BuscarFechaServidor.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] objTemp;
                // pArrPrograma must be an object[]. The cast is inside the try, so a wrong type
                // becomes a COMException. The array the service returns is passed back as
                // pDataOUT.
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out objTemp);
                pDataOUT = objTemp;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // Returns the service's integer unchanged. No failure reconnects the channel.
                return com.GenerarRMT((object[])pDataIN);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // Sends pDataIN as an object[] with no reconnect. Nothing comes back except
                // errors.
                com.AsignaEmpresa((object[])pDataIN);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] objTemp;
                // The return value and pStError come straight from the service, and this method
                // gives neither any added meaning.
                int intRetorno = com.EjecutarSQL((object[])pDataIN, out objTemp, out pStError);
                pDataOUT = objTemp;
                return intRetorno;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Reconnect, but do not send the statement again: it may have run before the
                // connection dropped.
                InicializaServer();
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                // Timeouts reconnect the same way. If that login returns 1, its COMException is
                // raised in place of the timeout message.
                InicializaServer();
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        #endregion
        private void OnChannelFaulted(Object sender, EventArgs e)
        {

        }
        public void Dispose()
        {
            // Close on a faulted channel throws, so a faulted channel is aborted instead. A null
            // channel, when Set_Appserver never ran, is skipped.
            if (com != null)
            {
                if ((com as IClientChannel).State == CommunicationState.Faulted)
                    (com as IClientChannel).Abort();
                else
                    (com as IClientChannel).Close();
            }
        }

    }
}
