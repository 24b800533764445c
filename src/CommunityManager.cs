/*
 * Converts this device's random identifier into a short community code through a URL shortener web
 * service, and converts a code back into the identifier. getCommunityCode creates and stores the
 * identifier, asks the service to shorten it, and caches the resulting code in PlayerPrefs.
 * getCommunityUUID asks the service to expand a code. Both are synchronous HTTP requests, so they
 * block the calling thread until the service answers or fails.
 */
using UnityEngine;
using System.Net;
using System.IO;
using System.Text.RegularExpressions;
using System;

public class CommunityManager : MonoBehaviour {
	
	public const int Community_Port = 25002;
	public const int HiFriend_Port = 25002;
	
	private const string GoogleShorterURL_API_KEY_IOS = "YOUR_GOOGLE_API_KEY_IOS";
	private const string GoogleShorterURL_API_KEY_AN = "YOUR_GOOGLE_API_KEY_ANDROID";

	/// <summary>
	/// Holds the text of the last exception from the shorten request.
	/// </summary>
	private static string errorText = string.Empty;

	/// <summary>
	/// The URL shortener's address, from the SHORTENER_URL setting.
	/// </summary>
	private static string ShortenerURL() {
		return Environment.GetEnvironmentVariable("SHORTENER_URL") ?? "https://www.googleapis.com/urlshortener/v1/url";
	}

	public static string getCommunityCode() {
		// A cached code is reused unless it contains a '-'. In that case the whole lookup runs
		// again.
		if(PlayerPrefs.HasKey("USER_UNIQUE_CODE") && !PlayerPrefs.GetString("USER_UNIQUE_CODE").Contains("-")) {
			return PlayerPrefs.GetString("USER_UNIQUE_CODE");
		}
		
		string key = string.Empty;
		
		if(Application.platform == RuntimePlatform.Android) {
			key = GoogleShorterURL_API_KEY_AN;
		} else if(Application.platform == RuntimePlatform.IPhonePlayer) {
			key = GoogleShorterURL_API_KEY_IOS;
		}
		
		//Community Code
		if(PlayerPrefs.GetString("USER_UNIQUE_ID") == string.Empty) {
			// Guid.ToString gives the 8-4-4-4-12 hex form, so the stored identifier contains '-'.
			Guid uuid = Guid.NewGuid();
			PlayerPrefs.SetString("USER_UNIQUE_ID", uuid.ToString());
			PlayerPrefs.Save();
		}
		
		string unique_id = PlayerPrefs.GetString("USER_UNIQUE_ID");
		
		
		if(unique_id == string.Empty) {return string.Empty;}
		string json = @"{""longUrl"": """ + unique_id + @"""}";
		
		string url = unique_id;
		
		var httprequest = (HttpWebRequest)WebRequest.Create(ShortenerURL() + "?key="+key);
		try
		{
			httprequest.ServicePoint.Expect100Continue = false;
			httprequest.Method = "POST";
			// This is correct because ASCII encodes one byte per character, so the character count
			// equals the number of bytes written below.
			httprequest.ContentLength = json.Length;
			httprequest.ContentType = "application/json";
			httprequest.Headers.Add("Cache-Control", "no-cache");
			
			//Inject the body json
			using (var streamWriter = httprequest.GetRequestStream())
			{
				byte[] json_bytes = System.Text.Encoding.ASCII.GetBytes(json);
				streamWriter.Write(json_bytes, 0, json_bytes.Length);
			}
			
			// Get the response
			using (var httpResponse = httprequest.GetResponse())
			{
				using (var responseStream = httpResponse.GetResponseStream())
				{
					using (StreamReader reader = new StreamReader(responseStream))
					{
						string result = reader.ReadToEnd();
						
						// Takes the value of the response's id field. Without a match, Value is
						// empty and url becomes empty.
						Match match = Regex.Match(result, "\"id\": ?\"(?<id>.+)\"");
						
						url = match.Groups["id"].Value;
					}
				}
			}
			
		}
		catch (Exception e)
		{
			// On failure, url keeps the raw identifier, which the fallback below shortens.
			errorText = e.ToString();
		}
		
		
		url = url.Replace("http://goo.gl/", string.Empty);
		
		// Fallback for when url is still the identifier: keeps the text before the first '-',
		// which is the first 8 hex digits of the GUID.
		if(url == PlayerPrefs.GetString("USER_UNIQUE_ID")) {
			url = url.Split('-')[0];
		}
		
		// The fallback code has no '-', so the check at the top reuses it on later calls.
		PlayerPrefs.SetString("USER_UNIQUE_CODE", url);

		return url;
	}
	
	public static string getCommunityUUID(string CommunityCode) {
		string url = "http://goo.gl/" + CommunityCode;
		try
		{
			string key = string.Empty;
			
			if(Application.platform == RuntimePlatform.Android) {
				key = GoogleShorterURL_API_KEY_AN;
			} else if(Application.platform == RuntimePlatform.IPhonePlayer) {
				key = GoogleShorterURL_API_KEY_IOS;
			}
			
			// The short link is percent-escaped so it can be passed as the shortUrl query value.
			var httprequest = WebRequest.Create(ShortenerURL() + "?key="+key+"&shortUrl="+ Uri.EscapeDataString(url));
			using (var httpResponse = httprequest.GetResponse())
			{
				using (var responseStream = httpResponse.GetResponseStream())
				{
					using (StreamReader reader = new StreamReader(responseStream))
					{
						string result = reader.ReadToEnd();
						Match match = Regex.Match(result, "\"longUrl\": ?\"(?<longUrl>.+)\"");
						url = match.Groups["longUrl"].Value;
					}
				}
			}
		}
		catch (Exception)
		{
			// Any failure, including a non-success HTTP status (on which GetResponse throws),
			// gives an empty result.
			url = string.Empty;
		}
		
		url = url.Replace("http://", string.Empty).Replace("/", string.Empty);
		return url;
	}
}
