/*
 * Sends web-service requests as form-urlencoded HTTPS POSTs and returns the response body as text.
 * The base-class override passes each call to a helper that may send once more on an empty reply.
 * Every send goes through SendDataWithStringContent, whose one-slot semaphore makes sends on one
 * instance run one at a time. Exceptions are not rethrown: they are shown in an info box and their
 * message is returned as the reply.
 */
using System;
using System.Collections;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Settings = EvdaVex.TorleLixBase.Settings;


using System.Collections.Generic;

using System.Xml;
using EvdaVex.GlobalValues;
using System.Runtime.Serialization.Json;
using DortaTec.Services;
using System.Threading;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;


namespace DortaTec.Connection
{
	#region public class WebRequesterAndroid : WebRequesterBase
	/// <summary>
	/// Android request sender. Only one request runs at a time per instance; further ones wait for it.
	/// </summary>
	public class WebRequesterAndroid : WebRequesterBase
	{
		/// <summary>
		/// Holds the key of the latest send on this instance; each send sets it before building the
		/// request.
		/// </summary>
		string lastWebCommand = string.Empty;
		bool sendActive = false;
		readonly System.Threading.SemaphoreSlim sendLock = new System.Threading.SemaphoreSlim(1, 1);
		#region protected override async Task<string> InternalStartWebserviceRequest(string requestkey, Dictionary<string, string> parameter)
		protected async override Task<string> InternalStartWebserviceRequest(string requestkey, Dictionary<string, string> parameter)
		{
			return await InternalStartWebserviceRequestAsync(requestkey, parameter, 0);
		}
		#endregion

		#region private async Task<string> InternalStartWebserviceRequestAsync(string requestkey, Dictionary<string, string> parameter, int counter=0)
		/// <summary>
		/// Each send stores its own key in lastWebCommand, so the second send runs only if another
		/// call changed that field in between; otherwise an empty reply becomes the literal
		/// "IGNORE".
		/// </summary>
		private async Task<string> InternalStartWebserviceRequestAsync(string requestkey, Dictionary<string, string> parameter, int counter=0)
		{
			// An empty result means the server replied with an empty body.
			string data = await this.SendDataWithStringContent(requestkey, parameter).ConfigureAwait(false);
			if (data == String.Empty)
			{
				if (!(lastWebCommand.Equals(requestkey)))
				{
					data = await this.SendDataWithStringContent(requestkey, parameter).ConfigureAwait(false);
				}
				else
				{
					return "IGNORE";
				}
			}
			return data;
		}
		#endregion
		#region public static string ToJson(IEnumerable collection)
		/// <summary>
		/// Uses the collection's runtime type, so a null collection throws at GetType; the bytes
		/// are decoded with Encoding.Default.
		/// </summary>
		public static string ToJson(IEnumerable collection)
		{
			using( MemoryStream ms = new MemoryStream() )
			{
				using( System.Xml.XmlDictionaryWriter writer = JsonReaderWriterFactory.CreateJsonWriter( ms ) )
				{
					DataContractJsonSerializer ser = new DataContractJsonSerializer( collection.GetType() );
					ser.WriteObject( ms, collection );
					writer.Flush();
					return Encoding.Default.GetString( ms.ToArray() );
				}
			}
		}
		#endregion

		async Task<string> SendDataWithStringContent(string requestkey, Dictionary<string, string> parameter)
		{
			byte[] data = new byte[0];
			string uriData = string.Empty;
			// A second call while one is running waits for it, so parallel refreshes all get their answer.
			await this.sendLock.WaitAsync().ConfigureAwait(false);

			ServicePointManager.ServerCertificateValidationCallback = OnValidateCertificate;
			try
			{
				this.sendActive = true;
				this.lastWebCommand = requestkey;

				// The Server.CurrentServer value is itself a settings key whose value is the host;
				// with Server.CurrentServer set to "A", the host is the setting "A".
				uriData = "https://" + Settings.Instance.GetString( Settings.Instance.GetString("Server.CurrentServer", ""), "" ) + "/engelmobile/json/" + requestkey;

				var request = (HttpWebRequest)WebRequest.Create( uriData );
				request.AllowWriteStreamBuffering = false;
				request.SendChunked = true;
				request.ContentType = "application/x-www-form-urlencoded";
				request.Method = "POST";
				request.KeepAlive = true;
				request.ServerCertificateValidationCallback = OnValidateCertificate;
				request.ContentLength = 0;

				// The Server.Timeout app property must be a boxed int or the cast throws into the
				// catch; for 30000, version gets 10000, facilities? gets 300000 and every other
				// key gets 90000.
				switch (requestkey)
				{
					case "version":
						request.Timeout = (int)Xamarin.Forms.Application.Current.Properties["Server.Timeout"] / 3;
						break;
					case "facilities?":
						request.Timeout = (int)Xamarin.Forms.Application.Current.Properties["Server.Timeout"] * 10;
						break;
					default:
						request.Timeout = (int)Xamarin.Forms.Application.Current.Properties["Server.Timeout"] * 3;
						break;
				}
				using (HttpContent content = new StringContent( CreateServerUri( parameter ), Encoding.UTF8, "application/x-www-form-urlencoded" ))
				{
					data = await content.ReadAsByteArrayAsync().ConfigureAwait(false);
					// ContentLength stays 0 for an empty body, otherwise it equals the UTF-8 byte
					// count rather than the character count.
					if(data != null && data.Length > 0 )
					{
						request.ContentLength = data.Length;
					}
					using( Stream requestStream = request.GetRequestStream() )
					{
						await requestStream.WriteAsync( data, 0, data.Length ).ConfigureAwait(false);
						requestStream.Flush();

						using( WebResponse response = request.GetResponse() )
						{
							using( Stream stream = response.GetResponseStream() )
							{
								using( StreamReader sr = new StreamReader( stream ) )
								{
									return await sr.ReadToEndAsync().ConfigureAwait(false);
								}
							}

						}
					}

				}
			}
			catch(Exception e)
			{
				// Failures are shown to the user with the request that failed, and the exception
				// message is returned as if it were the response text.
				Services.InfoBox.DefaultBox.ShowMessage( e );
				// data is still an empty array if the failure came before the body was read, so
				// only the URL is shown then.
				Services.InfoBox.DefaultBox.ShowMessage( uriData + Encoding.UTF8.GetString( data ), "EXCEPTION" );
				// Callers cannot tell this text from a server reply; an exception with an empty
				// message falls into the helper's empty-reply path.
				return e.Message;
			}
			finally
			{
				this.sendActive = false;
				this.sendLock.Release();

			}

		}
	}
	#endregion

	#region public class NoInternetException : System.Exception
	public class NoInternetException : System.Exception
	{
		#region public NoInternetException()
		public NoInternetException()
		{
		}
		#endregion	
	}
	#endregion
}
