// Stand-in RDMnet broker, run as its own program: dotnet Broker.dll <listen address> [port] [scope]
// It logs what it does on standard output and stops when standard input ends.
using System;
using System.Net;

namespace QuataNex.Stubs.Broker
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			if (args.Length < 1 || !IPAddress.TryParse(args[0], out var address))
			{
				Console.Error.WriteLine("usage: Broker <listen address> [port (default 8888)] [scope (default \"default\")]");
				return 2;
			}
			int port = args.Length > 1 ? int.Parse(args[1]) : 8888;
			string scope = args.Length > 2 ? args[2] : "default";

			using var broker = new RdmnetBroker(address, port, scope);
			broker.Log += Console.WriteLine;
			broker.Start();
			broker.Advertise();
			while (Console.ReadLine() != null)
			{
			}
			return 0;
		}
	}
}
