/*
 * Wraps HTTP POST and GET calls, and any async delegate, in OperationResult values so that callers
 * get a success or failure object instead of an exception. Each public method checks connectivity
 * first and, when offline, returns a failure carrying the connection message without sending
 * anything. When online, it calls a private overload that sends the request with a fresh
 * HttpClient and returns the response body as a string. The generic overloads then deserialize
 * that body from JSON. Any exception becomes a failure holding the exception's message. When a
 * page is passed, the user also sees an alert, and a null page suppresses every alert.
 */
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using GarraVio.Constants;
using Plugin.Connectivity;
using GarraVio.Models;
using Xamarin.Forms;

namespace GarraVio.Helpers
{
	public class WebClientHelper
    {
		public static async Task<OperationResult<string>> PostAsync(string url, HttpContent content, Page page, bool isAuth = false)
		{
			OperationResult<string> operationResult;
			// Here the connectivity check sits outside the try, so only the request and the result
			// it builds are turned into a failure; the GetAsync overloads run their check inside
			// the try.
			if (!CrossConnectivity.Current.IsConnected)
			{
				if (page != null)
				{
					await page.DisplayAlert(StringConstants.ErrorTitle, StringConstants.ConnectionErrorMessage, StringConstants.ErrorCancelMessage);
				}
				operationResult = OperationResultHelper.CreateFailure<string>(StringConstants.ConnectionErrorMessage);
			}
			else
			{
				try
				{
					// Because the third argument is a bool rather than a Page, this call resolves
					// to the private overload that actually sends the request.
					string response = await PostAsync(url, content, isAuth);
					operationResult = OperationResultHelper.CreateSuccess<string>(response, "Success");
				}
				catch (Exception ex)
				{
					if (page != null)
					{
						await page.DisplayAlert(StringConstants.ErrorTitle, StringConstants.UnknownErrorMessage, StringConstants.ErrorCancelMessage);
					}
					// The user is shown the generic unknown-error text, while the failure result
					// keeps the exception's own message.
					operationResult = OperationResultHelper.CreateFailure<string>(ex.Message);
				}
			}

			return operationResult;
		}

        public static async Task<OperationResult<T>> PostAsync<T>(string url, HttpContent content, Page page, bool isAuth = false)
		{
			OperationResult<T> operationResult;
			if (!CrossConnectivity.Current.IsConnected)
			{
				if (page != null)
				{
					await page.DisplayAlert(StringConstants.ErrorTitle, StringConstants.ConnectionErrorMessage, StringConstants.ErrorCancelMessage);

				}
				operationResult = OperationResultHelper.CreateFailure<T>(StringConstants.ConnectionErrorMessage);
			}
			else
			{
				
				try
				{
					string response = await PostAsync(url, content, isAuth);
					// A body that is not valid JSON for T throws inside the try and becomes a
					// failure; a body of JSON null deserializes to default(T) and is returned as a
					// success.
					operationResult = OperationResultHelper.CreateSuccess<T>(JsonConvert.DeserializeObject<T>(response), "Success");
				}
				catch (Exception ex)
				{
					if (page != null)
					{
						await page.DisplayAlert(StringConstants.ErrorTitle, StringConstants.UnknownErrorMessage, StringConstants.ErrorCancelMessage);
					}
					operationResult = OperationResultHelper.CreateFailure<T>(ex.Message);
				}
			}
			return operationResult;
		}

		/// <summary>
		/// An error status code throws, so an error reply reaches the caller as a failure.
		/// </summary>
		private static async Task<string> PostAsync(string url, HttpContent content, bool isAuth)
		{
			// Each call creates its own client and disposes it only after the body has been read.
			using (HttpClient httpClient = new HttpClient())
			{
				if (isAuth)
				{
					url = url.Insert(url.IndexOf("api/"), "Auth/");
				}
				HttpResponseMessage response = await httpClient.PostAsync(url, content);
				response.EnsureSuccessStatusCode();
				return await response.Content.ReadAsStringAsync();
			}
		}

		public static async Task<OperationResult<string>> GetAsync(string query, Page page)
		{
			OperationResult<string> operationResult;
			try
			{
				if (!CrossConnectivity.Current.IsConnected)
				{
					if (page != null)
					{
						await page.DisplayAlert(StringConstants.ErrorTitle, StringConstants.ConnectionErrorMessage, StringConstants.ErrorCancelMessage);
					}
					operationResult = OperationResultHelper.CreateFailure<string>(StringConstants.ConnectionErrorMessage);
				}
				else
				{
					// With a single string argument this resolves to the private GetAsync, which
					// throws on a non-success status code.
					string response = await GetAsync(query);
					operationResult = OperationResultHelper.CreateSuccess<string>(response, "Success");
				}
			}
			catch (Exception ex)
			{
				if (page != null)
				{
					await page.DisplayAlert(StringConstants.ErrorTitle, StringConstants.UnknownErrorMessage, StringConstants.ErrorCancelMessage);
				}
				operationResult = OperationResultHelper.CreateFailure<string>(ex.Message);
			}

			return operationResult;
		}

		public static async Task<OperationResult<T>> GetAsync<T>(string query, Page page)
		{
			OperationResult<T> operationResult;
			try
			{
				if (!CrossConnectivity.Current.IsConnected)
				{
					if (page != null)
					{
						await page.DisplayAlert(StringConstants.ErrorTitle, StringConstants.ConnectionErrorMessage, StringConstants.ErrorCancelMessage);
					}
					operationResult = OperationResultHelper.CreateFailure<T>(StringConstants.ConnectionErrorMessage);
				}
				else
				{
					string response = await GetAsync(query);
					operationResult = OperationResultHelper.CreateSuccess<T>(JsonConvert.DeserializeObject<T>(response), "Success");
				}
			}
			catch (Exception ex)
			{
				if (page != null)
				{
					await page.DisplayAlert(StringConstants.ErrorTitle, StringConstants.UnknownErrorMessage, StringConstants.ErrorCancelMessage);
				}
				operationResult = OperationResultHelper.CreateFailure<T>(ex.Message);
			}

			return operationResult;
		}

		private static async Task<string> GetAsync(string url)
		{
			using (HttpClient httpClient = new HttpClient())
			{
				HttpResponseMessage response = await httpClient.GetAsync(url);
				response.EnsureSuccessStatusCode();
				return await response.Content.ReadAsStringAsync();
			}
		}

        /// <summary>
        /// Applies the same connectivity check, alerts and failure wrapping to any async operation
        /// whose result is of type T.
        /// </summary>
        public async static Task<OperationResult<T>> InvokeSafe<T>(Func<Task<T>> func, Page page)
        {
            OperationResult<T> operationResult;
            try
            {
                if (!CrossConnectivity.Current.IsConnected)
                {
                    if (page != null)
                    {
                        await page.DisplayAlert(StringConstants.ErrorTitle, StringConstants.ConnectionErrorMessage, StringConstants.ErrorCancelMessage);
                    }
                    operationResult = OperationResultHelper.CreateFailure<T>(StringConstants.ConnectionErrorMessage);
                }
                else
                {
                    // The delegate runs only when online, and an exception thrown by it or by the
                    // awaited task is caught below.
                    T response = await func();
                    operationResult = OperationResultHelper.CreateSuccess<T>(response, "Success");
                }
            }
            catch (Exception ex)
            {
                if (page != null)
                {
                    await page.DisplayAlert(StringConstants.ErrorTitle, StringConstants.UnknownErrorMessage, StringConstants.ErrorCancelMessage);
                }
                operationResult = OperationResultHelper.CreateFailure<T>(ex.Message);
            }

            return operationResult;
        }
	}

}
