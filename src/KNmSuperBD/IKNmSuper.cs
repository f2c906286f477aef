/*
 * Declares the COM-visible contract through which unmanaged clients reach the remote service. A
 * client sets the server and port first, then logs in, and then calls the data and utility
 * operations. Object parameters travel as VARIANTs, usually holding arrays, and strings travel as
 * BSTRs. The int results are status codes passed back from the service.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmSuperBD
{
    /// <summary>
    /// The GUID fixes the interface identity in the COM registry. Changing it, or reordering
    /// members of this dual interface, breaks COM clients that were already compiled against it.
    /// </summary>
    [ComVisible(true), Guid("F6EC26B0-1282-4789-882F-DF5F07D21F20")]
    public interface IKNmSuper
    {
        void Set_Appserver(string servidor, string puerto);

        /// <summary>
        /// UnmanagedType.Struct marshals each object as a VARIANT, so a COM client can pass a
        /// SAFEARRAY of variants that arrives here as object[].
        /// </summary>
        int ProgramLogin([MarshalAs(UnmanagedType.Struct)] object p_data_in, [MarshalAs(UnmanagedType.Struct)] out object p_data_out, [MarshalAs(UnmanagedType.BStr)] out string p_txtError);
        int Generic([MarshalAs(UnmanagedType.Struct)] object pDataIN, [MarshalAs(UnmanagedType.Struct)] out object pDataOUT); //object[]
        DateTime BuscarFechaServidor();
        void ActualizarSalidas([MarshalAs(UnmanagedType.BStr)] string pStCodProg);

        void BuscarPathProgramaArreglo([MarshalAs(UnmanagedType.Struct)] object pArrPrograma, [MarshalAs(UnmanagedType.BStr)] string pStParams,
                                                   [MarshalAs(UnmanagedType.BStr)] string pStTipUsua, [MarshalAs(UnmanagedType.BStr)] string pStCodUsua,
                                                   [MarshalAs(UnmanagedType.Struct)] out object pDataOUT); //object[]
        int GenerarRMT([MarshalAs(UnmanagedType.Struct)] object pDataIN); //object[]
        void AsignaEmpresa([MarshalAs(UnmanagedType.Struct)] object pDataIN);
        int EjecutarSQL([MarshalAs(UnmanagedType.Struct)] object pDataIN, [MarshalAs(UnmanagedType.Struct)] out object pDataOUT, [MarshalAs(UnmanagedType.BStr)] out string pStError); //object[]

    }
}
