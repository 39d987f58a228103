/*
 * Thrown when the upload service answers a ULD upload with HTTP 401, so callers can tell a
 * rejected login apart from other upload failures.
 */
using System;
using System.Runtime.Serialization;

namespace Dial.IfcLuminaireExport.HttpIfcRequestor.Exceptions
{
	[Serializable]
	internal class AuthorisationFailureException : Exception
	{
		public AuthorisationFailureException()
		{
		}

		public AuthorisationFailureException(string message) : base(message)
		{
		}

		public AuthorisationFailureException(string message, Exception innerException) : base(message, innerException)
		{
		}

		protected AuthorisationFailureException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
