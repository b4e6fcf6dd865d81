/*
 * Declares the COM-visible operations that KFdRhcur forwards to the remote service: channel setup,
 * login, generic and SQL calls, and the server date lookup. Array arguments are typed object so
 * COM variants pass through, and the implementation casts them.
 */
using System;
using System.Runtime.InteropServices;

namespace KFdRhcurBD
{
    [ComVisible(true)]
    [Guid("826F5214-C157-4375-8608-75375283B20F")]
    public interface IAppServerProxy
    {
        void Set_Appserver(string host, string port);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
