// Stand-in for the Kactus application server, which can't be had here. It hosts the library's
// IRemoteAppServer contract over net.tcp, prints each call it receives, and answers from what the
// call sent: no database. Usage: KactusServer HOST PORT USER PASSWORD PROVIDER...
using System;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using AppServerBridge.ServiceReference;

namespace KactusServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class RemoteAppServer : IRemoteAppServer
    {
        private static string user;

        private static string password;

        private static string[] providers;

        private bool loggedIn;

        public static ServiceHost Start(string host, string port, string user, string password, string[] providers)
        {
            RemoteAppServer.user = user;
            RemoteAppServer.password = password;
            RemoteAppServer.providers = providers;

            ServiceHost serviceHost = new ServiceHost(typeof(RemoteAppServer), new Uri("net.tcp://" + host + ":" + port + "/"));
            serviceHost.AddServiceEndpoint(typeof(IRemoteAppServer), new NetTcpBinding(SecurityMode.Transport), "");
            serviceHost.Open();
            return serviceHost;
        }

        public static void Main(string[] args)
        {
            Start(args[0], args[1], args[2], args[3], args.Skip(4).ToArray());
            Console.WriteLine("Kactus stand-in listening at net.tcp://" + args[0] + ":" + args[1] + "/");
            Thread.Sleep(Timeout.Infinite);
        }

        private static string Text(object value)
        {
            object[] items = value as object[];
            return items == null ? Convert.ToString(value) : "[" + string.Join(",", items.Select(Text)) + "]";
        }

        // Prints the call, refuses it before a good login, and gives back the text of what it received.
        private string Received(string operation, params object[] values)
        {
            string text = operation + " " + string.Join(" ", values.Select(Text));
            Console.WriteLine(text);
            if (!loggedIn && operation != "ProgramLogin")
                throw new FaultException(operation + " refused: no login in this session");
            return text;
        }

        private static void CheckProvider(string ProviderName)
        {
            if (!providers.Contains(ProviderName))
                throw new FaultException("Unknown provider " + ProviderName);
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            OwnerData = Received("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            CheckProvider(ProviderName);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            OwnerData = Received("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            CheckProvider(ProviderName);
            RecsOut = Count;
            return OwnerData;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return Received("AS_DataRequest", ProviderName, Data);
        }

        public object AS_GetProviderNames()
        {
            Received("AS_GetProviderNames");
            return string.Join(",", providers);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            OwnerData = Received("AS_GetParams", ProviderName, OwnerData);
            CheckProvider(ProviderName);
            return OwnerData;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            OwnerData = Received("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            return OwnerData;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Params = OwnerData = Received("AS_Execute", ProviderName, CommandText, Params, OwnerData);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Received("ProgramLogin", pDataIN);
            loggedIn = pDataIN.Length >= 2 && Equals(pDataIN[0], user) && Equals(pDataIN[1], password);
            pDataOUT = new object[] { loggedIn ? user : "" };
            pStError = loggedIn ? "" : "Wrong user or password for " + pDataIN[0];
            return loggedIn ? 0 : 1;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            pDataOUT = new object[] { Received("Generic", pDataIN) };
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Received("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Received("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            pDataOUT = new object[] { Received("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua) };
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Received("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Received("AsignaEmpresa", pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = new object[] { Received("EjecutarSQL", pDataIN) };
            pStError = "";
            return 0;
        }
    }
}
