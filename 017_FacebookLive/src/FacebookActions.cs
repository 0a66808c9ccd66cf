/*
 * Defines the JSON shapes returned by Graph API write calls and the base Response class, whose
 * success depends only on whether an error object came back. The *Json classes are deserialized,
 * then FromJsonToken copies them into plain result objects.
 */
using System;
using System.Linq;

using FacebookLive.ApiBase;

namespace FacebookLive
{
	#region ResponseClasses - Classes for handling and cleaning up json from FB Api calls
	public class FacebookDeleteAction
	{
		public bool success;

		/// <summary>
		/// Rejects a missing or unsuccessful token with ArgumentException; otherwise it copies the
		/// success flag.
		/// </summary>
		public static FacebookDeleteAction FromJsonToken(FacebookDeleteActionJson jsonToken)
		{
			if (jsonToken.IsNullOrUnsuccessful())
			{
				throw new ArgumentException();
			}

			FacebookDeleteAction instance = new FacebookDeleteAction()
			{
				success = jsonToken.success,
			};

			return instance;
		}
	}

	/// <summary>
	/// Base for most *Json response classes: a response counts as successful only when no error
	/// object was deserialized.
	/// </summary>
	public class Response : IResponse
	{
		public virtual bool IsSuccessful
		{
			get { return (error == null); }
		}
		public virtual string ErrorMessage
		{
			get
			{
				if (IsSuccessful) { return null; }
				return error.Message;
			}
		}

		public FacebookMessage error;
		public FacebookDebug __debug__;
	}


	public class FacebookDeleteActionJson : Response
	{
		public bool success;
	}

	public class FacebookUpdateAction
	{
		public string id;

		/// <summary>
		/// Returns only the id of the created or updated object and throws ArgumentException for a
		/// null or failed token.
		/// </summary>
		public static FacebookUpdateAction FromJsonToken(FacebookUpdateActionJson jsonToken)
		{
			if (jsonToken.IsNullOrUnsuccessful())
			{
				throw new ArgumentException();
			}

			FacebookUpdateAction instance = new FacebookUpdateAction()
			{
				id = jsonToken.id,
			};

			return instance;
		}
	}

	public class FacebookUpdateActionJson : Response
	{
		public string id;
	}

	#endregion

}
