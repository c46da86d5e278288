/*
 * Loads the news message and the localized loading tips from the news XML when Initialize is
 * called, then serves them to callers. loadData parses the document once and hands the dated news
 * entries to loadNews. loadNews keeps the entry dated today, or else the newest earlier one, and
 * formats it through setLatestNews. Each tip is stored as one string per language, and
 * GetLoadingTip picks one at random in the current language. Two helpers fetch the current time
 * from remote time services, one over HTTP and one over the daytime protocol; loadNews itself
 * reads only the local clock.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Xml.Linq;
using System.Net.Sockets;
using System.IO;
using System.Collections.Generic;
using System.Net;
using System.Net.Cache;
using System.Text.RegularExpressions;

public class CNewsManager : MonoBehaviour
{
	private CGame game;
	/// <summary>
	/// Each entry is one tip, indexed by the integer value of the language manager's language enum.
	/// </summary>
	private List<string[]> LoadingTips;
	private DateTime todaysDate;
	public DateTime TodaysDate {get{return todaysDate;}}
	/// <summary>
	/// Default text returned by GetNewsText until setLatestNews replaces it; it stays if no entry
	/// is dated today or earlier.
	/// </summary>
	private string LatestNews = "Error: failed connecting to NIST time server.";
	
	/// <summary>
	/// Must run before GetLoadingTip or GetNewsText, since it sets game and fills the tips list.
	/// </summary>
	public void Initialize( CGame _game )
	{
		game = _game;
		loadData();
	}
	
	public string GetNewsText()
	{
		return LatestNews;
	}
	
	public string GetLoadingTip()
	{
		// The integer Range excludes its upper bound, so every index from 0 to Count-1 can be
		// drawn; this needs at least one tip loaded.
		return LoadingTips[UnityEngine.Random.Range(0, LoadingTips.Count)][(int)game.LanguageManager.CurrentLanguage];
	}
	
	private void loadData()
	{
		XmlReader reader = game.XmlManager.GetXmlReader(CXmlManager.eFile.News);
		XDocument doc = XDocument.Load(reader);
		XElement data = doc.Element("data");
		
		//get news
		loadNews(data);
		
		//get tips
		LoadingTips = new List<string[]>();
		string[] languages = game.LanguageManager.LanguageNames;
		// Each tip reads exactly eight attributes, named by the first eight entries of
		// LanguageNames. Every tip element must carry all of them, or Attribute returns null and
		// .Value throws.
		int languageCount = 8;
		foreach(XElement current in data.Element("tips").Elements())
		{
			string[] tip = new string[languageCount];
			
			for(int i=0; i<languageCount; ++i)
			{
				tip[i] = current.Attribute(languages[i]).Value;
			}
			
			LoadingTips.Add(tip);
		}
		
		// The reader is closed only after both news and tips have been read, and DisposeTempDoc is
		// called last, once all parsing is done.
		reader.Close();
		
		game.XmlManager.DisposeTempDoc();
	}
	
	public void GetDate()
	{
		todaysDate = DateTime.Now;
	}
	
	private void loadNews(XElement data)
	{
		// Uses the local clock, not a time server.
		GetDate();
		bool found = false;
		XElement pastLatest = null;
		// Floor for the search for the newest past entry; an entry must be strictly later than
		// this to be kept.
		DateTime pastestPastDate = new DateTime(1970, 1, 1);
		foreach(XElement current in data.Element("news").Elements())
		{
			// Each news element needs numeric year, month and day attributes; a missing one
			// throws, and an impossible date throws from the DateTime constructor.
			DateTime messageDate = new DateTime(Convert.ToInt32(current.Attribute("year").Value), Convert.ToInt32(current.Attribute("month").Value), Convert.ToInt32(current.Attribute("day").Value));
			// Entries later than todaysDate match neither branch below and are skipped.
			int messageResult = DateTime.Compare(messageDate, todaysDate);
			
			//if the message date is earlier than today's date
			if(messageResult < 0)
			{
				// Keeps the newest past entry; among entries with the same date the first one seen
				// wins, because the comparison is strict.
				if(DateTime.Compare(messageDate, pastestPastDate) > 0)
				{
					pastestPastDate = messageDate;
					pastLatest = current;
				}
				
				continue;
			}
			//if the message date is equal to today's date
			else if(messageResult == 0)
			{
				setLatestNews(messageDate, current);
				found = true;
				// Stops at the first entry matching today.
				break;
			}
		}
		
		//if the news wasn't found for today, display the news from the latest past date
		if(!found && pastLatest != null)
		{
			setLatestNews(pastestPastDate, pastLatest);
		}
	}
	
	private void setLatestNews(DateTime messageDate, XElement message)
	{
		// Builds the date prefix as month/day/year in parentheses followed by a newline, for
		// example "(3/7/" plus the year and ")".
		LatestNews = "("+ messageDate.Month +"/"+ messageDate.Day +"/"+ messageDate.Year +")\n";
		
		// Each case reads the attribute named after its language in lowercase; a language not
		// listed leaves LatestNews as set above.
		switch(game.LanguageManager.CurrentLanguage)
		{
		case CLanguageManager.eLocLanguages.LANG_ENGLISH: { LatestNews += message.Attribute("english").Value; break; }
		case CLanguageManager.eLocLanguages.LANG_FRENCH: { LatestNews = message.Attribute("french").Value; break; }
		case CLanguageManager.eLocLanguages.LANG_ITALIAN: { LatestNews = message.Attribute("italian").Value; break; }
		case CLanguageManager.eLocLanguages.LANG_GERMAN: { LatestNews = message.Attribute("german").Value; break; }
		case CLanguageManager.eLocLanguages.LANG_PORTUGUESE: { LatestNews = message.Attribute("portuguese").Value; break; }
		case CLanguageManager.eLocLanguages.LANG_SPANISH: { LatestNews = message.Attribute("spanish").Value; break; }
		case CLanguageManager.eLocLanguages.LANG_RUSSIAN: { LatestNews = message.Attribute("russian").Value; break; }
		case CLanguageManager.eLocLanguages.LANG_CHINESE: { LatestNews = message.Attribute("chinese").Value; break; }
		}
	}
	
	/// <summary>
	/// Requests the current time from a web time service and returns it in local time, or
	/// DateTime.MinValue if the status is not OK; a network failure throws from GetResponse
	/// instead.
	/// </summary>
	public static DateTime GetNistTime()
	{
		DateTime dateTime = DateTime.MinValue;
		HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create("http://nist.time.gov/actualtime.cgi?lzbc=siqm9b");
		request.Method = "GET";
		request.Accept = "text/html, application/xhtml+xml, */*";
		request.UserAgent = "Mozilla/5.0 (compatible; MSIE 10.0; Windows NT 6.1; Trident/6.0)";
		request.ContentType = "application/x-www-form-urlencoded";
		// Disables caching so each call gets a fresh time.
		request.CachePolicy = new RequestCachePolicy(RequestCacheLevel.NoCacheNoStore);
		HttpWebResponse response = (HttpWebResponse)request.GetResponse();
		if(response.StatusCode == HttpStatusCode.OK)
		{
			StreamReader stream = new StreamReader(response.GetResponseStream());
			string html = stream.ReadToEnd();
			// Takes the text after time=" up to the next double quote; the lookbehind keeps time="
			// itself out of the match.
			string time = Regex.Match(html, @"(?<=\btime="")[^""]*").Value;
			// The value is divided by 1000 and then added as milliseconds, so it is read as
			// microseconds since the Unix epoch; e.g. 2500 becomes 2.5 ms. An empty match makes
			// Convert.ToInt64 throw.
			double milliseconds = Convert.ToInt64(time) / 1000.0;
			// The epoch value has Unspecified kind, which ToLocalTime treats as UTC before
			// shifting it to the local zone.
			dateTime = new DateTime(1970, 1, 1).AddMilliseconds(milliseconds).ToLocalTime();
		}
		return dateTime;
	}
	
	/// <summary>
	/// Tries the listed servers in random order over the daytime protocol and returns the first
	/// usable time, or DateTime.MinValue if none answers with one.
	/// </summary>
	private DateTime GetNISTDate()
	{
	  // Used as both the connect wait and the read timeout, so a slow server is dropped after
	  // about 300 ms per step.
	  var milisecondsTimeOut = 300;

	  var result = DateTime.MinValue;

	  var ntpServers = new[] {
		"nist1-pa.ustiming.org",
		"time-a.nist.gov",
		"time-b.nist.gov",
		"time-c.nist.gov",
		"time-d.nist.gov",
		"nist1.aol-va.symmetricom.com",
		"nist1.columbiacountyga.gov",
		"nist1-chi.ustiming.org",
		"nist.expertsmi.com",
		"nist.netservicesgroup.com",
		"wwv.nist.gov",
		"time.nist.gov"
	  };
	  var randomizedServers = new List<string>(ntpServers);

	  while (randomizedServers.Count > 0)
	  {
		// Drawing and then removing a random entry visits each server exactly once, in shuffled
		// order.
		var randomIndex = UnityEngine.Random.Range(0, randomizedServers.Count);
		var randomServer = randomizedServers[randomIndex];
		randomizedServers.RemoveAt(randomIndex);

		// Any exception, including the one thrown on a connect timeout, is swallowed by the empty
		// catch so the loop moves on to the next server.
		try
		{
		  var response = string.Empty;
		  //connect to time server
		  TcpClient client = new TcpClient();
		  // Port 13 is the daytime service, which sends one line of text and closes the
		  // connection, so ReadToEnd returns when the server hangs up.
		  IAsyncResult reqServer = client.BeginConnect(randomServer, 13, null, null);

		  //check if server timed out or succeeded
		  bool isRequestOk = reqServer.AsyncWaitHandle.WaitOne(TimeSpan.FromMilliseconds(milisecondsTimeOut));
		  client.Client.ReceiveTimeout = milisecondsTimeOut;

		  //if success, read the reply
		  if (isRequestOk)
		  {
			  client.GetStream().ReadTimeout = milisecondsTimeOut;
			response = new StreamReader(client.GetStream()).ReadToEnd();
			client.Close();
		  }
		  else //if fail close and continue
		  {
			client.Close();
			throw new Exception("Failed to connect.");
		  }

		  if (!string.IsNullOrEmpty(response))
		  {
			// Field 1 is read as year-month-day with a two-digit year, field 2 as
			// hour:minute:second, and field 5 must be "0" for the reply to be used.
			var info = response.Split(' ');
			if (info.Length >= 6)
			{
			  string atomicClockSync = info[5];

			  // A reply with any other value in this field is skipped, and the next server is
			  // tried.
			  if (atomicClockSync == "0")
			  {
				var date = info[1].Split('-');
				var time = info[2].Split(':');

				// The two-digit year is offset by 2000, and the result is returned without any
				// time zone conversion.
				result = new DateTime(
				  Convert.ToInt32(date[0]) + 2000,
				  Convert.ToInt32(date[1]),
				  Convert.ToInt32(date[2]),
				  Convert.ToInt32(time[0]),
				  Convert.ToInt32(time[1]),
				  Convert.ToInt32(time[2]));

				return result;
			  }
			}
		  }
		}
		catch
		{
		}
	  }
	  
	  return result;
	}
}
