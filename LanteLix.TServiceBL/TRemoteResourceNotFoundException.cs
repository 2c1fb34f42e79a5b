/*
 * Exception type that keeps the caught exception it wraps as InnerException.
 */
using System;

using Rei.Fs.Webdav;

namespace LanteLix.TServiceBL
{
	public class TRemoteResourceNotFoundException : Exception
	{
		public TRemoteResourceNotFoundException(Exception ex)
			: base("", ex)
		{
		}
	}
}
