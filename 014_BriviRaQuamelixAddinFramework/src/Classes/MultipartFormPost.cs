namespace BriviRa.Quamelix.AddinFramework.Classes
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.IO;
	using System.Net;
	using System.Text;

	/// <summary>
	/// Sends form values as a multipart/form-data POST, each value as a text part.
	/// </summary>
	public static class MultipartFormPost
	{
		private static readonly Encoding encoding = Encoding.UTF8;

		/// <summary>
		/// Posts postParameters to postUrl and gives the server's response (the caller closes it);
		/// a null userAgent sends none. An error status throws WebException, as WebRequest does.
		/// </summary>
		public static HttpWebResponse MultipartFormDataPost(string postUrl, string userAgent, Dictionary<string, object> postParameters)
		{
			string boundary = "----------" + Guid.NewGuid().ToString("N");
			byte[] formData = GetMultipartFormData(postParameters, boundary);

			var request = (HttpWebRequest)WebRequest.Create(postUrl);
			request.Method = "POST";
			request.ContentType = "multipart/form-data; boundary=" + boundary;
			if (userAgent != null)
				request.UserAgent = userAgent;
			request.ContentLength = formData.Length;
			using (Stream requestStream = request.GetRequestStream())
			{
				requestStream.Write(formData, 0, formData.Length);
			}
			return (HttpWebResponse)request.GetResponse();
		}

		private static byte[] GetMultipartFormData(Dictionary<string, object> postParameters, string boundary)
		{
			using (var formDataStream = new MemoryStream())
			{
				bool needsCrlf = false;
				foreach (var param in postParameters ?? new Dictionary<string, object>())
				{
					if (needsCrlf)
						write(formDataStream, "\r\n");
					needsCrlf = true;

					write(formDataStream, string.Format("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"\r\n\r\n{2}",
						boundary, param.Key, Convert.ToString(param.Value, CultureInfo.InvariantCulture)));
				}
				write(formDataStream, "\r\n--" + boundary + "--\r\n");
				return formDataStream.ToArray();
			}
		}

		private static void write(Stream stream, string text)
		{
			byte[] bytes = encoding.GetBytes(text);
			stream.Write(bytes, 0, bytes.Length);
		}
	}
}
