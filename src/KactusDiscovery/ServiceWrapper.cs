using System.ServiceModel;

namespace KactusDiscovery
{
    // Abre el canal WCF (net.tcp, sin seguridad de transporte) hacia el servicio valueB del servidor de aplicaciones valueA (host:puerto).
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            Channel = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + valueA + "/" + valueB)).CreateChannel();
        }
    }
}
