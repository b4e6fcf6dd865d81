// Stand-in for the application server: serves the contract IKFdRhcurWCF in memory, with
// answers computed from each request, so that KFdRhcur can run end to end on this machine.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KFdRhcurBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerService : IKFdRhcurWCF
    {
        static readonly Dictionary<string, List<string>> Providers = new Dictionary<string, List<string>>();
        static readonly List<string> Salidas = new List<string>();
        static string usuario, clave;
        bool sesionIniciada;
        string empresa = "";

        /// <summary>Opens a host on the port that accepts the given user and password.</summary>
        public static ServiceHost Abrir(int port, string user, string password)
        {
            usuario = user;
            clave = password;
            var host = new ServiceHost(typeof(AppServerService));
            host.AddServiceEndpoint(typeof(IKFdRhcurWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://127.0.0.1:" + port + "/IKFdRhcurWCF");
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            ServiceHost host = Abrir(int.Parse(args[0]), args[1], args[2]);
            Console.WriteLine("Servidor de aplicaciones escuchando en " + host.Description.Endpoints[0].Address);
            if (Console.ReadLine() == null)
                Thread.Sleep(Timeout.Infinite);
            host.Close();
        }

        static string Texto(object valor)
        {
            var arreglo = valor as object[];
            return arreglo == null ? Convert.ToString(valor) : "[" + string.Join(", ", arreglo) + "]";
        }

        /// <summary>Prints the call and refuses it when the session has not logged in.</summary>
        void Llamada(string operacion, params object[] argumentos)
        {
            Console.WriteLine(operacion + "(" + string.Join(", ", argumentos.Select(Texto)) + ")");
            if (!sesionIniciada)
                throw new FaultException("Sesion no iniciada");
        }

        static List<string> Registros(string provider)
        {
            List<string> registros;
            if (!Providers.TryGetValue(provider, out registros))
                Providers[provider] = registros = new List<string>();
            return registros;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("ProgramLogin(" + Texto(pDataIN) + ")");
            sesionIniciada = pDataIN.Length >= 2 && Equals(pDataIN[0], usuario) && Equals(pDataIN[1], clave);
            pDataOUT = sesionIniciada ? new object[] { usuario } : new object[0];
            pStError = sesionIniciada ? "" : "Usuario o clave no validos";
            return sesionIniciada ? 0 : 1;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Llamada("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            lock (Providers)
                Registros(ProviderName).Add((string)Delta);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Llamada("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            List<string> encontrados;
            lock (Providers)
                encontrados = Registros(ProviderName).Where(r => r.Contains(CommandText)).ToList();
            if (Count > 0)
                encontrados = encontrados.Take(Count).ToList();
            RecsOut = encontrados.Count;
            return string.Join("\n", encontrados);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Llamada("AS_DataRequest", ProviderName, Data);
            return string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            Llamada("AS_GetProviderNames");
            lock (Providers)
                return string.Join(",", Providers.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Llamada("AS_GetParams", ProviderName, OwnerData);
            lock (Providers)
                return Registros(ProviderName).Count;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Llamada("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            lock (Providers)
                return Registros(ProviderName).Contains(Row) ? Row : null;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Llamada("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            lock (Providers)
                OwnerData = Registros(ProviderName).RemoveAll(r => r == CommandText);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Llamada("Generic", (object)pDataIN);
            pDataOUT = pDataIN.Reverse().ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Llamada("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Llamada("ActualizarSalidas", pStCodProg);
            lock (Salidas)
                Salidas.Add(pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Llamada("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(p => (object)(empresa + "/" + p + ".exe " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Llamada("GenerarRMT", (object)pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Llamada("AsignaEmpresa", (object)pDataIN);
            empresa = Convert.ToString(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Llamada("EjecutarSQL", (object)pDataIN);
            string sentencia = Convert.ToString(pDataIN[0]);
            pDataOUT = sentencia == "" ? new object[0] : new object[] { empresa, sentencia };
            pStError = sentencia == "" ? "Sentencia vacia" : "";
            return sentencia == "" ? 1 : 0;
        }
    }
}
