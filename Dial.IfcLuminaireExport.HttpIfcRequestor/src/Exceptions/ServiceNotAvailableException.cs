/*
 * Raised when the service cannot be reached: either the alive check before a batch or credential
 * check fails, or an upload request comes back as 404.
 */
using System;
using System.Runtime.Serialization;

namespace Dial.IfcLuminaireExport.HttpIfcRequestor.Exceptions
{
	[Serializable]
	internal class ServiceNotAvailableException : Exception
	{
		public ServiceNotAvailableException()
		{
		}

		public ServiceNotAvailableException(string message) : base(message)
		{
		}

		public ServiceNotAvailableException(string message, Exception innerException) : base(message, innerException)
		{
		}

		protected ServiceNotAvailableException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
