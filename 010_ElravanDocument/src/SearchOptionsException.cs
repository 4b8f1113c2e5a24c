/*
 * Exception type for search option errors, carrying only a message.
 */
#nullable enable

using System;

namespace Elravan.Document
{
	public class SearchOptionsException : Exception
	{
		public SearchOptionsException(string message) : base(message)
		{
		}
	}
}
