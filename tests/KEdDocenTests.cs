/*
 * Runs the KEdDocen client against the test application server, which is hosted in this process on
 * port 8735 and shared by every test in the class through ServidorFixture. Each server call writes
 * a log line to the console, and the fixture captures that output so tests can check which
 * arguments reached the server. Rows and parameters live in static dictionaries on the server, so
 * they survive host restarts, but the logged-in user is kept per session. Tests that close the
 * host start a new one on the same address, so later tests still have a server.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KEdDocenBD;
using KEdDocenWCF;
using Xunit;

namespace Tests
{
    // Aloja el servidor de aplicaciones de prueba en este proceso y guarda lo que escribe en consola.
    public class ServidorFixture : IDisposable
    {
        /// <summary>
        /// Conectar and the login test pass host:port and service name separately
        /// ("localhost:8735", "KEdDocen"), and these must match this address.
        /// </summary>
        public const string Direccion = "net.tcp://localhost:8735/KEdDocen";
        /// <summary>
        /// Every test appends to this one writer and it is never cleared, so assertions use
        /// Contains on the whole log. They also use user names or provider names that identify
        /// their own lines.
        /// </summary>
        public readonly StringWriter Consola = new StringWriter();
        /// <summary>
        /// Public and writable because tests close the host and assign a restarted one. Dispose
        /// closes whichever host is current at the end.
        /// </summary>
        public ServiceHost Host;

        public ServidorFixture()
        {
            // The redirect must happen before any client call, because the server logs through
            // Console.WriteLine at call time.
            Console.SetOut(Consola);
            Host = ServidorAplicacion.Iniciar(Direccion);
        }

        public void Dispose()
        {
            Host.Close();
        }
    }

    public class KEdDocenTests : IClassFixture<ServidorFixture>
    {
        readonly ServidorFixture servidor;

        public KEdDocenTests(ServidorFixture servidor)
        {
            this.servidor = servidor;
        }

        /// <summary>
        /// The server rejects every operation except ProgramLogin until a session has logged in.
        /// Each test therefore starts from here, and the login must return 0. The user name
        /// defaults to "ana", which then appears in the log lines.
        /// </summary>
        KEdDocen Conectar(string usuario = "ana")
        {
            KEdDocen kEdDocen = new KEdDocen();
            kEdDocen.Set_Appserver("localhost:8735", "KEdDocen");
            object datosSalida;
            string error;
            Assert.Equal(0, kEdDocen.ProgramLogin(new object[] { usuario, "secreto" }, out datosSalida, out error));
            return kEdDocen;
        }

        [Fact]
        public void ProgramLogin_DevuelveElUsuarioOElErrorDelServidor()
        {
            KEdDocen kEdDocen = new KEdDocen();
            kEdDocen.Set_Appserver("localhost:8735", "KEdDocen");
            object datosSalida;
            string error;
            Assert.Equal(0, kEdDocen.ProgramLogin(new object[] { "ana", "secreto" }, out datosSalida, out error));
            // The server echoes the user name back as the only element of the output array and
            // sets error to "".
            Assert.Equal(new object[] { "ana" }, (object[])datosSalida);
            Assert.Equal("", error);
            // An empty password fails the server's check and returns code 1 with the server's
            // message, not an exception.
            Assert.Equal(1, kEdDocen.ProgramLogin(new object[] { "ana", "" }, out datosSalida, out error));
            Assert.Equal("Usuario o contraseña vacíos", error);
            // With the host down, the same login is expected to return 1 with some non-empty error
            // instead of throwing.
            servidor.Host.Close();
            try
            {
                Assert.Equal(1, kEdDocen.ProgramLogin(new object[] { "ana", "secreto" }, out datosSalida, out error));
                Assert.NotEqual("", error);
            }
            finally
            {
                // Runs even if the asserts fail, so the shared fixture always gets a listening
                // host back.
                servidor.Host = ServidorAplicacion.Iniciar(ServidorFixture.Direccion);
            }
        }

        [Fact]
        public void AS_GetRecordsYDemasLecturas_DevuelvenLosDatosDelProveedor()
        {
            KEdDocen kEdDocen = Conectar();
            int errores, registros;
            object ownerData = null;
            object parametros = "id=1";
            // Each ApplyUpdates call appends one delta as a row of the "Lectura" provider, in call
            // order.
            foreach (string fila in new[] { "1;Ana", "2;Luis", "3;Eva" })
                kEdDocen.AS_ApplyUpdates("Lectura", fila, 0, out errores, ref ownerData);
            // With Count 2 the server takes the first two of the three rows and joins them with
            // "\n". Passing -1 instead would return all three.
            Assert.Equal("1;Ana\n2;Luis", kEdDocen.AS_GetRecords("Lectura", 2, out registros, 0, null, ref parametros, ref ownerData));
            Assert.Equal(2, registros);
            // The ref parameter is expected to come back as "", even though it went in as "id=1".
            Assert.Equal("", parametros);
            // The log shows how the arguments arrive: the null CommandText as "", and the single
            // parameter wrapped in a one-element array.
            Assert.Contains("AS_GetRecords ana \"Lectura\" 2 0 \"\" [\"id=1\"]", servidor.Consola.ToString());
            parametros = DBNull.Value;
            kEdDocen.AS_GetRecords("Lectura", 1, out registros, 0, "", ref parametros, ref ownerData);
            // DBNull.Value as the parameter arrives as an array holding one empty string.
            Assert.Contains("AS_GetRecords ana \"Lectura\" 1 0 \"\" [\"\"]", servidor.Consola.ToString());
            Assert.Contains("Lectura", (string)kEdDocen.AS_GetProviderNames());
            object parametrosEjecucion = "id=2";
            kEdDocen.AS_Execute("Lectura", "select", ref parametrosEjecucion, ref ownerData);
            // AS_Execute stores its parameter under the provider name, and AS_GetParams reads that
            // stored value back.
            Assert.Equal("id=2", kEdDocen.AS_GetParams("Lectura", ref ownerData));
            Assert.Equal("2;Luis", kEdDocen.AS_RowRequest("Lectura", "2;Luis", 0, ref ownerData));
            // DBNull.Value becomes [""], which the server joins with "," into "". The two-element
            // array gives "a,b".
            Assert.Equal("", kEdDocen.AS_DataRequest("Lectura", DBNull.Value));
            Assert.Equal("a,b", kEdDocen.AS_DataRequest("Lectura", new object[] { "a", "b" }));
        }

        [Fact]
        public void AS_ApplyUpdates_DevuelveDBNullSinErrores()
        {
            KEdDocen kEdDocen = Conectar();
            int errores;
            object ownerData = null;
            // The server returns null, and the client is expected to hand that back as
            // DBNull.Value with no errors.
            Assert.Equal(DBNull.Value, kEdDocen.AS_ApplyUpdates("Escritura", "1;Ana", 0, out errores, ref ownerData));
            Assert.Equal(0, errores);
        }

        [Fact]
        public void Generic_EnviaUnVacioPorDBNull()
        {
            object datosSalida;
            // DBNull.Value reaches the server as [""], so the returned length is 1 and the echoed
            // array holds one empty string.
            Assert.Equal(1, Conectar().Generic(DBNull.Value, out datosSalida));
            Assert.Equal(new object[] { "" }, (object[])datosSalida);
        }

        [Fact]
        public void BuscarFechaServidor_DevuelveLaFechaDelServidor()
        {
            DateTime antes = DateTime.Now.AddSeconds(-1);
            // The server runs in this process, so both clocks are the same. A one-second margin on
            // each side absorbs the call time.
            Assert.InRange(Conectar().BuscarFechaServidor(), antes, DateTime.Now.AddSeconds(1));
        }

        [Fact]
        public void ActualizarSalidas_LlegaAlServidor()
        {
            Conectar().ActualizarSalidas("NOM001");
            // A log line is the operation name, the user, and then each argument formatted by the
            // server, with strings in quotes.
            Assert.Contains("ActualizarSalidas ana \"NOM001\"", servidor.Consola.ToString());
        }

        [Fact]
        public void BuscarPathProgramaArreglo_DevuelveUnaRutaPorPrograma()
        {
            object datosSalida;
            Conectar().BuscarPathProgramaArreglo(new object[] { "nomina", "rrhh" }, "", "A", "ana", out datosSalida);
            // The server builds one path per program by appending ".exe" to its name.
            Assert.Equal(new object[] { "nomina.exe", "rrhh.exe" }, (object[])datosSalida);
        }

        [Fact]
        public void GenerarRMT_DevuelveLaRespuestaDelServidor()
        {
            // The server returns the number of elements sent, here 3.
            Assert.Equal(3, Conectar().GenerarRMT(new object[] { "a", "b", "c" }));
        }

        [Fact]
        public void AsignaEmpresa_CambiaLaEmpresaDeLaSesion()
        {
            // Logs in as "eva" so that the expected log line cannot come from the "ana" sessions
            // of other tests.
            KEdDocen kEdDocen = Conectar("eva");
            kEdDocen.AsignaEmpresa(new object[] { "E01" });
            kEdDocen.ActualizarSalidas("NOM002");
            // After AsignaEmpresa, the server appends "@" and the company to the user in every log
            // line of that session.
            Assert.Contains("ActualizarSalidas eva@E01 \"NOM002\"", servidor.Consola.ToString());
        }

        [Fact]
        public void EjecutarSQL_DevuelveElResultadoOElError()
        {
            KEdDocen kEdDocen = Conectar();
            object datosSalida;
            string error;
            Assert.Equal(0, kEdDocen.EjecutarSQL(new object[] { "select 1" }, out datosSalida, out error));
            Assert.Equal(new object[] { "select 1" }, (object[])datosSalida);
            Assert.Equal("", error);
            // An empty first element fails the server's check and returns 1 with its message.
            Assert.Equal(1, kEdDocen.EjecutarSQL(new object[] { "" }, out datosSalida, out error));
            Assert.Equal("Sentencia SQL vacía", error);
        }

        [Fact]
        public void FallosDelServidor_LleganComoCOMException()
        {
            int registros;
            object ownerData = null;
            object parametros = DBNull.Value;
            // "Nadie" never received rows, so the server raises a FaultException. The client is
            // expected to surface it as a COMException with the same message.
            Assert.Equal("Proveedor desconocido: Nadie", Assert.Throws<COMException>(() => Conectar().AS_GetRecords("Nadie", -1, out registros, 0, "", ref parametros, ref ownerData)).Message);
        }

        [Fact]
        public void TrasReiniciarElServidor_SeReconectaYVuelveAEntrar()
        {
            KEdDocen kEdDocen = Conectar();
            int errores, registros;
            object ownerData = null;
            object parametros = DBNull.Value;
            kEdDocen.AS_ApplyUpdates("Reinicio", "1;Ana", 0, out errores, ref ownerData);
            // The first restart drops the server session, so the client must reconnect and log in
            // again. The row written before the restart is still there because it lives in a
            // static dictionary.
            servidor.Host.Close();
            servidor.Host = ServidorAplicacion.Iniciar(ServidorFixture.Direccion);
            Assert.Equal("1;Ana", kEdDocen.AS_GetRecords("Reinicio", -1, out registros, 0, "", ref parametros, ref ownerData));
            // A second restart checks that reconnecting also works for a call made through a
            // different operation.
            servidor.Host.Close();
            servidor.Host = ServidorAplicacion.Iniciar(ServidorFixture.Direccion);
            object datosSalida;
            string error;
            Assert.Equal(0, kEdDocen.EjecutarSQL(new object[] { "select 1" }, out datosSalida, out error));
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            KEdDocen kEdDocen = Conectar();
            kEdDocen.Dispose();
            // After Dispose, a call is expected to throw a COMException whose message names
            // ObjectDisposedException.
            Assert.Contains("ObjectDisposedException", Assert.Throws<COMException>(() => kEdDocen.BuscarFechaServidor()).Message);
        }
    }
}
