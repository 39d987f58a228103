/*
 * Thrown when the upload service answers with HTTP 403, which the requestor treats as the ULD's
 * manufacturer not matching the logged-in user.
 */
using System;
using System.Runtime.Serialization;

namespace Dial.IfcLuminaireExport.HttpIfcRequestor.Exceptions
{
	[Serializable]
	internal class ExportForbiddenException : Exception
	{
		public ExportForbiddenException()
		{
		}

		public ExportForbiddenException(string message) : base(message)
		{
		}

		public ExportForbiddenException(string message, Exception innerException) : base(message, innerException)
		{
		}

		protected ExportForbiddenException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
