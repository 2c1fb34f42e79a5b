/*
 * Wraps a WebdavFs client bound to one server URL and one set of credentials, which the static
 * factory GetDavFs fills in. Each instance method either builds a URI from a path relative to
 * サーバのURL through UrlBuilder, or uses the Id of a WebDavResource it returned earlier. It then
 * calls the client and wraps each ResourceInfo as a WebDavResource tagged with サーバのURL. Every
 * instance method maps the library's not-found, unauthorized and SimpleWebException failures to
 * TRemoteResourceNotFoundException or TWebException, and lets other exceptions pass unchanged.
 */
using System;
using System.Collections.Generic;
using System.IO;

using LanteLix;
using Rei.Fs;
using Rei.Fs.Webdav;


namespace LanteLix.TServiceBL
{
public class WebDavControl
{
	private string _サーバID;
	private string _サーバPASS;
	private WebdavFs DavFS { get; set; }
	private ConnectionSetting ConSetting { get; set; }
	public string サーバのURL { get; private set; }

	/// <summary>
	/// Create instances through this factory. It is the only shown code that sets DavFS and
	/// ConSetting, and every other method relies on them.
	/// </summary>
	public static WebDavControl GetDavFs(string サーバのurl, string サーバid, string サーバpass)
	{
		WebDavControl wdc = new WebDavControl();
		wdc.サーバのURL = サーバのurl;
		wdc._サーバID = サーバid;
		wdc._サーバPASS = サーバpass;
		
		wdc.ConSetting = new ConnectionSetting();
		// A relative or malformed URL throws UriFormatException here, before any client exists.
		// This error is not translated.
		Uri u = new Uri(wdc.サーバのURL);
		wdc.ConSetting.TargetUri = u;
		wdc.ConSetting.SetUserPass(wdc._サーバID, wdc._サーバPASS);	
		wdc.DavFS = new WebdavFs(wdc.ConSetting);

		return wdc;
	}


	/// <summary>
	/// Returns info for whatever sits at path under the server URL. The result may be a file or a
	/// collection, and neither is filtered out.
	/// </summary>
	public WebDavResource RINFO_GetDirectory(String path)
	{
		try
		{
			TServiceCommon.UrlBuilder ub = new TServiceCommon.UrlBuilder(サーバのURL);
			ub.Add(path);
			ResourceInfo info = DavFS.GetInfo(ub.ToUri());
			WebDavResource wdr = new WebDavResource(this.サーバのURL, info);
			return wdr;
		} catch (Rei.Fs.RemoteResourceNotFoundException ex)
		{
			throw new TRemoteResourceNotFoundException(ex);
		} catch (Rei.Fs.UnauthorizedException ex)
		{
			// No status code is read from UnauthorizedException, so the code reports a fixed 401.
			throw new TWebException(401, ex);
		} catch (SimpleWebException ex)
		{
			// Catch clauses are tried in order, so the two specific cases above are mapped before
			// this general one, which keeps the server's own status code.
			throw new TWebException(ex.StatusCode, ex);
		}
	}
	
	/// <summary>
	/// Works like the one-argument overload, but appends name as one more segment after path.
	/// </summary>
	public WebDavResource RINFO_GetDirectory(String path, String name)
	{
		try
		{
			TServiceCommon.UrlBuilder ub = new TServiceCommon.UrlBuilder(サーバのURL);
			ub.Add(path);
			ub.Add(name);
			ResourceInfo info = DavFS.GetInfo(ub.ToUri());
			WebDavResource wdr = new WebDavResource(this.サーバのURL, info);
			return wdr;
		} catch (Rei.Fs.RemoteResourceNotFoundException ex)
		{
			throw new TRemoteResourceNotFoundException(ex);
		} catch (Rei.Fs.UnauthorizedException ex)
		{
			throw new TWebException(401, ex);
		} catch (SimpleWebException ex)
		{
			throw new TWebException(ex.StatusCode, ex);
		}
	}

	/// <summary>
	/// Takes an absolute uri as given, unlike the path-based overloads. The result still records
	/// サーバのURL as its top path.
	/// </summary>
	public WebDavResource GetInfo(Uri uri)
	{
		try
		{
			ResourceInfo info = DavFS.GetInfo(uri);
			WebDavResource wdr = new WebDavResource(this.サーバのURL, info);
			return wdr;
		} catch (Rei.Fs.RemoteResourceNotFoundException ex)
		{
			throw new TRemoteResourceNotFoundException(ex);
		} catch (Rei.Fs.UnauthorizedException ex)
		{
			throw new TWebException(401, ex);
		} catch (SimpleWebException ex)
		{
			throw new TWebException(ex.StatusCode, ex);
		}
	}
	
	public void Delete(Uri uri)
	{
		try
		{
			// Delete needs the resource Id, so the uri is looked up first. A missing resource
			// fails at this lookup.
			ResourceInfo info = DavFS.GetInfo(uri);
			DavFS.Delete(info.Id);
		} catch (Rei.Fs.RemoteResourceNotFoundException ex)
		{
			throw new TRemoteResourceNotFoundException(ex);
		} catch (Rei.Fs.UnauthorizedException ex)
		{
			throw new TWebException(401, ex);
		} catch (SimpleWebException ex)
		{
			throw new TWebException(ex.StatusCode, ex);
		}
	}
	
	public void CreateCollection(WebDavResource parent, string name)
	{
		try
		{
			// parent.Rs must hold a real Id, so parent should come from one of this class's
			// lookups.
			DavFS.CreateCollection(parent.Rs.Id, name);
		} catch (Rei.Fs.RemoteResourceNotFoundException ex)
		{
			throw new TRemoteResourceNotFoundException(ex);
		} catch (Rei.Fs.UnauthorizedException ex)
		{
			throw new TWebException(401, ex);
		} catch (SimpleWebException ex)
		{
			throw new TWebException(ex.StatusCode, ex);
		}
	}

	public Stream OpenWrite(WebDavResource parent, string name, long size)
	{
		try
		{
			// Only opening the stream is inside the try block. Failures raised later while writing
			// to it reach the caller untranslated.
			return DavFS.OpenWrite(parent.Rs.Id, name, size);
		} catch (Rei.Fs.RemoteResourceNotFoundException ex)
		{
			throw new TRemoteResourceNotFoundException(ex);
		} catch (Rei.Fs.UnauthorizedException ex)
		{
			throw new TWebException(401, ex);
		} catch (SimpleWebException ex)
		{
			throw new TWebException(ex.StatusCode, ex);
		}
	}

	public List<WebDavResource> GetDirectories(WebDavResource parent)
	{
		try
		{
			// Entries are fetched once and kept only when IsCollection is true. GetFiles repeats
			// the same call with the opposite test.
			ResourceInfo[] infos = DavFS.GetEntries(parent.Rs.Id);

			List<WebDavResource> ret = new List<WebDavResource>();
			foreach(ResourceInfo inf in infos)
			{
				if (inf.IsCollection)
				{
					ret.Add( new WebDavResource(this.サーバのURL, inf) );
				}
			}
			return ret;
		} catch (Rei.Fs.RemoteResourceNotFoundException ex)
		{
			throw new TRemoteResourceNotFoundException(ex);
		} catch (Rei.Fs.UnauthorizedException ex)
		{
			throw new TWebException(401, ex);
		} catch (SimpleWebException ex)
		{
			throw new TWebException(ex.StatusCode, ex);
		}
	}

	public List<WebDavResource> GetFiles(WebDavResource parent)
	{
		try
		{
			ResourceInfo[] infos = DavFS.GetEntries(parent.Rs.Id);

			List<WebDavResource> ret = new List<WebDavResource>();
			foreach(ResourceInfo inf in infos)
			{
				if (!inf.IsCollection)
				{
					ret.Add( new WebDavResource(this.サーバのURL, inf) );
				}
			}
			return ret;
		} catch (Rei.Fs.RemoteResourceNotFoundException ex)
		{
			throw new TRemoteResourceNotFoundException(ex);
		} catch (Rei.Fs.UnauthorizedException ex)
		{
			throw new TWebException(401, ex);
		} catch (SimpleWebException ex)
		{
			throw new TWebException(ex.StatusCode, ex);
		}
	}

	public Stream OpenRead(string 相対パス)
	{
		try
		{
			TServiceCommon.UrlBuilder ub = new TServiceCommon.UrlBuilder(サーバのURL);
			ub.Add(相対パス);
			// As with OpenWrite, errors that occur while reading the returned stream are not
			// mapped.
			return DavFS.OpenRead(ub.ToUri());
		} catch (Rei.Fs.RemoteResourceNotFoundException ex)
		{
			throw new TRemoteResourceNotFoundException(ex);
		} catch (Rei.Fs.UnauthorizedException ex)
		{
			throw new TWebException(401, ex);
		} catch (SimpleWebException ex)
		{
			throw new TWebException(ex.StatusCode, ex);
		}
	}
}
}
