/*
 * Carries an HTTP status code together with the wrapped failure, using an empty message.
 */
using System;


namespace LanteLix.TServiceBL
{
public class TWebException : Exception
{
	public int StatusCode { get; set; }
	
	public TWebException (int StatusCode, Exception ex): base("", ex)
	{
		this.StatusCode = StatusCode;
	}
}
}
