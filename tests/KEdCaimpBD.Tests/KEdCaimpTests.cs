/*
 * Tests KEdCaimp against the in-process KEdCaimpWCF server: the constructor opens the host on a
 * free loopback port, each test builds a client with Abre or Conecta, and Dispose closes both.
 * xUnit makes a new instance per test, so each test gets its own host and session, while the
 * server's static provider table and Salidas list carry over between tests.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text;
using KEdCaimpBD;
using Xunit;

namespace KEdCaimpBD.Tests
{
	public class KEdCaimpTests : IDisposable
	{
		/// <summary>
		/// Kept as text because Set_Appserver takes the port as a string; Abrir gets it parsed back
		/// to int.
		/// </summary>
		private readonly string puerto;
		private readonly ServiceHost host;
		private KEdCaimp kedcaimp;

		public KEdCaimpTests()
		{
			// Port 0 lets the system choose a free port; the listener is stopped right after so
			// the service host can bind that port.
			var libre = new TcpListener(IPAddress.Loopback, 0);
			libre.Start();
			puerto = ((IPEndPoint)libre.LocalEndpoint).Port.ToString();
			libre.Stop();
			host = KEdCaimpWCF.Programa.Abrir(int.Parse(puerto));
		}

		/// <summary>
		/// Needs kedcaimp set, so every test calls Abre or Conecta before it ends.
		/// </summary>
		public void Dispose()
		{
			kedcaimp.Dispose();
			host.Close();
		}

		private KEdCaimp Abre()
		{
			kedcaimp = new KEdCaimp();
			kedcaimp.Set_Appserver("localhost", puerto);
			return kedcaimp;
		}

		/// <summary>
		/// The server accepts any non-empty user, so login returns 0; the user is then kept in that
		/// session and shows up in Generic and ActualizarSalidas results.
		/// </summary>
		private KEdCaimp Conecta(string usuario)
		{
			object datos;
			string error;
			Assert.Equal(0, Abre().ProgramLogin(new object[] { usuario, "clave" }, out datos, out error));
			return kedcaimp;
		}

		/// <summary>
		/// Providers live in a static table shared by all tests and each call appends lines, so
		/// tests that store lines use distinct provider names; the server creates a missing
		/// provider here, which AS_GetRecords and AS_RowRequest need because they fault on unknown
		/// names.
		/// </summary>
		private void Guarda(string proveedor, string lineas)
		{
			int errores;
			object dueno = "";
			kedcaimp.AS_ApplyUpdates(proveedor, Encoding.UTF8.GetBytes(lineas), 0, out errores, ref dueno);
		}

		[Fact]
		public void ProgramLogin_entrega_el_usuario()
		{
			object datos;
			string error;
			Assert.Equal(0, Abre().ProgramLogin(new object[] { "ana", "clave" }, out datos, out error));
			Assert.Equal(new object[] { "ana" }, (object[])datos);
		}

		[Fact]
		public void ProgramLogin_fallido_o_vencido_devuelve_un_codigo_de_error_y_su_texto()
		{
			object datos;
			string error;
			Assert.Equal(1, Abre().ProgramLogin(new object[] { "", "clave" }, out datos, out error));
			Assert.Equal("El usuario está vacío", error);
			var canal = (IContextChannel)typeof(KEdCaimp).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(kedcaimp);
			// With a one-second timeout the blocked call fails quickly; the test expects that
			// failure as a nonzero return code, not an exception.
			canal.OperationTimeout = TimeSpan.FromSeconds(1);
			lock (Console.Out)
			{
				// El servidor anota cada llamada en Console.Out: mientras la prueba lo retiene, el ingreso vence el plazo
				Assert.NotEqual(0, kedcaimp.ProgramLogin(new object[] { "ana", "clave" }, out datos, out error));
			}
		}

		[Fact]
		public void Generic_devuelve_los_datos_tras_el_usuario_y_la_empresa()
		{
			object salida;
			// Returns the input count, 2, and the output is user, company and then the inputs; the
			// company stays empty until AsignaEmpresa.
			Assert.Equal(2, Conecta("luis").Generic(new object[] { "a", 7 }, out salida));
			Assert.Equal(new object[] { "luis", "", "a", 7 }, (object[])salida);
		}

		[Fact]
		public void AsignaEmpresa_fija_la_empresa_de_la_sesion()
		{
			Conecta("eva");
			kedcaimp.AsignaEmpresa(new object[] { "EMP01" });
			object salida;
			kedcaimp.Generic(new object[0], out salida);
			Assert.Equal(new object[] { "eva", "EMP01" }, (object[])salida);
		}

		[Fact]
		public void BuscarFechaServidor_devuelve_el_reloj_del_servidor()
		{
			Assert.InRange(Conecta("ana").BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
		}

		[Fact]
		public void ActualizarSalidas_anota_la_salida_del_usuario()
		{
			Conecta("pedro").ActualizarSalidas("NOM001");
			// Salidas is static and collects entries from every test, so the check is Contains,
			// not an exact list.
			Assert.Contains("pedro NOM001", KEdCaimpWCF.Servicio.Salidas);
		}

		[Fact]
		public void BuscarPathProgramaArreglo_da_una_ruta_por_programa()
		{
			object salida;
			// The server joins each code onto a Programas folder in its base directory, so only
			// the endings are checked.
			Conecta("ana").BuscarPathProgramaArreglo(new object[] { "NOM001", "CON002" }, "", "A", "ana", out salida);
			var rutas = ((object[])salida).Cast<string>().ToArray();
			Assert.Equal(2, rutas.Length);
			Assert.EndsWith("NOM001", rutas[0]);
			Assert.EndsWith("CON002", rutas[1]);
		}

		[Fact]
		public void GenerarRMT_devuelve_la_cuenta_de_datos()
		{
			Assert.Equal(3, Conecta("ana").GenerarRMT(new object[] { 1, 2, 3 }));
		}

		[Fact]
		public void EjecutarSQL_devuelve_la_sentencia()
		{
			object salida;
			string error;
			Assert.Equal(0, Conecta("ana").EjecutarSQL(new object[] { "UPDATE NOEMPLE SET X = 1" }, out salida, out error));
			Assert.Equal(new object[] { "UPDATE NOEMPLE SET X = 1" }, (object[])salida);
		}

		[Fact]
		public void AS_ApplyUpdates_guarda_registros_que_AS_GetRecords_devuelve()
		{
			Conecta("ana");
			int errores, leidos;
			object dueno = "", parametros = new object[] { "p" };
			// The server returns null and the test expects DBNull.Value from KEdCaimp; the
			// trailing newline yields an empty entry that is dropped, leaving 3 records, and Count
			// 2 returns the first two.
			Assert.Equal(DBNull.Value, kedcaimp.AS_ApplyUpdates("Empleados", Encoding.UTF8.GetBytes("1;Ana\n2;Luis\n3;Eva\n"), 0, out errores, ref dueno));
			Assert.Equal(0, errores);
			var datos = kedcaimp.AS_GetRecords("Empleados", 2, out leidos, 0, null, ref parametros, ref dueno);
			Assert.Equal("1;Ana\n2;Luis", Encoding.UTF8.GetString((byte[])datos));
			Assert.Equal(2, leidos);
		}

		[Fact]
		public void AS_GetProviderNames_lista_los_proveedores()
		{
			Conecta("ana");
			Guarda("Cargos", "1;Jefe");
			Assert.Contains("Cargos", ((string)kedcaimp.AS_GetProviderNames()).Split('\n'));
		}

		[Fact]
		public void AS_RowRequest_devuelve_los_registros_que_empiezan_por_la_fila()
		{
			Conecta("ana");
			Guarda("Ciudades", "05;Medellín\n11;Bogotá\n05;Envigado");
			object dueno = "";
			// The server keeps records whose text starts with 05, in stored order: the first and
			// third lines.
			var filas = kedcaimp.AS_RowRequest("Ciudades", "05", 0, ref dueno);
			Assert.Equal("05;Medellín\n05;Envigado", Encoding.UTF8.GetString((byte[])filas));
		}

		[Fact]
		public void AS_Execute_guarda_el_comando_que_AS_GetParams_devuelve()
		{
			Conecta("ana");
			object parametros = "", dueno = "";
			kedcaimp.AS_Execute("Nomina", "EXEC LIQUIDAR", ref parametros, ref dueno);
			Assert.Equal("EXEC LIQUIDAR", kedcaimp.AS_GetParams("Nomina", ref dueno));
		}

		[Fact]
		public void AS_DataRequest_devuelve_los_datos()
		{
			Assert.Equal("a\nb", Conecta("ana").AS_DataRequest("Nomina", new object[] { "a", "b" }));
		}

		[Fact]
		public void Dispose_cierra_el_canal()
		{
			Conecta("ana");
			kedcaimp.Dispose();
			Assert.Throws<COMException>(() => kedcaimp.BuscarFechaServidor());
		}

		[Fact]
		public void Un_FaultException_llega_como_COMException_con_el_mensaje_del_servidor()
		{
			int leidos;
			object parametros = "", dueno = "";
			Conecta("ana");
			// The server raises a FaultException for an unknown provider; the test expects
			// KEdCaimp to rethrow it as COMException with the same message.
			var ex = Assert.Throws<COMException>(() => kedcaimp.AS_GetRecords("NoExiste", -1, out leidos, 0, "", ref parametros, ref dueno));
			Assert.Equal("Proveedor desconocido: NoExiste", ex.Message);
		}

		[Fact]
		public void DBNull_se_envia_como_cadena_vacia_y_Params_vuelve_vacio()
		{
			Conecta("ana");
			Guarda("Bancos", "1;Banco");
			int leidos;
			object dueno = "", parametros = DBNull.Value, salida;
			kedcaimp.AS_GetRecords("Bancos", -1, out leidos, 0, "", ref parametros, ref dueno);
			Assert.Equal("", parametros);
			parametros = 5;
			kedcaimp.AS_GetRecords("Bancos", -1, out leidos, 0, "", ref parametros, ref dueno);
			Assert.Equal("", parametros);
			Assert.Equal("", kedcaimp.AS_DataRequest("Bancos", DBNull.Value));
			// DBNull reaches the server as a one-item array holding an empty string, so Generic
			// returns 1 and outputs ana, the empty company and that empty string.
			Assert.Equal(1, kedcaimp.Generic(DBNull.Value, out salida));
			Assert.Equal(new object[] { "ana", "", "" }, (object[])salida);
		}
	}
}
