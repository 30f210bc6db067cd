using System.ServiceModel;

namespace KactusDiscovery
{
    // Abre el canal WCF (net.tcp, sin seguridad de transporte) hacia el servicio pStServicio del servidor de aplicaciones pStServidor (host:puerto).
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string pStServidor, string pStServicio)
        {
            // WCF opens the channel on the first call, so an unreachable address fails there and
            // not here.
            Channel = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + pStServidor + "/" + pStServicio)).CreateChannel();
        }
    }
}
