// Stand-in for the Kactus application server behind IKNmSuperWCF, which can't be had here: it keeps
// the providers' rows and parameters in memory and answers each call from its arguments or from
// what earlier calls gave. Run it with: dotnet run --project stubs/KNmSuperWCF -- PORT
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KactusDiscovery;
using KNmSuperBD.ServiceReference;

namespace KNmSuperWCF
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, IncludeExceptionDetailInFaults = true)]
    public class KNmSuperWCF : IKNmSuperWCF
    {
        private readonly Dictionary<string, List<object>> filas = new Dictionary<string, List<object>>();
        private readonly Dictionary<string, object> parametros = new Dictionary<string, object>();
        private string codProg;
        private string empresa;

        public static ServiceHost Abrir(KNmSuperWCF servidor, int puerto)
        {
            ServiceHost host = new ServiceHost(servidor);
            var endpoint = host.AddServiceEndpoint(typeof(IKNmSuperWCF), new NetTcpBinding(SecurityMode.None),
                                                   "net.tcp://localhost:" + puerto + "/");
            KnownTypesSerializerBehavior.ApplyTo(endpoint.Contract);
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            int puerto = int.Parse(args[0]);
            Abrir(new KNmSuperWCF(), puerto);
            Console.WriteLine("KNmSuperWCF escucha en net.tcp://localhost:" + puerto + "/");
            Thread.Sleep(Timeout.Infinite);
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            if (!filas.ContainsKey(ProviderName))
                filas[ProviderName] = new List<object>();
            filas[ProviderName].AddRange((object[])Delta);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            if (!filas.ContainsKey(ProviderName))
                throw new FaultException("Proveedor desconocido: " + ProviderName);
            object[] registros = (Count == -1 ? filas[ProviderName] : filas[ProviderName].Take(Count)).ToArray();
            RecsOut = registros.Length;
            return registros;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return Data;
        }

        public object AS_GetProviderNames()
        {
            return string.Join(",", filas.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            object valor;
            parametros.TryGetValue(ProviderName, out valor);
            return valor;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            return filas[ProviderName][(int)Row];
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            parametros[ProviderName] = Params;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            return Responder(pDataIN, new object[] { pDataIN[0] }, "Usuario no indicado", out pDataOUT, out pStError);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            pDataOUT = pDataIN;
            return 0;
        }

        public DateTime BuscarFechaServidor()
        {
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            codProg = Requerido(pStCodProg, "el programa");
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            pDataOUT = pArrPrograma.Select(programa => (object)(programa + ".exe")).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            empresa = Requerido(pDataIN[0] as string, "la empresa");
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            return Responder(pDataIN, pDataIN, "Sentencia SQL vacia", out pDataOUT, out pStError);
        }

        // An empty first value is refused with the error text; otherwise the answer goes out.
        private static int Responder(object[] pDataIN, object[] respuesta, string error, out object[] pDataOUT, out string pStError)
        {
            bool vacio = string.IsNullOrEmpty(pDataIN[0] as string);
            pDataOUT = vacio ? null : respuesta;
            pStError = vacio ? error : null;
            return vacio ? 1 : 0;
        }

        private static string Requerido(string valor, string nombre)
        {
            if (string.IsNullOrEmpty(valor))
                throw new FaultException("Falta " + nombre);
            return valor;
        }
    }
}
