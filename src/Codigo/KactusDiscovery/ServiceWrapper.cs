using System;
using System.ServiceModel;

namespace KactusDiscovery
{
	public class ServiceWrapper<T>
	{
		public T Channel { get; private set; }

		public ServiceWrapper(string servidor, string puerto)
		{
			string nombre = typeof(T).Name.StartsWith("I") ? typeof(T).Name.Substring(1) : typeof(T).Name;
			var direccion = new EndpointAddress(String.Format("net.tcp://{0}:{1}/{2}", servidor, puerto, nombre));
			Channel = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), direccion).CreateChannel();
		}
	}
}
