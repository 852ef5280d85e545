using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KactusServer;
using Xunit;

namespace AppServerBridge.Tests
{
    // Each test runs AppServerGateway as the host does against the Kactus stand-in on a free loopback port.
    public class AppServerGatewayTests : IDisposable
    {
        private readonly string port;

        private ServiceHost server;

        private readonly AppServerGateway gateway = new AppServerGateway();

        public AppServerGatewayTests()
        {
            // Port 0 makes the system pick a free loopback port; the listener is stopped at once
            // so the server can bind that port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
            listener.Stop();

            StartServer("secret");
            gateway.Set_Appserver("127.0.0.1", port);
        }

        public void Dispose()
        {
            gateway.Dispose();
            server.Close();
        }

        private void StartServer(string password)
        {
            server = RemoteAppServer.Start("127.0.0.1", port, "admin", password, new[] { "Clientes" });
        }

        private void RestartServer(string password)
        {
            // Closing the host ends every session, so the new host starts with no one logged in.
            server.Close();
            StartServer(password);
        }

        private int Login(string password, out object dataOut, out string error)
        {
            return gateway.ProgramLogin(new object[] { "admin", password }, out dataOut, out error);
        }

        private void Login()
        {
            object dataOut;
            string error;
            Assert.Equal(0, Login("secret", out dataOut, out error));
        }

        [Fact]
        public void ProgramLoginAnswersTheServerDataOrItsErrorText()
        {
            object dataOut;
            string error;

            Assert.Equal(1, Login("wrong", out dataOut, out error));
            Assert.Equal("Wrong user or password for admin", error);

            Assert.Equal(0, Login("secret", out dataOut, out error));
            Assert.Equal(new object[] { "admin" }, dataOut);
        }

        [Fact]
        public void MidasReadsSendWhatTheHostGaveAndReturnTheAnswers()
        {
            Login();
            Assert.Equal("Clientes", gateway.AS_GetProviderNames());

            int recsOut;
            object parameters = DBNull.Value;
            object ownerData = "o";
            object records = gateway.AS_GetRecords("Clientes", 5, out recsOut, 0, null, ref parameters, ref ownerData);
            Assert.Equal("AS_GetRecords Clientes 5 0  [] o", records);
            Assert.Equal(5, recsOut);
            Assert.Equal(records, ownerData);
            // The empty array the server kept comes back to the host as an empty string.
            Assert.Equal("", parameters);

            parameters = 7;
            // A single value reaches the server wrapped in a one-element array, while an array is
            // sent as it is.
            Assert.Contains(" [7] ", (string)gateway.AS_GetRecords("Clientes", 1, out recsOut, 0, "select", ref parameters, ref ownerData));
            parameters = new object[] { 1, "x" };
            Assert.Contains(" [1,x] ", (string)gateway.AS_GetRecords("Clientes", 1, out recsOut, 0, "select", ref parameters, ref ownerData));

            Assert.Equal("AS_DataRequest Clientes []", gateway.AS_DataRequest("Clientes", DBNull.Value));
            ownerData = "o";
            Assert.Equal("AS_GetParams Clientes o", gateway.AS_GetParams("Clientes", ref ownerData));
            // AS_RowRequest echoes the ownerData that AS_GetParams left, so ref values carry from
            // one call to the next.
            Assert.Equal("AS_RowRequest Clientes row 2 AS_GetParams Clientes o", gateway.AS_RowRequest("Clientes", "row", 2, ref ownerData));
        }

        [Fact]
        public void MidasWritesReturnTheirOutAndRefValues()
        {
            Login();

            int errorCount = -1;
            object ownerData = "o";
            Assert.Equal(DBNull.Value, gateway.AS_ApplyUpdates("Clientes", "delta", 10, out errorCount, ref ownerData));
            Assert.Equal(0, errorCount);
            Assert.Equal("AS_ApplyUpdates Clientes delta 10 o", ownerData);

            object parameters = "p";
            ownerData = "o";
            gateway.AS_Execute("Clientes", "update", ref parameters, ref ownerData);
            Assert.Equal("AS_Execute Clientes update p o", parameters);
            Assert.Equal(parameters, ownerData);
        }

        [Fact]
        public void KactusCallsReachTheServerAfterLogin()
        {
            Assert.Throws<COMException>(() => gateway.ActualizarSalidas("P1"));
            Assert.Throws<COMException>(() => gateway.AsignaEmpresa(new object[] { "E1" }));
            Login();
            gateway.ActualizarSalidas("P1");
            gateway.AsignaEmpresa(new object[] { "E1" });

            object dataOut;
            Assert.Equal(1, gateway.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "Generic " }, dataOut);

            Assert.True(Math.Abs((gateway.BuscarFechaServidor() - DateTime.Now).TotalMinutes) < 1);

            gateway.BuscarPathProgramaArreglo(new object[] { "P1" }, "prm", "A", "u1", out dataOut);
            Assert.Equal(new object[] { "BuscarPathProgramaArreglo [P1] prm A u1" }, dataOut);

            Assert.Equal(2, gateway.GenerarRMT(new object[] { 1, 2 }));

            string error;
            Assert.Equal(0, gateway.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
            // The input array fills the params of the echo, so its items print without the
            // brackets that BuscarPathProgramaArreglo's first argument got.
            Assert.Equal(new object[] { "EjecutarSQL select 1" }, dataOut);
        }

        [Fact]
        public void ALostSessionIsOpenedAgainWithTheLastLogin()
        {
            Login();
            // The restarted host has no session, so this answer shows the gateway logged in again
            // with the last credentials before it repeated the call.
            RestartServer("secret");
            object dataOut;
            string error;
            Assert.Equal(0, gateway.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "EjecutarSQL select 1" }, dataOut);

            RestartServer("changed");
            object ownerData = null;
            int errorCount;
            // With the password changed, the repeated login is refused, and its error text becomes
            // the exception message.
            COMException ex = Assert.Throws<COMException>(() => gateway.AS_ApplyUpdates("Clientes", "delta", 0, out errorCount, ref ownerData));
            Assert.Equal("Wrong user or password for admin", ex.Message);
        }

        [Fact]
        public void ErrorsReachTheCallerAsComExceptions()
        {
            Assert.Equal("AS_GetProviderNames refused: no login in this session", Assert.Throws<COMException>(() => gateway.AS_GetProviderNames()).Message);

            Login();
            object ownerData = null;
            Assert.Equal("Unknown provider Ventas", Assert.Throws<COMException>(() => gateway.AS_GetParams("Ventas", ref ownerData)).Message);
            Assert.StartsWith("System.InvalidCastException  ", Assert.Throws<COMException>(() => gateway.GenerarRMT("not an array")).Message);

            RestartServer("secret");
            object dataOut;
            // After a restart, this call is expected to fail, not to reconnect as EjecutarSQL did,
            // with a message that ends in a Spanish request to log in again after inactivity.
            Assert.EndsWith("El tiempo de inactividad ha sido superado, por favor ingrese nuevamente", Assert.Throws<COMException>(() => gateway.Generic(new object[] { "a" }, out dataOut)).Message);
        }

        [Fact]
        public void CallsFailAfterDispose()
        {
            Login();
            gateway.Dispose();
            Assert.Throws<COMException>(() => gateway.AS_GetProviderNames());
        }
    }
}
