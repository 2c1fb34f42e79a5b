using System;

using LanteLix;
using Rei.Fs;

using TServiceCommon;

namespace LanteLix.TServiceBL {
public class WebDavResource
{
	readonly private string _topPath;
	
	/// <summary>
	/// TopPath must have no trailing slash, because the path properties strip TopPath + "/".
	/// </summary>
	public WebDavResource (string TopPath, ResourceInfo ResourceInfo)
	{
		this._topPath = TopPath;
		this.Rs = ResourceInfo;
	}

	internal ResourceInfo Rs { get; set; }

	public string Name
	{
		get
		{
			// Uses the Uri's AbsolutePath, so the name carries no host part. It stays escaped, as the
			// server paths do; callers that need the plain name unescape it.
			Jaldavan.Tuple<string, string> tuple = PathUtil.パスとファイル名を分ける(Rs.Id.Uri.AbsolutePath);
			return tuple.Value2;
		}
	}

	public string AbsolutePath
	{
		//this._topPath を取り除いたもの。
		//    例： http://hoge.example/aaa/bbb/ccc.txt を取り出すと
		//         AbsolutePath は "aaa/bbb/ccc.txt"
			get
			{
				return this.Rs.Id.Uri.AbsoluteUri.Replace(TopPath + "/", "");
			}
		
	}

	//末尾にスラッシュを含む。
	public string ParentPath
	{
		get
		{
			string s = this.Rs.Id.Uri.AbsoluteUri.Replace(TopPath + "/", "");
			Jaldavan.Tuple<string, string> tuple = PathUtil.パスとファイル名を分ける(s);

			return tuple.Value1;
		}
	}

	//末尾にスラッシュを含まない。
	public string TopPath
	{
		get
		{
			return _topPath;
		}
	}
	
	public long Size
	{
		get
		{
			return this.Rs.Size;
		}
	}
	public DateTime LastModDate
	{
		get
		{
			return this.Rs.LastModifiedTime;
		}
	}
	
	
	
}}
