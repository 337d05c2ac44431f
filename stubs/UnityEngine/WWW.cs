/******************************************************************************
 * Engine stand-in (not Unity): WWW and WWWForm. A real HTTP POST of the form
 * (HttpClient); text and error are set when it is done. A coroutine that
 * yields it resumes once isDone.
 *****************************************************************************/
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		internal List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
	}

	public class WWW
	{
		/// <summary>
		/// A request gives up after ten seconds and sets error to the exception message; Unity's
		/// WWW has no timeout.
		/// </summary>
		private static readonly HttpClient client = new HttpClient() { Timeout = TimeSpan.FromSeconds(10) };
		private Task task;
		private string responseText = "";
		private string responseError;

		public WWW(string url, WWWForm form)
		{
			task = Task.Run(async () =>
			{
				try
				{
					HttpResponseMessage response;
					if(form != null) response = await client.PostAsync(url, new FormUrlEncodedContent(form.fields));
					else response = await client.GetAsync(url);
					responseText = await response.Content.ReadAsStringAsync();
					if(response.IsSuccessStatusCode == false) responseError = ((int)response.StatusCode) + " " + response.ReasonPhrase;
				}
				catch(Exception exception)
				{
					responseError = exception.Message;
				}
			});
		}

		public bool isDone { get { return task.IsCompleted; } }
		public string text { get { return isDone ? responseText : ""; } }
		public string error { get { return isDone ? responseError : null; } }
	}
}
