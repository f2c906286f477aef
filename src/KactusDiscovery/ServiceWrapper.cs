/*
 * Builds an unsecured net.tcp channel factory for contract T at the given server and port, with
 * the known-types serializer behavior applied, and hands out channels from it.
 */
using System.ServiceModel;

namespace KactusDiscovery
{
    public class ServiceWrapper<T>
    {
        private readonly ChannelFactory<T> factory;

        public ServiceWrapper(string server, string port)
        {
            factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                                            new EndpointAddress("net.tcp://" + server + ":" + port + "/"));
            KnownTypesSerializerBehavior.ApplyTo(factory.Endpoint.Contract);
        }

        public T Channel
        {
            // Every read creates a new channel from the one factory.
            get { return factory.CreateChannel(); }
        }
    }
}
