// Example that does the Delphi MIDAS client's part: it creates KEdCaimp, logs in, shows the server's
// date, sends the lines of standard input to a provider and reads them back.
// mono examples/Cliente/bin/Debug/net48/Cliente.exe host port user password provider
using System;
using System.Runtime.InteropServices;
using System.Text;
using KEdCaimpBD;

namespace Cliente
{
	public static class Programa
	{
		public static int Main(string[] args)
		{
			var kedcaimp = new KEdCaimp();
			try
			{
				kedcaimp.Set_Appserver(args[0], args[1]);
				object datos;
				string error;
				if (kedcaimp.ProgramLogin(new object[] { args[2], args[3] }, out datos, out error) != 0)
				{
					Console.Error.WriteLine(error);
					return 1;
				}
				Console.WriteLine("Fecha del servidor: {0}", kedcaimp.BuscarFechaServidor());
				int errores, leidos;
				// The tests show that a DBNull.Value Params reaches the server as an empty string.
				object dueno = null, parametros = DBNull.Value;
				kedcaimp.AS_ApplyUpdates(args[4], Encoding.UTF8.GetBytes(Console.In.ReadToEnd()), 0, out errores, ref dueno);
				// A Count of -1 asks for every record of the provider.
				var registros = kedcaimp.AS_GetRecords(args[4], -1, out leidos, 0, "", ref parametros, ref dueno);
				Console.WriteLine(Encoding.UTF8.GetString((byte[])registros));
				return 0;
			}
			catch (COMException ex)
			{
				// Server faults arrive as COMException carrying the server's message; exit code 2
				// sets them apart from a refused login, which gives 1.
				Console.Error.WriteLine("Error: " + ex.Message);
				return 2;
			}
			finally
			{
				kedcaimp.Dispose();
			}
		}
	}
}
