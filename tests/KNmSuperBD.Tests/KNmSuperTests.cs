/*
 * Runs xUnit tests of KNmSuper against a KNmSuperWCF service hosted in the same process over
 * net.tcp. xUnit builds a new instance of this class for each test and calls Dispose after it, so
 * each test gets its own service object, host and client. Helpers wrap the login and the provider
 * calls, and they share the ownerData field as their ref argument. Reiniciar closes and reopens
 * the host on the same port around the same service object. The client's connection is lost while
 * the stored rows and parameters survive, and the reconnect tests rely on that.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KNmSuperBD;
using Xunit;

namespace KNmSuperBD.Tests
{
    // Each test opens the stand-in app server on a free local port and talks to it through KNmSuper.
    public class KNmSuperTests : IDisposable
    {
        private readonly KNmSuperWCF.KNmSuperWCF servidor = new KNmSuperWCF.KNmSuperWCF();
        private readonly int puerto;
        private ServiceHost host;
        private readonly KNmSuper super = new KNmSuper();
        /// <summary>
        /// Starts as null and is passed by ref to each provider call, so whatever a call writes
        /// back goes into the next one.
        /// </summary>
        private object ownerData;

        public KNmSuperTests()
        {
            // Binding port 0 makes the system pick a free port; the listener is stopped at once so
            // the host can take that port.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            host = KNmSuperWCF.KNmSuperWCF.Abrir(servidor, puerto);
            super.Set_Appserver("localhost", puerto.ToString());
        }

        public void Dispose()
        {
            // Abort tears the host down immediately instead of waiting for open sessions to close,
            // as Close does.
            host.Abort();
        }

        private int Login(string usuario, out object dataOut, out string txtError)
        {
            // Each login sends a fixed password; only an empty user is refused by the service's
            // Responder.
            return super.ProgramLogin(new object[] { usuario, "clave" }, out dataOut, out txtError);
        }

        private void Login(string usuario)
        {
            object dataOut;
            string txtError;
            Login(usuario, out dataOut, out txtError);
        }

        private object GetRecords(string proveedor, int count, out int recsOut)
        {
            // Params starts as DBNull.Value; a test that checks what comes back in it calls
            // AS_GetRecords directly.
            object parametros = DBNull.Value;
            return super.AS_GetRecords(proveedor, count, out recsOut, 0, null, ref parametros, ref ownerData);
        }

        private object ApplyUpdates(string proveedor, params object[] filas)
        {
            int errorCount;
            return super.AS_ApplyUpdates(proveedor, filas, 0, out errorCount, ref ownerData);
        }

        private void Reiniciar()
        {
            // Close ends the sessions, so the client's current connection breaks; the new host
            // gets the same servidor object, which still holds its rows.
            host.Close();
            host = KNmSuperWCF.KNmSuperWCF.Abrir(servidor, puerto);
        }

        [Fact]
        public void ProgramLogin_devuelve_el_usuario_o_el_error()
        {
            object dataOut;
            string txtError;
            Assert.Equal(0, Login("ana", out dataOut, out txtError));
            Assert.Equal(new object[] { "ana" }, dataOut);
            Assert.Equal(1, Login("", out dataOut, out txtError));
            Assert.Equal("Usuario no indicado", txtError);
        }

        [Fact]
        public void AS_ApplyUpdates_y_AS_GetRecords_guardan_y_leen_filas()
        {
            Login("ana");
            // The service's AS_ApplyUpdates returns null, and the test expects KNmSuper to hand
            // that on as DBNull.Value.
            Assert.Equal(DBNull.Value, ApplyUpdates("EMPLEADOS", "1;Ana", "2;Luis"));
            int recsOut;
            object parametros = DBNull.Value;
            Assert.Equal(new object[] { "1;Ana", "2;Luis" },
                         super.AS_GetRecords("EMPLEADOS", -1, out recsOut, 0, null, ref parametros, ref ownerData));
            Assert.Equal(2, recsOut);
            // Params went out as DBNull.Value and is expected back as an empty string.
            Assert.Equal("", parametros);
            // A Count of 1 takes only the first stored row, where -1 took all of them.
            Assert.Equal(new object[] { "1;Ana" }, GetRecords("EMPLEADOS", 1, out recsOut));
        }

        [Fact]
        public void AS_GetProviderNames_nombra_los_proveedores()
        {
            Login("ana");
            ApplyUpdates("EMPLEADOS", "1;Ana");
            ApplyUpdates("CARGOS", "1;Jefe");
            // The test expects the providers in the order their rows were first stored, joined by
            // commas.
            Assert.Equal("EMPLEADOS,CARGOS", super.AS_GetProviderNames());
        }

        [Fact]
        public void AS_Execute_guarda_los_parametros_que_AS_GetParams_devuelve()
        {
            Login("ana");
            object parametros = new object[] { "COD", 7 };
            super.AS_Execute("EMPLEADOS", "update", ref parametros, ref ownerData);
            Assert.Equal(new object[] { "COD", 7 }, super.AS_GetParams("EMPLEADOS", ref ownerData));
        }

        [Fact]
        public void AS_RowRequest_devuelve_la_fila_pedida()
        {
            Login("ana");
            ApplyUpdates("EMPLEADOS", "1;Ana", "2;Luis");
            // Row 1 is a zero-based index into the stored rows, so it picks "2;Luis".
            Assert.Equal("2;Luis", super.AS_RowRequest("EMPLEADOS", 1, 0, ref ownerData));
        }

        [Fact]
        public void AS_DataRequest_y_Generic_devuelven_sus_datos()
        {
            Login("ana");
            Assert.Equal(new object[] { "a", 1 }, super.AS_DataRequest("EMPLEADOS", new object[] { "a", 1 }));
            // A DBNull.Value argument is expected back as a one-element array holding an empty
            // string, here and from Generic below.
            Assert.Equal(new object[] { "" }, super.AS_DataRequest("EMPLEADOS", DBNull.Value));
            object dataOut;
            Assert.Equal(0, super.Generic(new object[] { "b" }, out dataOut));
            Assert.Equal(new object[] { "b" }, dataOut);
            super.Generic(DBNull.Value, out dataOut);
            Assert.Equal(new object[] { "" }, dataOut);
        }

        [Fact]
        public void BuscarFechaServidor_devuelve_la_fecha_del_servidor()
        {
            Login("ana");
            // The service reports its own clock, and both ends run in one process, so the
            // one-minute margin only has to cover the call time.
            Assert.True(Math.Abs((super.BuscarFechaServidor() - DateTime.Now).TotalMinutes) < 1);
        }

        [Fact]
        public void ActualizarSalidas_y_AsignaEmpresa_llevan_el_fallo_del_servidor()
        {
            Login("ana");
            super.ActualizarSalidas("NOMINA");
            super.AsignaEmpresa(new object[] { "EMP01" });
            // A FaultException raised by the service's Requerido is expected to reach the caller
            // as a COMException carrying the fault's text.
            Assert.Equal("Falta el programa", Assert.Throws<COMException>(() => super.ActualizarSalidas("")).Message);
            Assert.Equal("Falta la empresa", Assert.Throws<COMException>(() => super.AsignaEmpresa(new object[] { "" })).Message);
        }

        [Fact]
        public void BuscarPathProgramaArreglo_da_una_ruta_por_programa()
        {
            Login("ana");
            object dataOut;
            super.BuscarPathProgramaArreglo(new object[] { "NOM", "RH" }, "", "U", "ana", out dataOut);
            Assert.Equal(new object[] { "NOM.exe", "RH.exe" }, dataOut);
        }

        [Fact]
        public void GenerarRMT_cuenta_los_datos_y_rechaza_lo_que_no_es_arreglo()
        {
            Login("ana");
            Assert.Equal(3, super.GenerarRMT(new object[] { 1, 2, 3 }));
            // Passing a string where the service casts to an array must fail with a COMException
            // whose message names the cast error.
            Assert.Contains("System.InvalidCastException", Assert.Throws<COMException>(() => super.GenerarRMT("x")).Message);
        }

        [Fact]
        public void EjecutarSQL_devuelve_los_datos_o_el_error()
        {
            Login("ana");
            object dataOut;
            string error;
            Assert.Equal(0, super.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "select 1" }, dataOut);
            Assert.Equal(1, super.EjecutarSQL(new object[] { "" }, out dataOut, out error));
            Assert.Equal("Sentencia SQL vacia", error);
        }

        [Fact]
        public void Al_perder_la_conexion_vuelve_a_entrar_y_repite_la_llamada()
        {
            Login("ana");
            ApplyUpdates("EMPLEADOS", "1;Ana");
            // After the restart, the test expects GetRecords to log in again, repeat the call and
            // get the row stored before the restart.
            Reiniciar();
            int recsOut;
            Assert.Equal(new object[] { "1;Ana" }, GetRecords("EMPLEADOS", -1, out recsOut));
            Reiniciar();
            object dataOut;
            string error;
            Assert.Equal(0, super.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
            // The refused login with an empty user is expected to be what the next reconnect uses.
            // The repeated login then fails, and its error text comes out of GetRecords as a
            // COMException.
            Login("");
            Reiniciar();
            Assert.Equal("Usuario no indicado", Assert.Throws<COMException>(() => GetRecords("EMPLEADOS", -1, out recsOut)).Message);
        }

        [Fact]
        public void ProgramLogin_sin_servidor_devuelve_1_y_el_error_de_conexion()
        {
            Login("ana");
            // Here the first call after the restart is ProgramLogin itself. The test expects it to
            // report the lost connection as 1 with an error text, not to log in again.
            Reiniciar();
            object dataOut;
            string txtError;
            Assert.Equal(1, Login("ana", out dataOut, out txtError));
            Assert.NotEmpty(txtError);
        }

        [Fact]
        public void Despues_de_Dispose_una_llamada_falla()
        {
            Login("ana");
            // After Dispose, any call is expected to fail with a COMException.
            super.Dispose();
            Assert.Throws<COMException>(() => super.BuscarFechaServidor());
        }
    }
}
