/*
 * Each fact gets its own KFdRhcur and provider name. The constructor hosts AppServerService on a
 * free loopback port that accepts ana with password secreto, then points the proxy at it. Helpers
 * log in, save records through AS_ApplyUpdates and read them back through AS_GetRecords. Reiniciar
 * replaces the host on the same port, which drops the proxy's session, so facts can check which
 * calls log in again and answer, and which report inactivity. Server faults are expected as
 * COMException carrying the fault text or the exception type name.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServer;
using Xunit;

namespace KFdRhcurBD.Tests
{
    /// <summary>
    /// Drives KFdRhcur as a COM caller does, against the application-server stand-in hosted in this
    /// process on a loopback port.
    /// </summary>
    public class KFdRhcurTests : IDisposable
    {
        /// <summary>
        /// The facts expect this text after the TimeoutException type name when a call that is not
        /// retried meets a dropped session.
        /// </summary>
        const string Inactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        readonly KFdRhcur proxy = new KFdRhcur();
        /// <summary>
        /// AppServerService keeps records in a static dictionary shared by every host in the
        /// process, and xUnit builds one instance per fact, so a fresh GUID keeps each fact's
        /// records apart.
        /// </summary>
        readonly string provider = Guid.NewGuid().ToString("N");
        readonly int port;
        ServiceHost host;

        public KFdRhcurTests()
        {
            // Binding port 0 makes the OS choose a free port, and the listener stops at once so
            // the service host can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            host = AppServerService.Abrir(port, "ana", "secreto");
            proxy.Set_Appserver("127.0.0.1", port.ToString());
        }

        public void Dispose()
        {
            // Abort ends the host at once, without waiting for open sessions as Close does.
            host.Abort();
        }

        void Login()
        {
            object datos;
            string error;
            Assert.Equal(0, proxy.ProgramLogin(new object[] { "ana", "secreto" }, out datos, out error));
        }

        void Guardar(params string[] registros)
        {
            int errores;
            object ownerData = null;
            foreach (string registro in registros)
                proxy.AS_ApplyUpdates(provider, registro, 0, out errores, ref ownerData);
        }

        object Leer(int count, string commandText, ref object parametros, out int recsOut)
        {
            object ownerData = null;
            return proxy.AS_GetRecords(provider, count, out recsOut, 0, commandText, ref parametros, ref ownerData);
        }

        /// <summary>
        /// Count 0 sets no limit in AppServerService, and every record contains "", so this returns
        /// all the provider's records joined by "\n".
        /// </summary>
        object LeerTodo()
        {
            object parametros = DBNull.Value;
            int recsOut;
            return Leer(0, "", ref parametros, out recsOut);
        }

        /// <summary>Drops every session: the host closes and a new one opens on the same port.</summary>
        void Reiniciar(string clave)
        {
            // Abrir overwrites the static user and password, so a password other than secreto
            // makes the proxy's automatic login fail. Sessions on the new host start logged out,
            // because sesionIniciada is per session.
            host.Close();
            host = AppServerService.Abrir(port, "ana", clave);
        }

        [Fact]
        public void Connect_ChannelReachesServerAndFaultBecomesComException()
        {
            // No login has been done, so the server throws FaultException "Sesion no iniciada";
            // the proxy must raise it as COMException with the same message.
            var e = Assert.Throws<COMException>(() => proxy.BuscarFechaServidor());
            Assert.Equal("Sesion no iniciada", e.Message);
        }

        [Fact]
        public void Login_ReturnsServerDataOrServerError()
        {
            object datos;
            string error;
            Assert.Equal(0, proxy.ProgramLogin(new object[] { "ana", "secreto" }, out datos, out error));
            Assert.Equal(new object[] { "ana" }, datos);
            Assert.Equal(1, proxy.ProgramLogin(new object[] { "ana", "mala" }, out datos, out error));
            Assert.Equal("Usuario o clave no validos", error);
        }
        [Fact]
        public void SaveRecords_NullResultComesBackAsDBNull()
        {
            Login();
            int errores;
            object ownerData = null;
            // AppServerService returns null here; COM callers must receive DBNull.Value instead.
            Assert.Equal(DBNull.Value, proxy.AS_ApplyUpdates(provider, "1001 Ana", 0, out errores, ref ownerData));
            Assert.Equal(0, errores);
            Assert.Equal("1001 Ana", LeerTodo());
            // After a dropped session the delta is not sent again; the channel is rebuilt.
            Reiniciar("secreto");
            var e = Assert.Throws<COMException>(() => Guardar("1002 Luis"));
            Assert.Equal("System.TimeoutException" + Inactividad, e.Message);
            // AS_GetRecords is retried after a new login (see
            // Reconnect_RetryingCallLogsInAgainAndAnswers), so this read works and shows that
            // "1002 Luis" was never stored.
            Assert.Equal("1001 Ana", LeerTodo());
        }

        [Fact]
        public void ReadRecords_FiltersAndResetsParams()
        {
            Login();
            Guardar("a uno", "b dos", "a tres");
            object parametros = new object[] { "x" };
            int recsOut;
            // "a uno" and "a tres" contain "a" but "b dos" does not; Count 1 keeps only the first
            // match, so recsOut is 1.
            Assert.Equal("a uno", Leer(1, "a", ref parametros, out recsOut));
            Assert.Equal(1, recsOut);
            // Params must come back as "" whatever was sent, an array here and DBNull below.
            Assert.Equal("", parametros);
            parametros = DBNull.Value;
            // string.Contains throws on null, so getting all three records means the server
            // received a non-null filter that every record contains.
            Assert.Equal("a uno\nb dos\na tres", Leer(0, null, ref parametros, out recsOut));
            Assert.Equal(3, recsOut);
            Assert.Equal("", parametros);
        }

        [Fact]
        public void ProviderInformationAndRequests()
        {
            Login();
            Guardar("r1", "r2");
            object ownerData = null;
            // The names come from the shared static dictionary and can include other facts'
            // providers, hence Contains.
            Assert.Contains(provider, ((string)proxy.AS_GetProviderNames()).Split(','));
            // AS_GetParams answers with the provider's record count.
            Assert.Equal(2, proxy.AS_GetParams(provider, ref ownerData));
            Assert.Equal("r2", proxy.AS_RowRequest(provider, "r2", 0, ref ownerData));
            // A row that is not stored comes back as null, not DBNull.
            Assert.Null(proxy.AS_RowRequest(provider, "r9", 0, ref ownerData));
            Assert.Equal("a,b", proxy.AS_DataRequest(provider, new object[] { "a", "b" }));
            // DBNull.Value must reach the server as an array that joins to empty text.
            Assert.Equal("", proxy.AS_DataRequest(provider, DBNull.Value));
        }

        [Fact]
        public void ProviderCommand_ReturnsOwnerData()
        {
            Login();
            Guardar("x", "y", "x");
            object parametros = "", ownerData = null;
            // AS_Execute removes every record equal to the command text and returns how many in
            // OwnerData: "x" twice gives 2, leaving only "y".
            proxy.AS_Execute(provider, "x", ref parametros, ref ownerData);
            Assert.Equal(2, ownerData);
            Assert.Equal(1, proxy.AS_GetParams(provider, ref ownerData));
        }

        [Fact]
        public void Generic_SendsArrayOrDBNullAsEmptyString()
        {
            Login();
            object datos;
            // Generic returns the input reversed and its length: {7, "b"} gives {"b", 7} and 2.
            Assert.Equal(2, proxy.Generic(new object[] { 7, "b" }, out datos));
            Assert.Equal(new object[] { "b", 7 }, datos);
            // DBNull.Value must arrive as {""}, giving length 1 and {""} back.
            Assert.Equal(1, proxy.Generic(DBNull.Value, out datos));
            Assert.Equal(new object[] { "" }, datos);
        }

        [Fact]
        public void ServerDate()
        {
            Login();
            // The server answers DateTime.Now on this machine, so a minute's margin either side is
            // enough.
            Assert.InRange(proxy.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ProgramSupportCalls_UseTheSessionCompany()
        {
            Login();
            // AsignaEmpresa sets the company of this session only; path building then gives
            // company + "/" + name + ".exe " + params, for example "E01/nomina.exe -a".
            proxy.AsignaEmpresa(new object[] { "E01" });
            proxy.ActualizarSalidas("NM001");
            object rutas;
            proxy.BuscarPathProgramaArreglo(new object[] { "nomina", "cartera" }, "-a", "U", "ana", out rutas);
            Assert.Equal(new object[] { "E01/nomina.exe -a", "E01/cartera.exe -a" }, rutas);
            // GenerarRMT returns the array length: three items give 3.
            Assert.Equal(3, proxy.GenerarRMT(new object[] { 1, 2, 3 }));
        }

        [Fact]
        public void RunSql_ReturnsDataOrServerError()
        {
            Login();
            proxy.AsignaEmpresa(new object[] { "E01" });
            object datos;
            string error;
            // A non-empty statement returns 0 with {company, statement}; an empty one returns 1
            // with "Sentencia vacia".
            Assert.Equal(0, proxy.EjecutarSQL(new object[] { "SELECT 1" }, out datos, out error));
            Assert.Equal(new object[] { "E01", "SELECT 1" }, datos);
            Assert.Equal(1, proxy.EjecutarSQL(new object[] { "" }, out datos, out error));
            Assert.Equal("Sentencia vacia", error);
            // After a dropped session the statement is not sent again; the channel is rebuilt.
            Reiniciar("secreto");
            var e = Assert.Throws<COMException>(() => proxy.EjecutarSQL(new object[] { "SELECT 1" }, out datos, out error));
            Assert.Equal("System.TimeoutException  " + Inactividad, e.Message);
            // The new session has no company set; only the return code is checked.
            Assert.Equal(0, proxy.EjecutarSQL(new object[] { "SELECT 2" }, out datos, out error));
        }

        [Fact]
        public void Errors_OtherFailuresCarryTheTypeName()
        {
            Login();
            object datos;
            string error;
            // A string where the proxy takes an object array must surface as COMException naming
            // InvalidCastException.
            var e = Assert.Throws<COMException>(() => proxy.EjecutarSQL("SELECT 1", out datos, out error));
            Assert.StartsWith("System.InvalidCastException  ", e.Message);
            // AS_DataRequest lets the InvalidCastException itself escape rather than a
            // COMException.
            Assert.Throws<InvalidCastException>(() => proxy.AS_DataRequest(provider, "a"));
        }

        [Fact]
        public void Reconnect_RetryingCallLogsInAgainAndAnswers()
        {
            Login();
            Guardar("r1");
            Reiniciar("secreto");
            // The record outlives the host because the dictionary is static; the read logs in
            // again with the saved credentials and answers.
            Assert.Equal("r1", LeerTodo());
        }

        [Fact]
        public void Reconnect_CallThatDoesNotRetryReportsInactivity()
        {
            Login();
            Reiniciar("secreto");
            var e = Assert.Throws<COMException>(() => proxy.BuscarFechaServidor());
            Assert.Equal("System.TimeoutException  " + Inactividad, e.Message);
        }

        [Fact]
        public void Reconnect_FailedLoginRaisesServerText()
        {
            Login();
            Reiniciar("otra");
            // The new host accepts only "otra", so the new login with "secreto" fails and the
            // server's text becomes the message.
            var e = Assert.Throws<COMException>(() => Guardar("r1"));
            Assert.Equal("Usuario o clave no validos", e.Message);
        }

        [Fact]
        public void Dispose_ClosesTheChannel()
        {
            Login();
            proxy.Dispose();
            // After Dispose, calls must fail as COMException naming ObjectDisposedException.
            var e = Assert.Throws<COMException>(() => proxy.BuscarFechaServidor());
            Assert.Contains("ObjectDisposedException", e.Message);
        }
    }
}
