namespace FacebookLive.ApiBase
{
	/// <summary>
	/// The HTTP methods that IApi sends; Value is the method name handed to WebClient.
	/// POST_STRING posts a raw string body with POST.
	/// </summary>
	public sealed class HttpRequestType
	{
		public static readonly HttpRequestType GET = new HttpRequestType("GET");
		public static readonly HttpRequestType POST = new HttpRequestType("POST");
		public static readonly HttpRequestType POST_STRING = new HttpRequestType("POST");
		public static readonly HttpRequestType PUT = new HttpRequestType("PUT");
		public static readonly HttpRequestType DELETE = new HttpRequestType("DELETE");

		private HttpRequestType(string value)
		{
			Value = value;
		}

		public string Value { get; private set; }

		public override string ToString()
		{
			return Value;
		}
	}
}
