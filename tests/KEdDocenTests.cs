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
        public const string Direccion = "net.tcp://localhost:8735/KEdDocen";
        public readonly StringWriter Consola = new StringWriter();
        public ServiceHost Host;

        public ServidorFixture()
        {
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

        KEdDocen Conectar(string usuario = "ana", string clave = "secreto")
        {
            KEdDocen kEdDocen = new KEdDocen();
            kEdDocen.Set_Appserver("localhost:8735", "KEdDocen");
            object datosSalida;
            string error;
            Assert.Equal(0, kEdDocen.ProgramLogin(new object[] { usuario, clave }, out datosSalida, out error));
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
            Assert.Equal(new object[] { "ana" }, (object[])datosSalida);
            Assert.Equal("", error);
            Assert.Equal(1, kEdDocen.ProgramLogin(new object[] { "ana", "" }, out datosSalida, out error));
            Assert.Equal("Usuario o contraseña vacíos", error);
        }
    }
}
