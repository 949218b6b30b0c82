/*
 * Runs HTTP GET and POST requests as coroutines on one persistent Unity GameObject and reports
 * each outcome through a callback. The public IHttp methods only start coroutines. Each coroutine
 * builds a WWW request, waits for it, passes it to HandleWWWResult and then disposes it. The timed
 * POST variant polls every frame and drops the request once its ITimer says the timeout is
 * exceeded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using LanroNix.Utilities;

public class DraperUnityHttpStringPoster : MonoBehaviour, IHttp
{	
	public const string StaticInstanceName = "UnityHttpStringPoster";
	private static DraperUnityHttpStringPoster _instance;	

	/// <summary>
	/// Creates the hosting GameObject on the first call and keeps it across scene loads, so
	/// coroutines started through it are not stopped by a scene change.
	/// </summary>
	public static DraperUnityHttpStringPoster GetInstance()
	{
		if (null == _instance)
		{
			var GO = new GameObject(StaticInstanceName);
			DontDestroyOnLoad(GO);
			_instance = GO.AddComponent<DraperUnityHttpStringPoster>();
		}
		return _instance;
	}

	#region IHttp implementation

	public void Get(string url, HttpResponseDelegate responseDelegate)
	{
		StartCoroutine(UploadStringCoroutine(url, responseDelegate));
	}

	public void Post(string Url, string Body, HttpResponseDelegate responseDelegate)
	{
		Post(Url, Body, responseDelegate, null);
	}

	public void Post(string url, string body, HttpResponseDelegate responseDelegate, Dictionary<string, string> headers)
	{
		StartCoroutine(UploadStringCoroutine(url, body, responseDelegate, headers));
	}

	public void Post(string Url, string Body, ITimer timer, HttpResponseDelegate responseDelegate)
	{
		Post(Url, Body, timer, responseDelegate, null);
	}

	public void Post(string url, string body, ITimer timer, HttpResponseDelegate responseDelegate, Dictionary<string ,string> headers)
	{
		StartCoroutine(UploadStringCoroutine(url, body, timer, responseDelegate, headers));
	} 

	#endregion

	IEnumerator UploadStringCoroutine(string address, HttpResponseDelegate responseDelegate)
	{
		WWW www = new WWW(address);
		yield return www;
		HandleWWWResult(responseDelegate, www);
		www.Dispose();
	}

	IEnumerator UploadStringCoroutine(string address, string body, HttpResponseDelegate responseDelegate, Dictionary<string ,string> headers)
	{				
		// The body is sent as UTF-8 bytes, and supplying post data makes WWW issue a POST.
		WWW www = new WWW(address, Encoding.UTF8.GetBytes(body), headers);
		yield return www;
		HandleWWWResult(responseDelegate, www);	
		www.Dispose();
	}

	IEnumerator UploadStringCoroutine(string address, string body, ITimer timer, HttpResponseDelegate responseDelegate, Dictionary<string ,string> headers)
	{				
		WWW www = new WWW(address, Encoding.UTF8.GetBytes(body), headers);
		// The timer is checked before each one-frame wait, so a timeout is noticed within a frame
		// of passing.
		do
		{
			if (timer.TimeoutExceeded())
			{
				// When time runs out, the request is released and dropped, so HandleWWWResult
				// reports a failure.
				www.Dispose();
				www = null;
			}
			else
			{
				yield return null;	
			}
		}
		while ((null != www) && (!www.isDone));

		HandleWWWResult(responseDelegate, www);

		if (null != www)
		{
			www.Dispose();
		}
	}

	/// <summary>
	/// Collapses every outcome into two cases. A request that exists and has no error gives status
	/// 200 with its text; anything else gives -1 with an empty string. The real HTTP status code is
	/// not passed on.
	/// </summary>
	private static void HandleWWWResult(HttpResponseDelegate responseDelegate, WWW www)
	{
		if (null != responseDelegate) 
		{
			if (null != www && www.error == null) 
			{										
				responseDelegate (200, www.text);
			} 
			else 
			{
				responseDelegate (-1, String.Empty);
			}
		}
	}
}
