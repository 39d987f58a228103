/*
 * Signals that a batch upload-and-unzip call was given no file paths at all; it is raised before
 * any server contact or file work starts.
 */
using System;
using System.Runtime.Serialization;

namespace Dial.IfcLuminaireExport.HttpIfcRequestor.Exceptions
{
	[Serializable]
	internal class CollectionEmptyException : Exception
	{
		public CollectionEmptyException()
		{
		}

		public CollectionEmptyException(string message) : base(message)
		{
		}

		public CollectionEmptyException(string message, Exception innerException) : base(message, innerException)
		{
		}

		protected CollectionEmptyException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
