using System.ServiceModel;

namespace KactusDiscovery
{
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string host, string port)
        {
            // SecurityMode.Transport must match the server's binding, or the first call fails.
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.Transport);

            ChannelFactory<T> factory = new ChannelFactory<T>(binding, new EndpointAddress("net.tcp://" + host + ":" + port + "/"));

            Channel = factory.CreateChannel();
        }
    }
}
