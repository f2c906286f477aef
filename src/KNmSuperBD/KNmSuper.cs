/*
 * Exposes the remote service to COM clients by forwarding each call through a WCF channel and
 * turning failures into COMExceptions. Set_Appserver builds the channel and remembers the server
 * and port, and ProgramLogin remembers its input. After a communication failure, InicializaServer
 * uses both to rebuild the channel, log in again and repeat the call once. After a timeout,
 * AS_GetRecords always retries, while AS_ApplyUpdates and EjecutarSQL retry only when the call
 * ended before the channel's operation timeout; most other methods raise the re-login message.
 * Set_Appserver and ProgramLogin must therefore run before any retrying method can recover.
 */
using System;
using System.Runtime.InteropServices;
using KactusDiscovery;
using KNmSuperBD.ServiceReference;

namespace KNmSuperBD
{
    /// <summary>
    /// AutoDual generates a dual class interface for COM binding. The ProgId is the name clients
    /// create the object by and the GUID is its registered CLSID, so both must stay stable.
    /// </summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.AutoDual), Guid("AB0D1D8D-A8DD-4ED5-ABA4-D373F58CCBF0"), ProgId("KNmSuperBD.KNmSuper")]
    public class KNmSuper : IKNmSuper, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Appended to the exception type name whenever a communication or timeout failure is not
        /// recovered.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente" ;
        /// <summary>
        /// Channel proxy shared by every method and replaced by each Set_Appserver call. It is cast
        /// to IContextChannel for the timeout checks and to IClientChannel in Dispose.
        /// </summary>
        private IKNmSuperWCF com;
        /// <summary>
        /// Last login input saved by ProgramLogin. The contract requires a session, so a rebuilt
        /// channel starts unauthenticated and InicializaServer replays this input on it.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Receive the replayed login's output and error text; only g_Txterror is read, to build
        /// the exception when the replay fails.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Endpoint last given to Set_Appserver, reused when InicializaServer rebuilds the channel.
        /// </summary>
        private string g_servidor;
        private string g_puerto;
        //metodo inicializa
        void InicializaServer()
        {
            // A new channel is needed because the old one may be faulted, and the login must be
            // repeated on it before any retried call.
            Set_Appserver(g_servidor, g_puerto);
            // Status 1 means the login failed, including the communication and timeout cases that
            // ProgramLogin maps to 1. In that case the retry is abandoned with the login's error
            // text.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        public void Set_Appserver(string servidor, string puerto)
        {
            // Storing the endpoint before building the channel lets InicializaServer recreate the
            // same connection later.
            g_servidor = servidor;
            g_puerto = puerto;
            com = new ServiceWrapper<KNmSuperBD.ServiceReference.IKNmSuperWCF>(servidor, puerto).Channel;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors,
                                       out int ErrorCount, ref object OwnerData)
        {
            // The start time lets the timeout handler tell whether the whole operation timeout has
            // elapsed.
            DateTime inicio = DateTime.UtcNow;
            try
            {
                object aux = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null reply reaches COM as DBNull.Value, which is a Null variant.
                if (aux == null)
                {
                    return DBNull.Value;
                }

                return aux;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                // FaultException derives from CommunicationException, so this handler must stay
                // above the next one. Otherwise service faults would trigger a reconnect and a
                // second apply.
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // Reconnects, logs in again and sends the same delta once. An exception thrown by
                // this retry is not caught by the sibling handlers, so it reaches the caller
                // unwrapped.
                this.InicializaServer();
                object aux = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (aux == null)
                {
                    return DBNull.Value;
                }

                return aux;
            }
            catch (System.TimeoutException ex)
            {
                //vencido el plazo, el servidor pudo haber aplicado el delta: no se envia de nuevo
                if (DateTime.UtcNow - inicio >= ((System.ServiceModel.IContextChannel)com).OperationTimeout)
                {
                    // Example: with a one-minute operation timeout, a reply that is still missing
                    // after 60 seconds ends here. A timeout raised after only 5 seconds falls
                    // through to a reconnect and one resend.
                    throw new COMException(ex.GetType().FullName + this.Message);
                }
                this.InicializaServer();
                object aux = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (aux == null)
                {
                    return DBNull.Value;
                }

                return aux;
            }
            catch (Exception ex)
            {
                // The type name is joined directly to the message, with no separator.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options,
                                     string CommandText, ref object Params, ref object OwnerData)
        {
            // The service receives an empty string, never null, for CommandText.
            if (CommandText == null)
                CommandText = "";

            // DBNull becomes an empty string, which the next step wraps, so a Null variant reaches
            // the service as a one-element array holding an empty string.
            if (Params is DBNull)
                Params = "";
            
            object[] arrParametros;
            if (Params is object[] && !(Params is DBNull))
                arrParametros = (object[])Params;
            else
            {
                // Any non-array value is wrapped in an array. For example, Params = 5 is sent as
                // [5], while an object[] is passed unchanged.
                arrParametros = new object[1];
                arrParametros[0] = Params;
            }

            try
            {
                object vData = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParametros, ref OwnerData);
                // Params is reset to an empty string after each successful call, so anything the
                // service writes back into arrParametros does not reach the COM caller.
                Params = "";
                return vData;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }

        catch (System.ServiceModel.CommunicationException ex)
            {
                this.InicializaServer();
                object vData = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParametros, ref OwnerData);
                Params = "";
                return vData;
            }

            catch (System.TimeoutException ex)
            {
                // Unlike AS_ApplyUpdates, a timeout here always reconnects and repeats the read,
                // however much time has elapsed.
                this.InicializaServer();
                object vData = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParametros, ref OwnerData);
                Params = "";
                return vData;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] arrParametros;

            // Any value other than DBNull is cast here, before the try. A non-array therefore
            // raises InvalidCastException directly, not a COMException.
            if (!(Data is DBNull))
                arrParametros = (object[])Data;
            else
            {
                // A Null variant is sent as a one-element array holding an empty string.
                arrParametros = new object[1];
                arrParametros[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, arrParametros);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }

        catch (System.ServiceModel.CommunicationException ex)
            {
                this.InicializaServer();
                // Reconnects and repeats the request once. A timeout, by contrast, is not retried
                // and yields the re-login message.
                return com.AS_DataRequest(ProviderName, arrParametros);
            }

        catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + this.Message);
            }

        catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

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

        catch (System.ServiceModel.CommunicationException ex)
            {
                  // Follows the same recovery as AS_DataRequest: one reconnect and resend after a
                  // communication failure, and none after a timeout.
                  this.InicializaServer();
                  return com.AS_GetProviderNames();
            }

        catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + this.Message);
            }

        catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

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

        catch (System.ServiceModel.CommunicationException ex)
            {
                // Retried with the same provider name and OwnerData after the session has been
                // rebuilt.
                this.InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }

        catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + this.Message);
            }

        catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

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

        catch (System.ServiceModel.CommunicationException ex)
            {
                // One resend of the same row request after reconnecting; timeouts are not retried.
                this.InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }

        catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + this.Message);
            }

        catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params,
                               ref object OwnerData)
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
                // AS_Execute never reconnects. A communication failure is reported with its
                // message alone, so the command is sent at most once per call.
                throw new COMException(ex.Message);
            }

        catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + this.Message);
            }

        catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Saved before the cast and the call, so even a login that fails keeps this input
                // for later replays by InicializaServer.
                g_data_in = p_data_in;
                // Unlike Generic, there is no DBNull substitution here. Any non-array input fails
                // this cast and reaches the last handler.
                object[] arr = (object[])p_data_in;
                object[] pDataOUT;
                int intStatus = com.ProgramLogin(arr, out pDataOUT, out p_txtError);
                p_data_out = pDataOUT;
                return intStatus;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // Connection failures are reported through the return value instead of an
                // exception: status 1, the message as error text and a boxed 0 as output.
                // InicializaServer turns this into a COMException.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (System.TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] arrPrm;
            // A Null variant is replaced by a one-element array holding an empty string. The cast
            // in the else branch runs before the try, so a non-array value escapes as
            // InvalidCastException.
            if (pDataIN is DBNull)
            {
                arrPrm = new object[1];
                arrPrm[0] = "";
            }
            else
                arrPrm = (object[])pDataIN;
               

            try
            {
                object[] pDataOUTL;
                int intStatus = com.Generic(arrPrm,out pDataOUTL);
                pDataOUT = pDataOUTL;
                return intStatus;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);

            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // Generic has no reconnect path. Communication failures and timeouts both end with
                // the re-login message.
                throw new COMException(ex.GetType().FullName + this.Message);

            }

            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + this.Message);

            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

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
                // This method and the four that follow join the type name and message with two
                // spaces, and none of them reconnects.
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }

        catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
        catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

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
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }

        catch (System.TimeoutException ex)
          {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }

        catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua,
                                              string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // pArrPrograma must hold an object[]. The output array is copied into the out
                // VARIANT only when the service call succeeds.
                object[] arr = (object[])pArrPrograma;
                object[] pDataOUTN;
                com.BuscarPathProgramaArreglo(arr, pStParams, pStTipUsua, pStCodUsua, out pDataOUTN);
                pDataOUT = pDataOUTN;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }

        catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }

        catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
        catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // The cast is inside the try, so a non-array input becomes a COMException carrying
                // the InvalidCastException type name.
                object[] arr = (object[])pDataIN;

                // The service's int status is returned unchanged to the COM caller.
                return com.GenerarRMT(arr);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }

        catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }

        catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
        catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] arr = (object[])pDataIN;
                com.AsignaEmpresa(arr);
                
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }

        catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }

        catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            // Recorded so the timeout handler can compare the elapsed time with the channel's
            // OperationTimeout, as AS_ApplyUpdates does.
            DateTime inicio = DateTime.UtcNow;
            try
            {
                object[] arr = (object[])pDataIN;
                object[] pDataOUTN;
                int intStatus = com.EjecutarSQL(arr, out pDataOUTN, out pStError);
                pDataOUT = pDataOUTN;
                return intStatus;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                // Must stay ahead of the CommunicationException handler, because FaultException
                // derives from it.
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // Runs the statement once more on a fresh session. pDataIN is cast again because
                // the try block's local is out of scope here.
                this.InicializaServer();
                object[] arr = (object[])pDataIN;
                object[] pDataOUTN;
                int intStatus = com.EjecutarSQL(arr, out pDataOUTN, out pStError);
                pDataOUT = pDataOUTN;
                return intStatus;

            }

            catch (System.TimeoutException ex)
            {
                //vencido el plazo, el servidor pudo haber ejecutado la sentencia: no se ejecuta de nuevo
                if (DateTime.UtcNow - inicio >= ((System.ServiceModel.IContextChannel)com).OperationTimeout)
                {
                    // Reached only when the full operation timeout has elapsed; shorter timeouts
                    // fall through to the reconnect and one retry below.
                    throw new COMException(ex.GetType().FullName + "  " + this.Message);
                }
                this.InicializaServer();
                object[] arr = (object[])pDataIN;
                object[] pDataOUTN;
                int intStatus = com.EjecutarSQL(arr, out pDataOUTN, out pStError);
                pDataOUT = pDataOUTN;
                return intStatus;

            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {

        }

        public void Dispose()
        {
            // Nothing is released when Set_Appserver was never called.
            if (this.com != null)
            {
                // A faulted channel is aborted because Close on a faulted WCF channel throws;
                // otherwise Close ends the session normally.
                if (((System.ServiceModel.IClientChannel)this.com).State == System.ServiceModel.CommunicationState.Faulted)
                {
                    ((System.ServiceModel.IClientChannel)this.com).Abort();
                }
                else
                {
                    ((System.ServiceModel.IClientChannel)this.com).Close();
                }
            }
        }
    }
}
