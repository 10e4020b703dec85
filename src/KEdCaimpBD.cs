/*
 * Exposes a COM-visible object that forwards each call to a WCF service channel, converting COM
 * variants (DBNull, untyped objects) into the object arrays the contract expects and turning WCF
 * failures into COMException. Set_Appserver must run first: it stores server and port and builds
 * the channel held in com, which every other method uses. ProgramLogin keeps its input so that,
 * when AS_ApplyUpdates, AS_GetRecords, AS_DataRequest, AS_GetProviderNames, AS_GetParams or
 * AS_RowRequest meets a CommunicationException, InicializaServer can rebuild the channel, log in
 * again with that input and retry the call once. Dispose closes or aborts the channel.
 */
using System;
using KactusDiscovery;
using System.ServiceModel;
using System.Runtime.InteropServices;
using Midas;
using KEdCaimpBD.ServiceReference;


namespace KEdCaimpBD
{
	/// <summary>
	/// AutoDual makes COM generate a class interface from the public members, so both late-bound
	/// and early-bound COM clients can reach the IAppServer and IKEdCaimp methods.
	/// </summary>
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.AutoDual)]
	[Guid("830C17B0-7A31-4315-826B-A21F287C4269")]
	[ProgId("KEdCaimpBD.KEdCaimp")]
	public class KEdCaimp: IKEdCaimp, IAppServer, IDisposable
	{
		/// <summary>
		/// Service proxy created by Set_Appserver; it stays null until then, so a call made earlier
		/// hits a NullReferenceException inside the try, and the general handler rethrows it as
		/// COMException.
		/// </summary>
		private IKEdCaimpWCF com;

		/// <summary>
		/// Returns the service result, mapping null to DBNull.Value so the COM caller receives a
		/// Null variant rather than an empty object.
		/// </summary>
		public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
		{
			try
			{	object data = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
				if (data == null)
				{
					return System.DBNull.Value;
				}
				else
				{
					return data;
				}
			}
			catch (FaultException ex)
			{
				// FaultException derives from CommunicationException, so this handler must stay
				// ahead of the CommunicationException one; the fault text the service sent becomes
				// the COM error message.
				throw new System.Runtime.InteropServices.COMException(ex.Message);
			}
			catch (CommunicationException)
			{
				// Rebuilds the channel and replays the last login before retrying; the retry runs
				// inside the catch block, so an exception from it leaves the method without
				// passing through the handlers below.
				InicializaServer();
				object data = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
				if (data == null)
				{
					return System.DBNull.Value;
				}
				else
				{
					return data;
				}
			}
			catch (TimeoutException tEx)
			{
				// Timeouts report the exception type name followed by the fixed inactivity text in
				// Message, not the exception's own text.
				throw new System.Runtime.InteropServices.COMException(tEx.GetType().FullName + "  " + Message);
			}
			catch (Exception ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
			}
		}

		public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
		{
			// A null command is sent as an empty string.
			if (CommandText == null)
			{
				CommandText = "";
			}
			// A DBNull Params becomes "" and, not being an array, is then wrapped, so the service
			// gets {""}; a scalar such as 5 is sent as {5}, and an existing object[] passes
			// unchanged.
			if (Params is System.DBNull)
			{
				Params = "";
			}
			object[] parametros;
			if (Params is object[] && !(Params is System.DBNull))
			{
				parametros = (object[])Params;
			}
			else
			{
				parametros = new object[1];
				parametros[0] = Params;
			}
			try
			{
				var data = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parametros, ref OwnerData);
				// Params is reset to "" after the call, so values the service writes back into
				// parametros do not reach the COM caller.
				Params = "";
				return data;
			}
			catch (FaultException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.Message);
			}
			catch (CommunicationException)
			{
				InicializaServer();
				var data = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parametros, ref OwnerData);
				Params = "";
				return data;
			}
			catch (TimeoutException tEx)
			{
				throw new System.Runtime.InteropServices.COMException(tEx.GetType().FullName + Message);
			}
			catch (Exception ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
			}
		}

		public object AS_DataRequest(string ProviderName, object Data)
		{
			object[] _data;
			// DBNull is replaced by {""}; any other value must be an object[], and because this
			// cast sits before the try, an InvalidCastException reaches the caller unconverted.
			if (!(Data is System.DBNull))
			{
				_data = (object[])Data;
			}
			else
			{
				_data = new object[1];
				_data[0] = "";

			}
			try
			{
				return com.AS_DataRequest(ProviderName, _data);
			}
			catch (FaultException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.Message);
			}
			catch (CommunicationException)
			{
				InicializaServer();
				return com.AS_DataRequest(ProviderName, _data);
			}
			catch (TimeoutException tEx)
			{
				throw new System.Runtime.InteropServices.COMException(tEx.GetType().FullName + Message);
			}
			catch (Exception ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
			}
		}

		public object AS_GetProviderNames()
		{
			try
			{
				return com.AS_GetProviderNames();
			}
			catch (FaultException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.Message);
			}
			catch (CommunicationException)
			{
				InicializaServer();
				return com.AS_GetProviderNames();
			}
			catch (TimeoutException tEx)
			{
				throw new System.Runtime.InteropServices.COMException(tEx.GetType().FullName + Message);
			}
			catch (Exception ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
			}
		}

		public object AS_GetParams(string ProviderName, ref object OwnerData)
		{
			try
			{
				return com.AS_GetParams(ProviderName, ref OwnerData);
			}
			catch (FaultException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.Message);
			}
			catch (CommunicationException)
			{
				InicializaServer();
				return com.AS_GetParams(ProviderName, ref OwnerData);
			}
			catch (TimeoutException tEx)
			{
				throw new System.Runtime.InteropServices.COMException(tEx.GetType().FullName + Message);
			}
			catch (Exception ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
			}
		}

		public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
		{
			try
			{
				return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
			}
			catch (FaultException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.Message);
			}
			catch (CommunicationException)
			{
				InicializaServer();
				return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
			}
			catch (TimeoutException tEx)
			{
				throw new System.Runtime.InteropServices.COMException(tEx.GetType().FullName + Message);
			}
			catch (Exception ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
			}
		}

		public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
		{
			try
			{
				// Unlike the other AS_ methods, this call has no reconnect-and-retry path.
				com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
			}
			catch (FaultException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.Message);
			}
			catch (CommunicationException fEx)
			{
				// A communication failure is reported with its own message.
				throw new System.Runtime.InteropServices.COMException(fEx.Message);
			}
			catch (TimeoutException tEx)
			{
				throw new System.Runtime.InteropServices.COMException(tEx.GetType().FullName + Message);
			}
			catch (Exception ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
			}
		}


		/// <summary>
		/// User-facing text for timeouts and most communication failures, telling the user the idle
		/// time was exceeded and to sign in again.
		/// </summary>
		private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
		public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
		{
			try
			{
				// Stored before the call so InicializaServer can replay this login after a
				// reconnect, even when this attempt fails.
				g_data_in = p_data_in;
				object[] parametrosIN = (object[])p_data_in;
				object[] parametrosOut;
				int res = com.ProgramLogin(parametrosIN, out parametrosOut, out p_txtError);
				p_data_out = parametrosOut;
				return res;
			}
			catch (FaultException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.Message);
			}
			catch (CommunicationException cEx)
			{
				if (((IClientChannel)(com)).State != CommunicationState.Opened)
				{
					throw new System.Runtime.InteropServices.COMException(cEx.Message);
				}
				else
				{
					throw new System.Runtime.InteropServices.COMException(cEx.Message);
				}

			}
			catch (TimeoutException tEx)
			{
				// A timeout is not thrown here: the method returns -1 with the exception text in
				// p_txtError and a boxed 0 in p_data_out, so callers must check the return value.
				p_data_out = 0;
				p_txtError = tEx.Message;
				return -1;
			}
			catch (Exception ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.Message);
			}
		}

		/// <summary>
		/// Error text and output of the login replayed by InicializaServer; g_data_in holds the
		/// input of the last ProgramLogin call.
		/// </summary>
		private string g_Txterror;
		private object g_data_in;
		private object g_data_out;

		public int Generic(object pDataIN, out object pDataOUT)
		{
			object[] _parametros;
			// DBNull becomes {""}; any other input must be an object[], and the cast is outside
			// the try, so a wrong type surfaces as a raw InvalidCastException.
			if (pDataIN is System.DBNull)
			{
				_parametros = new object[1];
				_parametros[0] = "";
			}
			else 
			{
				_parametros = (object[])pDataIN;				
			}
			try
			{
				object[] parametros;
				int result = com.Generic(_parametros, out parametros);
				pDataOUT = parametros;
				return result;
			}
			catch (FaultException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.Message);
			}
			catch (CommunicationException cEx)
			{
				// No retry here: communication failures surface as the exception type name
				// followed by the inactivity text.
				throw new System.Runtime.InteropServices.COMException(cEx.GetType().FullName + Message);
			}
			catch (TimeoutException tEx)
			{
				throw new System.Runtime.InteropServices.COMException(tEx.GetType().FullName + Message);
			}
			catch (Exception ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
			}
			
		}
		public DateTime BuscarFechaServidor()
		{
			
			try
			{	
				// Returns the service's clock, so the value reflects the server and not the COM
				// client's machine.
				return com.BuscarFechaServidor();				
			}
			catch (FaultException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.Message);
			}
			catch (CommunicationException cEx)
			{
				throw new System.Runtime.InteropServices.COMException(cEx.GetType().FullName + "  " + Message);
			}
			catch (TimeoutException tEx)
			{
				throw new System.Runtime.InteropServices.COMException(tEx.GetType().FullName + "  " + Message);
			}
			catch (Exception ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
			}
		}

		public void ActualizarSalidas(string pStCodProg)
		{
			
			try
			{
				com.ActualizarSalidas(pStCodProg);
			}
			catch (FaultException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.Message);
			}
			catch (CommunicationException cEx)
			{
				throw new System.Runtime.InteropServices.COMException(cEx.GetType().FullName + "  " + Message);
			}
			catch (TimeoutException tEx)
			{
				throw new System.Runtime.InteropServices.COMException(tEx.GetType().FullName + "  " + Message);
			}
			catch (Exception ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
			}
		}
		public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
		{
			
			try
			{
				// The cast is inside the try, so a non-array argument becomes a COMException
				// carrying the InvalidCastException type name.
				object[] _params = (object[])pArrPrograma;
				object[] parametros;
				com.BuscarPathProgramaArreglo(_params, pStParams, pStTipUsua, pStCodUsua, out parametros);
				pDataOUT = parametros;
			}
			catch (FaultException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.Message);
			}
			catch (CommunicationException cEx)
			{
				throw new System.Runtime.InteropServices.COMException(cEx.GetType().FullName + "  " + Message);
			}
			catch (TimeoutException tEx)
			{
				throw new System.Runtime.InteropServices.COMException(tEx.GetType().FullName + "  " + Message);
			}
			catch (Exception ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
			}
		}
		public int GenerarRMT(object pDataIN)
		{
			
			try
			{
				// The argument must be an object[]; any other type ends in the general handler as
				// a COMException.
				object[] _parametros = (object[])pDataIN;
				return com.GenerarRMT(_parametros);
			}
			catch (FaultException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.Message);
			}
			catch (CommunicationException cEx)
			{
				throw new System.Runtime.InteropServices.COMException(cEx.GetType().FullName + "  " + Message);
			}
			catch (TimeoutException tEx)
			{
				throw new System.Runtime.InteropServices.COMException(tEx.GetType().FullName + "  " + Message);
			}
			catch (Exception ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
			}
		}
		public void AsignaEmpresa(object pDataIN)
		{
			
			try
			{
				object[] _parametros = (object[])pDataIN;
				com.AsignaEmpresa(_parametros);
			}
			catch (FaultException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.Message);
			}
			catch (CommunicationException cEx)
			{
				throw new System.Runtime.InteropServices.COMException(cEx.GetType().FullName + "  " + Message);
			}
			catch (TimeoutException tEx)
			{
				throw new System.Runtime.InteropServices.COMException(tEx.GetType().FullName + "  " + Message);
			}
			catch (Exception ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
			}
		}

		public int EjecutarSQL(object pDataIN, out object pDataOUT, out String pStError)
		{
			
			try
			{
				object[] _parametros = (object[])pDataIN;
				object[] parametros;
				// pStError is set only when the service replies; on any failure the method throws
				// instead of returning an error text.
				int result = com.EjecutarSQL(_parametros, out parametros, out pStError);
				pDataOUT = parametros;
				return result;
			}
			catch (FaultException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.Message);
			}
			catch (CommunicationException cEx)
			{
				throw new System.Runtime.InteropServices.COMException(cEx.GetType().FullName + "  " + Message);
			}
			catch (TimeoutException tEx)
			{
				throw new System.Runtime.InteropServices.COMException(tEx.GetType().FullName + "  " + Message);
			}
			catch (Exception ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
			}
		}




		private string g_servidor;
		private string g_puerto;
		/// <summary>
		/// Recreates the channel from the stored server and port, then logs in again with
		/// g_data_in; a nonzero login result throws with the returned error text. If ProgramLogin
		/// never ran, g_data_in is null and the login is sent a null array.
		/// </summary>
		private void InicializaServer()
		{
			// Reuses the endpoint given to the last Set_Appserver call; both values are null if it
			// was never called.
			this.Set_Appserver(g_servidor, g_puerto);
			if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) != 0)
			{
				throw new System.Runtime.InteropServices.COMException(g_Txterror);
			}
		}


		public void Set_Appserver(string servidor, string puerto)
		{
			g_servidor = servidor;
			g_puerto = puerto;
			// Stores the endpoint first so InicializaServer can rebuild a channel to the same
			// server and port later.
			com = new ServiceWrapper<IKEdCaimpWCF>(servidor, puerto).Channel;
		}

		private void OnChannelFaulted(object sender, EventArgs e)
		{

		}

		public void Dispose()
		{
			if (com != null)
			{
				// Calling Close on a faulted WCF channel throws, so a faulted channel is aborted
				// instead.
				if (((IClientChannel)(com)).State == CommunicationState.Faulted)
				{
					((IClientChannel)(com)).Abort();
				}
				else
				{
					((IClientChannel)com).Close();
				}
			}

		}



	}

	#region "Generic"

	/// <summary>
	/// COM interface for the custom operations; the provider data methods reach COM through
	/// IAppServer.
	/// </summary>
	[ComVisible(true)]
	[Guid("E7D02A07-0032-4DC4-B2B3-A57D90951F5F")]
	public interface IKEdCaimp
	{
		/// <summary>
		/// Must be called before any other member, because it creates the channel they all use.
		/// </summary>
		void Set_Appserver(string servidor, string puerto);

		/// <summary>
		/// Returns the service result, or -1 on timeout with the text in p_txtError; the input is
		/// kept for later reconnects.
		/// </summary>
		int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
		int Generic(object pDataIN, out object pDataOUT);
		DateTime BuscarFechaServidor();
		void ActualizarSalidas(string pStCodProg);
		void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
		int GenerarRMT(object pDataIN);
		void AsignaEmpresa(object pDataIN);
		int EjecutarSQL(object pDataIN, out object pDataOUT, out String pStError);
	}
	#endregion
}
