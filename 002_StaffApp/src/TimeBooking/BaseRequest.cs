/*
 * Execute checks the endpoint, then passes it, the URI parameters and two callbacks to a
 * subclass's ExecuteImpl; the JSON reply becomes a T raised through OnSuccess, and any failure is
 * logged and raised through OnException.
 */
using System;
using Com.Sage.AllaRix.Reusable.HttpServiceClient;
using Com.Sage.AllaRix.Reusable.Logging;
using Newtonsoft.Json.Linq;

namespace StaffApp.TimeBooking
{
	public abstract class BaseRequest<T>
	{
		public event Action<T> OnSuccess;
		public event Action<Exception> OnException;
		protected string endpoint;
		private IHttpParameter UriParameters { get; set; } = new Com.Sage.AllaRix.Reusable.HttpServiceClient.Models.UriParameter();

		/// <summary>
		/// Sets the named property by reflection; an unknown key makes GetProperty return null, so
		/// this call throws.
		/// </summary>
		public void SetParameter<TModel>(string key, string value) =>
			((TModel) UriParameters).GetType().GetProperty(key).SetValue((TModel) UriParameters, value);

		public void Execute()
		{
			try
			{
				if (endpoint == null)
				{
					throw new Exception("endpoint must not be null");
				}

				ExecuteImpl(endpoint, UriParameters, OnResponse, HandleException);
			}
			catch (Exception e)
			{
				HandleException(e);
			}
		}

		protected abstract void ExecuteImpl(string endpoint,
			IHttpParameter parameters,
			Action<JObject> onResponse,
			Action<Exception> handleException);

		protected abstract T ProcessResponseJson(JObject json);

		/// <summary>
		/// Errors from parsing or from an OnSuccess handler go to OnException instead of
		/// propagating.
		/// </summary>
		private void OnResponse(JObject json)
		{
			try
			{
				T result = ProcessResponseJson(json);
				OnSuccess?.Invoke(result);
			}
			catch (Exception e)
			{
				HandleException(e);
			}
		}

		private void HandleException(Exception exception)
		{
			Logger.Error(exception);
			OnException?.Invoke(exception);
		}
	}
}
