// Stand-in for the Unity engine's WWW and WWWForm: real HTTP through HttpClient (which honours
// http_proxy), the request started at once on a background task.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine {
	/// <summary>Fields posted as application/x-www-form-urlencoded.</summary>
	public partial class WWWForm {
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty));
		public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString(CultureInfo.InvariantCulture));
	}

	/// <summary>
	/// A GET, or a POST of the form. A coroutine yielding it waits until isDone. Then text is the response
	/// body and error is null on a 2xx answer, else the status ("404 Not Found") or the failure's message.
	/// </summary>
	public partial class WWW {
		static readonly HttpClient client = new HttpClient();
		readonly Task<(string text, string error)> request;
		public WWW(string url) : this(url, null) { }
		public WWW(string url, WWWForm form) => request = Task.Run(() => Send(url, form));
		static async Task<(string, string)> Send(string url, WWWForm form) {
			try {
				using HttpResponseMessage r = form == null ? await client.GetAsync(url) : await client.PostAsync(url, new FormUrlEncodedContent(form.fields));
				string body = await r.Content.ReadAsStringAsync();
				return (body, r.IsSuccessStatusCode ? null : (int)r.StatusCode + " " + r.ReasonPhrase);
			} catch (Exception e) {
				return (string.Empty, e.Message);
			}
		}
		public bool isDone => request.IsCompleted;
		public string text => isDone ? request.Result.text : string.Empty;
		public string error => isDone ? request.Result.error : null;
	}
}
