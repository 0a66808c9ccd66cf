/*
 * Wraps a YouTube live broadcast with its video's tags and category and the ingestion type of its
 * bound stream. Each of the two API calls runs through watchApiCall, timed only when LogApiTimes
 * is set. Failures are logged, not thrown, and the fields they would fill stay null.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using GoogleServicesAPI.YouTube;
using Google.Apis.YouTube.v3.Data;
using BriviRa.Quamelix.AddinFramework;

namespace YouTubeLive
{
 // Stores separately the Broadcast, Tags and Category
 public class BroadcastObject
 {
  public LiveBroadcast Broadcast = null;
  public string Tags = null;
  public string Category = null;
  public string IngestionType;
  
  public BroadcastObject(LiveBroadcast broadcast, YouTubeClient client)
  {
   Broadcast = broadcast;
   Video vid = null;
   Exception ex = null;
   try
   {
    var exPrev = client.LastException;
    
    oAuthYouTubeLive.watchApiCall(oAuthYouTubeLive.LogApiTimes ? (new Stopwatch()) : null,
               "GetVideo",
               () => { vid = client.GetVideo(Broadcast.Id); });
    
    // A failure may show only as the client replacing LastException rather than as a throw, so a
    // changed reference also counts as an error.
    if (exPrev != client.LastException)
     ex = client.LastException;
   }
   catch (Exception e) { ex = e; }
   if (ex != null)
    Utils.LogException(ex, "YouTubeClient.GetVideo failed", "", "");
   
   VideoSnippet snippet = null;
   if (vid != null)
   {
    if ((snippet = vid.Snippet) != null)
    {
     var tags = snippet.Tags;
     // Tags become one comma-separated string, so ["live","music"] turns into "live,music"; no tag
     // list leaves Tags null.
     Tags = (
      tags == null ?
      null :
      string.Join(",", tags.ToArray()));
     Category = snippet.CategoryId;
    }
   }
   
   IEnumerable<LiveStream> liveStreams = null;
   try
   {
    var exPrev = client.LastException;
    
    oAuthYouTubeLive.watchApiCall(oAuthYouTubeLive.LogApiTimes ? (new Stopwatch()) : null,
               "GetLiveStream",
               () => { var liveStreamId = broadcast.ContentDetails.BoundStreamId;
					liveStreams = client.GetLiveStreams(new string[] {liveStreamId}); });
    
    if (exPrev != client.LastException)
     ex = client.LastException;
   }
   catch (Exception e) { ex = e; }
   if (ex != null)
    Utils.LogException(ex, "YouTubeClient.GetVideo failed", "", "");
    
  
    if (liveStreams != null)
    {
		// A single bound stream id is requested, so only the first result is read; an empty result
		// leaves IngestionType null.
		var res = liveStreams.ElementAtOrDefault(0);
		if (res != null)
		{
			IngestionType = res.Cdn.IngestionType;
		}
    }
	
  }
 };
}
