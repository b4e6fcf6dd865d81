/*
 * Logs in to the application server given by the first two arguments through KFdRhcur, saves two
 * records under the Empleados provider, then prints every record and the server's date. The proxy
 * is disposed when the using block ends, including on the early return.
 */
using System;
using KFdRhcurBD;

namespace Example
{
    /// <summary>
    /// Does the COM client's part against a running application server:
    /// Example.exe HOST PORT USER PASSWORD
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            using (var proxy = new KFdRhcur())
            {
                proxy.Set_Appserver(args[0], args[1]);
                object datos;
                string error;
                // Arguments three and four go as a two-element user and password array; a return
                // of 1 means the login was refused, and error then holds the server's reason.
                if (proxy.ProgramLogin(new object[] { args[2], args[3] }, out datos, out error) == 1)
                {
                    Console.WriteLine(error);
                    return 1;
                }
                int errores, registros;
                object ownerData = null, parametros = DBNull.Value;
                proxy.AS_ApplyUpdates("Empleados", "1001 Ana Perez", 0, out errores, ref ownerData);
                proxy.AS_ApplyUpdates("Empleados", "1002 Luis Gomez", 0, out errores, ref ownerData);
                Console.WriteLine(proxy.AS_GetRecords("Empleados", -1, out registros, 0, null, ref parametros, ref ownerData));
                Console.WriteLine("Fecha del servidor: " + proxy.BuscarFechaServidor());
            }
            return 0;
        }
    }
}
