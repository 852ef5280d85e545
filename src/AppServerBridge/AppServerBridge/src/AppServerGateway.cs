/*
 * Exposes a remote WCF application server to COM clients by forwarding each call to a channel and
 * turning WCF errors into COMException. IAppServerGateway declares the COM-visible entry points;
 * AppServerGateway implements them together with the Midas.IAppServer AS_ members, converting COM
 * variants (DBNull, object) to the object[] arrays the service contract takes. Callers must call
 * Set_Appserver first and then ProgramLogin, because those two calls record the host, port and
 * login input that InicializaServer replays. On a CommunicationException or TimeoutException, some
 * methods rebuild the channel, log in again and repeat the call once, while others only rethrow as
 * COMException.
 */
using System;
using System.Runtime.InteropServices;

namespace AppServerBridge
{
    /// <summary>
    /// The fixed Guid is the COM interface identity that registered clients bind to, so changing it
    /// breaks callers compiled against it.
    /// </summary>
    [Guid("4D324132-7C72-41A7-B5C1-290C6FD469C5")]
    [ComVisible(true)]
    public interface IAppServerGateway
    {
        /// <summary>
        /// Must run before any other member; it stores host and port for later reconnects and opens
        /// the channel.
        /// </summary>
        void Set_Appserver(string host, string port);

        /// <summary>
        /// Besides calling the server, it records p_data_in so a later reconnect can log in again
        /// with the same data.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);

        /// <summary>
        /// A DBNull pDataIN is sent as a one-element array holding an empty string.
        /// </summary>
        int Generic(object pDataIN, out object pDataOUT);

        DateTime BuscarFechaServidor();

        void ActualizarSalidas(string pStCodProg);

        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);

        int GenerarRMT(object pDataIN);

        void AsignaEmpresa(object pDataIN);

        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }

    /// <summary>
    /// Late-bound COM clients create the class by this ProgId; AutoDual also exposes the class's
    /// own public members, including the AS_ methods, on a dual interface.
    /// </summary>
    [ProgId("KNmRbosiBD.KNmRbosi")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("F5805B5A-B9D2-4F37-AB93-EBE93A089974")]
    [ComVisible(true)]
    public class AppServerGateway : IAppServerGateway, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Stays null until Set_Appserver runs; a call made before that fails inside its try block
        /// and comes back wrapped in a COMException.
        /// </summary>
        private ServiceReference.IRemoteAppServer com = null;

        /// <summary>
        /// Fixed text added to some COMException messages for communication and timeout failures,
        /// in place of the exception's own message.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Login input captured by ProgramLogin and replayed by InicializaServer; it is null if
        /// ProgramLogin was never called.
        /// </summary>
        private object g_data_in;

        /// <summary>
        /// g_data_out and g_Txterror only receive the outputs of the replayed login; g_Txterror
        /// supplies the exception text when that login returns 1.
        /// </summary>
        private object g_data_out;

        private string g_Txterror;

        private string g_host;

        private string g_port;

        public AppServerGateway()
        {
        }

        /// <summary>
        /// Rebuilds the channel from the saved host and port and logs in again with the saved
        /// input, then throws if the login result is 1. A login that hits a communication or
        /// timeout failure returns 0 and does not throw here, so the retried call then goes to the
        /// new channel.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);

            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        public void Set_Appserver(string host, string port)
        {
            g_host = host;
            g_port = port;

            // Every call makes a new wrapper, so a reconnect replaces com; the old channel is
            // neither closed nor aborted here.
            KactusDiscovery.ServiceWrapper<ServiceReference.IRemoteAppServer> serviceWrapper = new KactusDiscovery.ServiceWrapper<ServiceReference.IRemoteAppServer>(host, port);
            com = serviceWrapper.Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// FaultException is caught before CommunicationException because it derives from it; if
        /// the order were swapped, server faults would trigger a reconnect instead of being
        /// reported.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object objReturn;

            try
            {
                objReturn = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                // COM interop marshals DBNull.Value as a Null variant, so a null result reaches
                // the caller as Null instead of an empty reference.
                if (objReturn == null)
                    return DBNull.Value;
                else
                    return objReturn;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // The retry runs inside the catch block, so any exception from InicializaServer or
                // the second call leaves this method as it was thrown, without the COMException
                // wrapping.
                InicializaServer();

                objReturn = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (objReturn == null)
                    return DBNull.Value;
                else
                    return objReturn;
            }
            catch (System.TimeoutException)
            {
                // Timeouts get the same single reconnect and retry as communication failures in
                // this method.
                InicializaServer();

                objReturn = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (objReturn == null)
                    return DBNull.Value;
                else
                    return objReturn;
            }
            catch (Exception ex)
            {
                // The exception's full type name comes directly before its message, with no
                // separator.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Normalises the COM arguments before the call: a null CommandText becomes "", and Params
        /// becomes an object[] for the contract. For example, Params = 5 is sent as {5}, a DBNull
        /// Params is sent as {""}, and an object[] is passed through unchanged.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
                CommandText = "";

            if (Params is DBNull)
                Params = "";

            object[] Pars;
            if ((Params is object[]) && !(Params is DBNull))
                Pars = (object[])Params;
            else
            {
                Pars = new object[1];
                Pars[0] = Params;
            }

            try
            {
                object returnValue = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Pars, ref OwnerData);

                // Params is reset to an empty string after a successful call, so the caller's ref
                // argument never receives the array the server may have changed in Pars.
                Params = "";

                return returnValue;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();

                // Pars and OwnerData are passed by ref, so the retry sends whatever values they
                // hold after the failed first attempt.
                object returnValue = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Pars, ref OwnerData);

                Params = "";

                return returnValue;
            }
            catch (System.TimeoutException)
            {
                InicializaServer();

                object returnValue = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Pars, ref OwnerData);

                Params = "";

                return returnValue;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// The cast of a non-DBNull Data to object[] runs outside the try block, so a value that is
        /// not an array throws InvalidCastException to the caller without COMException wrapping.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] Datos;
            if (Data is DBNull)
            {
                Datos = new object[1];
                Datos[0] = "";
            }
            else
                Datos = (object[])Data;

            try
            {
                return com.AS_DataRequest(ProviderName, Datos);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Only communication failures are retried here; a timeout is reported at once with
                // the fixed Message text.
                InicializaServer();

                return com.AS_DataRequest(ProviderName, Datos);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Same error pattern as AS_DataRequest: a single reconnect and retry for communication
        /// failures, and an immediate COMException for timeouts.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();

                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Forwards OwnerData by ref, so the caller's variable receives whatever the server sends
        /// back.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();

                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Row and RequestType go to the server unchanged; unlike the array-based members, there is
        /// no DBNull conversion.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();

                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// No reconnect is attempted; communication failures are rethrown with the exception's own
        /// message, and timeouts with the fixed Message text.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// A faulted WCF channel throws if closed, so it is aborted; any other state gets a normal
        /// Close. The casts assume the channel implements IClientChannel.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if (((System.ServiceModel.IClientChannel)com).State == System.ServiceModel.CommunicationState.Faulted)
                {
                    ((System.ServiceModel.IClientChannel)com).Abort();
                }
                else
                {
                    ((System.ServiceModel.IClientChannel)com).Close();
                }
            }
        }

        /// <summary>
        /// Communication and timeout failures do not throw. They set p_data_out to 0, return 0 and
        /// put the exception message in p_txtError, so callers must check p_txtError as well as the
        /// return value.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Saved before the cast, so a later reconnect replays this value even if this
                // login fails.
                g_data_in = p_data_in;

                // An argument that is not an object[] throws InvalidCastException, which the last
                // catch rethrows as a COMException.
                object[] data_in = (object[])p_data_in;

                object[] data_out;

                int returnValue = com.ProgramLogin(data_in, out data_out, out p_txtError);

                p_data_out = data_out;

                return returnValue;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (System.TimeoutException ex)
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
        /// Communication and timeout failures are not retried; both raise a COMException made of
        /// the type name and the fixed Message text.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] data_in;

            if (pDataIN is DBNull)
            {
                data_in = new object[1];

                data_in[0] = "";
            }
            else
                data_in = (object[])pDataIN;

            try
            {
                object[] data_out;

                int returnValue = com.Generic(data_in, out data_out);

                pDataOUT = data_out;

                return returnValue;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// From here on, messages put two spaces between the type name and the text, and none of
        /// these methods attempt a reconnect.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Sends the program code as it is; the server's reply carries no data and only errors are
        /// turned into exceptions.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// The cast of pArrPrograma is inside the try block, so a value that is not an array
        /// surfaces as a COMException whose message begins with the InvalidCastException type name.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] arrprogra = (object[])pArrPrograma;

                object[] data_out;

                com.BuscarPathProgramaArreglo(arrprogra, pStParams, pStTipUsua, pStCodUsua, out data_out);

                pDataOUT = data_out;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the server's integer result unchanged; an input that is not an object[] fails in
        /// the cast and is wrapped like any other error.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] data_in = (object[])pDataIN;

                return com.GenerarRMT(data_in);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Forwards the array to the server and returns nothing, so success is known only by the
        /// absence of an exception.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] data_in = (object[])pDataIN;

                com.AsignaEmpresa(data_in);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Like the AS_ApplyUpdates pattern, communication and timeout failures each get one
        /// reconnect and one retry; pStError and pDataOUT then come from the retried call.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] data_in = (object[])pDataIN;

                object[] data_out;

                int returnValue = com.EjecutarSQL(data_in, out data_out, out pStError);

                pDataOUT = data_out;

                return returnValue;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();

                // The cast is repeated because data_in was declared inside the try block and is
                // out of scope in this catch block.
                object[] data_in = (object[])pDataIN;

                object[] data_out;

                int returnValue = com.EjecutarSQL(data_in, out data_out, out pStError);

                pDataOUT = data_out;

                return returnValue;
            }
            catch (System.TimeoutException)
            {
                InicializaServer();

                object[] data_in = (object[])pDataIN;

                object[] data_out;

                int returnValue = com.EjecutarSQL(data_in, out data_out, out pStError);

                pDataOUT = data_out;

                return returnValue;
            }
            catch (Exception ex)
            {
                // Handles exceptions from the first attempt only; a failure in either retry block
                // propagates as thrown.
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
    }
}
