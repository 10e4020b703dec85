// Stand-in for the Kactus back end, the WCF service KEdCaimpWCF that KEdCaimpBD reaches over net.tcp.
// The real server is not in this repository and can't be had: this one serves the contract IKEdCaimpWCF
// with answers computed from each call's arguments, the session's state and an in-memory table of providers.
// Start: mono stubs/KEdCaimpWCF/bin/Debug/net48/KEdCaimpWCF.exe [port]; Enter stops it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Text;
using KEdCaimpBD.ServiceReference;

namespace KEdCaimpWCF
{
	[ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
	public class Servicio : IKEdCaimpWCF
	{
		private class Proveedor
		{
			public List<string> Registros = new List<string>();
			public string UltimoComando = "";
		}

		private static readonly Dictionary<string, Proveedor> proveedores = new Dictionary<string, Proveedor>();
		public static readonly List<string> Salidas = new List<string>();
		private static readonly string carpetaProgramas = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Programas");

		private string usuario = "";
		private string empresa = "";

		private void Anota(string texto)
		{
			Console.WriteLine("[{0}] {1}", usuario, texto);
		}

		private static string Texto(object valor)
		{
			return valor is byte[] ? Encoding.UTF8.GetString((byte[])valor) : Convert.ToString(valor);
		}

		private static Proveedor BuscaProveedor(string nombre, bool crear)
		{
			Proveedor proveedor;
			if (!proveedores.TryGetValue(nombre, out proveedor))
			{
				if (!crear)
				{
					throw new FaultException("Proveedor desconocido: " + nombre);
				}
				proveedor = proveedores[nombre] = new Proveedor();
			}
			return proveedor;
		}

		public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
		{
			Anota("AS_ApplyUpdates " + ProviderName);
			lock (proveedores)
			{
				BuscaProveedor(ProviderName, true).Registros.AddRange(Texto(Delta).Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries));
			}
			ErrorCount = 0;
			return null;
		}

		public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
		{
			Anota("AS_GetRecords " + ProviderName + " " + Count);
			lock (proveedores)
			{
				var registros = BuscaProveedor(ProviderName, false).Registros;
				var leidos = Count < 0 ? registros.ToList() : registros.Take(Count).ToList();
				RecsOut = leidos.Count;
				return Encoding.UTF8.GetBytes(String.Join("\n", leidos));
			}
		}

		public object AS_DataRequest(string ProviderName, object[] Data)
		{
			Anota("AS_DataRequest " + ProviderName);
			return String.Join("\n", Data);
		}

		public object AS_GetProviderNames()
		{
			Anota("AS_GetProviderNames");
			lock (proveedores)
			{
				return String.Join("\n", proveedores.Keys);
			}
		}

		public object AS_GetParams(string ProviderName, ref object OwnerData)
		{
			Anota("AS_GetParams " + ProviderName);
			lock (proveedores)
			{
				return BuscaProveedor(ProviderName, false).UltimoComando;
			}
		}

		public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
		{
			Anota("AS_RowRequest " + ProviderName);
			lock (proveedores)
			{
				var filas = BuscaProveedor(ProviderName, false).Registros.Where(r => r.StartsWith(Texto(Row)));
				return Encoding.UTF8.GetBytes(String.Join("\n", filas));
			}
		}

		public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
		{
			Anota("AS_Execute " + ProviderName + " " + CommandText);
			lock (proveedores)
			{
				BuscaProveedor(ProviderName, true).UltimoComando = CommandText;
			}
		}

		public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
		{
			Anota("ProgramLogin " + pDataIN[0]);
			pDataOUT = new object[0];
			pStError = "";
			if (String.IsNullOrEmpty(Convert.ToString(pDataIN[0])))
			{
				pStError = "El usuario está vacío";
				return 1;
			}
			usuario = Convert.ToString(pDataIN[0]);
			pDataOUT = new object[] { usuario };
			return 0;
		}

		public int Generic(object[] pDataIN, out object[] pDataOUT)
		{
			Anota("Generic");
			pDataOUT = new object[] { usuario, empresa }.Concat(pDataIN).ToArray();
			return pDataIN.Length;
		}

		public DateTime BuscarFechaServidor()
		{
			Anota("BuscarFechaServidor");
			return DateTime.Now;
		}

		public void ActualizarSalidas(string pStCodProg)
		{
			Anota("ActualizarSalidas " + pStCodProg);
			lock (Salidas)
			{
				Salidas.Add(usuario + " " + pStCodProg);
			}
		}

		public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
		{
			Anota("BuscarPathProgramaArreglo");
			pDataOUT = pArrPrograma.Select(codigo => (object)Path.Combine(carpetaProgramas, Convert.ToString(codigo))).ToArray();
		}

		public int GenerarRMT(object[] pDataIN)
		{
			Anota("GenerarRMT");
			return pDataIN.Length;
		}

		public void AsignaEmpresa(object[] pDataIN)
		{
			Anota("AsignaEmpresa " + pDataIN[0]);
			empresa = Convert.ToString(pDataIN[0]);
		}

		public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
		{
			string sentencia = Convert.ToString(pDataIN[0]);
			Anota("EjecutarSQL " + sentencia);
			pDataOUT = new object[0];
			pStError = "";
			if (String.IsNullOrWhiteSpace(sentencia))
			{
				pStError = "La sentencia SQL está vacía";
				return 1;
			}
			pDataOUT = new object[] { sentencia };
			return 0;
		}
	}

	public static class Programa
	{
		public static ServiceHost Abrir(int puerto)
		{
			var host = new ServiceHost(typeof(Servicio), new Uri("net.tcp://localhost:" + puerto + "/KEdCaimpWCF"));
			host.AddServiceEndpoint(typeof(IKEdCaimpWCF), new NetTcpBinding(SecurityMode.None), "");
			var depuracion = host.Description.Behaviors.Find<ServiceDebugBehavior>();
			if (depuracion == null)
			{
				depuracion = new ServiceDebugBehavior();
				host.Description.Behaviors.Add(depuracion);
			}
			depuracion.IncludeExceptionDetailInFaults = true;
			host.Open();
			return host;
		}

		public static void Main(string[] args)
		{
			int puerto = args.Length > 0 ? int.Parse(args[0]) : 8095;
			ServiceHost host = Abrir(puerto);
			Console.WriteLine("KEdCaimpWCF escucha en net.tcp://localhost:{0}/KEdCaimpWCF; Enter lo detiene", puerto);
			Console.ReadLine();
			host.Close();
		}
	}
}
