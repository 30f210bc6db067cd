/*
 * Exposes a remote WCF service to COM clients by forwarding each call through a channel object and
 * turning WCF errors into COMException. Set_Appserver must run first to build the channel, and
 * ProgramLogin should follow, because both store the values InicializaServer later replays. On a
 * CommunicationException, AS_ApplyUpdates, AS_GetRecords, AS_DataRequest, AS_GetProviderNames,
 * AS_GetParams, AS_RowRequest and EjecutarSQL rebuild the channel, log in again and retry once.
 * AS_ApplyUpdates, AS_GetRecords and EjecutarSQL also do this on a timeout. COM passes arrays as
 * plain objects, so the wrappers cast or wrap them into object[] before calling the service.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using KactusDiscovery;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Channels;

namespace KEdDocenBD
{   
    /// <summary>
    /// COM clients bind to this fixed GUID and to the order of the members, so renaming or
    /// reordering them breaks clients built against it. Parameters typed object receive VARIANTs,
    /// which the implementation casts to object[].
    /// </summary>
    [Guid("878F05DE-1D6C-4174-BA06-BEC608654214")]
	[ComVisible(true)]
	public interface IKEdDocen
	{
		void Set_Appserver(string pStServidor, string pStServicio);
		int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
		int Generic(object pDataIN, out object pDataOUT);
		DateTime BuscarFechaServidor();
		void ActualizarSalidas(string pStCodProg);
		void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
		int GenerarRMT(object pDataIN);
		void AsignaEmpresa(object pDataIN);
		int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
	}
	
	/// <summary>
	/// AutoDual exposes the public members to both early- and late-bound COM clients, and the
	/// ProgId lets a client create the object by name.
	/// </summary>
	[Guid("328378DC-231F-4EB8-974B-740EEF2E5EDA")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    [ProgId("KEdDocenBD.KEdDocen")]
    public class KEdDocen : IKEdDocen, Midas.IAppServer, IDisposable
    {
    	/// <summary>
    	/// Channel to the service; it is null until Set_Appserver runs and is replaced on each
    	/// reconnect.
    	/// </summary>
    	KEdDocenBD.ServiceReference.IKEdDocenWCF com;
		/// <summary>
		/// Payload from the last ProgramLogin call, replayed by InicializaServer to restore the
		/// service session after a reconnect.
		/// </summary>
		private object g_data_in;
		/// <summary>
		/// Receives the outputs of a replayed login; only g_Txterror is read, to build the
		/// exception when the replayed login fails.
		/// </summary>
		private object g_data_out;
		private string g_Txterror;
		/// <summary>
		/// Server and service from Set_Appserver, kept so InicializaServer can rebuild the channel
		/// without the caller.
		/// </summary>
		private string g_servidor;
		private string g_servicio;
		/// <summary>
		/// User-facing text about inactivity, appended after the exception type name when timeouts
		/// are reported.
		/// </summary>
		readonly string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

		#region Appserver Members

		/// <summary>
		/// Forwards the update batch to the service and returns its result, with one
		/// reconnect-and-retry on communication or timeout failures.
		/// </summary>
		public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
		{
			try
			{
				object oResult = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

				// A null result would marshal to COM as an empty variant; DBNull.Value marshals as
				// a null variant instead.
				if (oResult == null)
					return System.DBNull.Value;
				return oResult;
			}
			catch (System.ServiceModel.FaultException ex)
			{
				// FaultException derives from CommunicationException, so this handler must stay
				// before the CommunicationException handler. Otherwise a fault raised by the
				// service would be treated as a lost connection and the call replayed.
				throw new System.Runtime.InteropServices.COMException(ex.Message);
			}
			catch (System.ServiceModel.CommunicationException)
			{
				// Rebuilds the channel and logs in again, then repeats the call once. The retry is
				// not inside a try, so a second failure reaches the caller as its original
				// exception type.
				InicializaServer();
				object oResult = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

				if (oResult == null)
					return System.DBNull.Value;
				return oResult;
			}
			catch (System.TimeoutException)
			{
				InicializaServer();
				object oResult = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

				if (oResult == null)
					return System.DBNull.Value;
				return oResult;
			}
			catch (Exception ex)
			{
				// The message is the full type name followed directly by the exception text, with
				// no separator.
				throw new COMException(ex.GetType().FullName + ex.Message);
			}
		}

		public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
		{
			// Normalises the COM inputs because the service contract needs a string command and an
			// object[] of parameters.
			if (CommandText == null) CommandText = "";
			// Example: DBNull becomes "", which is not an array, so arrayParams becomes [""]. An
			// object[] passed in is forwarded unchanged.
			if (Params is DBNull) Params = "";
			object[] arrayParams;
			if (Params is object[] && !(Params is DBNull))
				arrayParams = (object[])Params;
			else
			{
				arrayParams = new object[1];
				arrayParams[0] = Params;
			}
			try
			{
				object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrayParams, ref OwnerData);
				// The caller's Params is set to an empty string after the call. Any changes the
				// service made to arrayParams are not copied back.
				Params = "";
				return result;
			}
			catch (System.ServiceModel.FaultException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.Message);
			}
			catch (System.ServiceModel.CommunicationException)
			{
				InicializaServer();
				object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrayParams, ref OwnerData);
				Params = "";
				return result;
			}
			catch (System.TimeoutException)
			{
				InicializaServer();
				object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrayParams, ref OwnerData);
				Params = "";
				return result;
			}
			catch (Exception ex)
			{
				throw new COMException(ex.GetType().FullName + ex.Message);
			}
		}

		public object AS_DataRequest(string ProviderName, object Data)
		{
			object[] arrayData;
			// Any value other than DBNull must already be an object[]. DBNull is sent as the
			// one-element array [""].
			if (!(Data is DBNull))
				arrayData = (object[])Data;
			else
			{
				arrayData = new object[1];
				arrayData[0] = "";
			}
			try
			{
				return com.AS_DataRequest(ProviderName, arrayData);
			}
			catch (System.ServiceModel.FaultException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.Message);
			}
			catch (System.ServiceModel.CommunicationException)
			{
				InicializaServer();
				return com.AS_DataRequest(ProviderName, arrayData);
			}
			catch (System.TimeoutException ex)
			{
				// Unlike AS_GetRecords, a timeout here is not retried and is reported with the
				// inactivity text.
				throw new COMException(ex.GetType().FullName + Message);
			}
			catch (Exception ex)
			{
				throw new COMException(ex.GetType().FullName + ex.Message);
			}
		}

		public object AS_GetProviderNames()
		{
			try
			{
				return com.AS_GetProviderNames();
			}
			catch (System.ServiceModel.FaultException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.Message);
			}
			catch (System.ServiceModel.CommunicationException)
			{
				InicializaServer();
				return com.AS_GetProviderNames();
			}
			catch (System.TimeoutException ex)
			{
				throw new COMException(ex.GetType().FullName + Message);
			}
			catch (Exception ex)
			{
				throw new COMException(ex.GetType().FullName + ex.Message);
			}
		}

		public object AS_GetParams(string ProviderName, ref object OwnerData)
		{
			try
			{
				return com.AS_GetParams(ProviderName, ref OwnerData);
			}
			catch (System.ServiceModel.FaultException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.Message);
			}
			catch (System.ServiceModel.CommunicationException)
			{
				InicializaServer();
				return com.AS_GetParams(ProviderName, ref OwnerData);
			}
			catch (System.TimeoutException ex)
			{
				throw new COMException(ex.GetType().FullName + Message);
			}
			catch (Exception ex)
			{
				throw new COMException(ex.GetType().FullName + ex.Message);
			}
		}

		public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
		{
			try
			{
				return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
			}
			catch (System.ServiceModel.FaultException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.Message);
			}
			catch (System.ServiceModel.CommunicationException)
			{
				InicializaServer();
				return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
			}
			catch (System.TimeoutException ex)
			{
				throw new COMException(ex.GetType().FullName + Message);
			}
			catch (Exception ex)
			{
				throw new COMException(ex.GetType().FullName + ex.Message);
			}
		}

		/// <summary>
		/// Never reconnects: communication failures and timeouts are both converted straight to
		/// COMException.
		/// </summary>
		public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
		{
			try
			{
				com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
			}
			catch (System.ServiceModel.FaultException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.Message);
			}
			catch (System.ServiceModel.CommunicationException ex)
			{
				throw new COMException(ex.Message);
			}
			catch (System.TimeoutException ex)
			{
				throw new COMException(ex.GetType().FullName + Message);
			}
			catch (Exception ex)
			{
				throw new COMException(ex.GetType().FullName + ex.Message);
			}
		}

		#endregion

		/// <summary>
		/// Requires earlier calls to Set_Appserver and ProgramLogin, because it reuses the stored
		/// server, service and login payload. ProgramLogin returns 1 on failure, and that is turned
		/// into a COMException carrying the service's error text. ProgramLogin reports
		/// communication failures by returning 1 rather than throwing, so an unreachable server
		/// ends here and does not loop back into another reconnect.
		/// </summary>
		private void InicializaServer()
		{
			Set_Appserver(g_servidor, g_servicio);
			if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
				throw new COMException(g_Txterror);
		}

		/// <summary>
		/// Stores both values for later reconnects and then creates a fresh channel for them.
		/// Calling it again replaces the channel that com refers to.
		/// </summary>
		public void Set_Appserver(string pStServidor, string pStServicio)
		{
			g_servidor = pStServidor;
			g_servicio = pStServicio;
			com = new KactusDiscovery.ServiceWrapper<KEdDocenBD.ServiceReference.IKEdDocenWCF>(pStServidor, pStServicio).Channel;

		}

		private void OnChannelFaulted(Object sender, EventArgs e)
		{

		}

		/// <summary>
		/// Returns the service's code unchanged. A communication failure or timeout returns 1, with
		/// p_data_out set to 0 and the exception text, instead of throwing.
		/// </summary>
		public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
		{
			try
			{
				// The payload is saved before the cast, so InicializaServer can replay this login
				// later.
				g_data_in = p_data_in;
				object[] _pData = (object[])p_data_in;
				object[] p_data_out_varReturn;
				int nValorDevolver = com.ProgramLogin( _pData, out p_data_out_varReturn, out p_txtError);
				p_data_out = p_data_out_varReturn;
				return nValorDevolver;
			}
			catch (System.ServiceModel.FaultException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.Message);
			}
			catch (System.ServiceModel.CommunicationException ex)
			{
				p_data_out = 0;
				p_txtError = ex.Message;
				return 1;
			}
			catch (System.TimeoutException ex)
			{
				p_data_out = 0;
				p_txtError = ex.Message;
				return 1;
			}
			catch (Exception ex)
			{
				throw new COMException(ex.Message);
			}
		}


		/// <summary>
		/// A DBNull input is sent as [""]. Failures are never retried; communication errors and
		/// timeouts both report the inactivity text.
		/// </summary>
		public int Generic(object pDataIN, out object pDataOUT)
		{
			object[] pDataINVar;
			if (pDataIN is DBNull)
			{
				pDataINVar = new object[1];
				pDataINVar[0] = "";
			}
			else
			{
				pDataINVar = (object[])pDataIN;
			}
            try
            {
                object[] pDataOUT_varReturn;
                int nRetorno = com.Generic(pDataINVar, out pDataOUT_varReturn);
                pDataOUT = pDataOUT_varReturn;
                return nRetorno;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }

        /// <summary>
        /// This method and the ones after it put two spaces between the type name and the message.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast runs inside the try, so a non-array argument raises
                // InvalidCastException, which the last handler reports with its type name.
                object[] pArrProgramaVar = (object[])pArrPrograma;
                object[] pDataOUT_varReturn;
                com.BuscarPathProgramaArreglo( pArrProgramaVar, pStParams, pStTipUsua, pStCodUsua, out pDataOUT_varReturn);
                pDataOUT = pDataOUT_varReturn;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the service's integer result; a non-array input is reported through the generic
        /// handler.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] pDataINVar = (object[])pDataIN;
                return com.GenerarRMT( pDataINVar);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] pDataINVar = (object[])pDataIN;
                com.AsignaEmpresa(pDataINVar);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Forwards a statement batch and returns the service's code. The error text comes back in
        /// pStError.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] pDataINVar = (object[])pDataIN;
                object[] pDataOUT_varReturn;
                int rst = com.EjecutarSQL(pDataINVar, out pDataOUT_varReturn, out pStError);
                pDataOUT = pDataOUT_varReturn;
                return rst;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                // The try block's locals are out of scope in a catch, so the input is cast again
                // before the single retry after reconnecting.
                object[] pDataINVar = (object[])pDataIN;
                object[] pDataOUT_varReturn;
                int rst = com.EjecutarSQL(pDataINVar, out pDataOUT_varReturn, out pStError);
                pDataOUT = pDataOUT_varReturn;
                return rst;
            }
            catch (System.TimeoutException)
            {
                InicializaServer();
                object[] pDataINVar = (object[])pDataIN;
                object[] pDataOUT_varReturn;
                int rst = com.EjecutarSQL(pDataINVar, out pDataOUT_varReturn, out pStError);
                pDataOUT = pDataOUT_varReturn;
                return rst;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Calling Close on a faulted WCF channel throws, so a faulted channel is aborted instead.
        /// A channel that was never created is skipped.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                IClientChannel channel = (IClientChannel)com;
                if (channel.State == System.ServiceModel.CommunicationState.Faulted)
                    channel.Abort();
                else
                    channel.Close();
            }
        }

        #endregion
    }
}
