/*
 * Turns a parsed YouTube video JSON response into a VideoInfo, reading only the first entry under
 * items. Values come from that entry's snippet, statistics and id sections. The category ID is
 * looked up by its string value in YT_CATEGORIES, counts are converted to 64-bit integers, the
 * video ID also forms the watch URL, and tags become the keyword list.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Web;
using System.Runtime.CompilerServices;
using HtmlAgilityPack;

using Flurl;
using Flurl.Http;
using Newtonsoft.Json;


namespace ElvaLix.API
{
    public partial class YouTuber
    {


		/// <summary>
		/// Expects at least one entry under items, because every field is read from index 0 and an
		/// empty array fails there.
		/// </summary>
		public VideoInfo GetVidInfoFromJson(dynamic vidjson)
		{
			VideoInfo vidObj = new VideoInfo();	

            // Extract category ID
            vidObj.Category = (YT_CATEGORIES[vidjson["items"][0]["snippet"]["categoryId"].ToString()]);
			
			// Extract channel id and title
			vidObj.ChannelID = (vidjson["items"][0]["snippet"]["channelId"].ToString());
			vidObj.ChannelTitle = (vidjson["items"][0]["snippet"]["channelTitle"].ToString());

			//Extract comment count
			vidObj.CommentCount = Convert.ToInt64( vidjson["items"][0]["statistics"]["commentCount"] );
			
			//Extract description
			vidObj.Description = (vidjson["items"][0]["snippet"]["description"].ToString());
			
            //Extracct num dislikes
            vidObj.NumDislikes = Convert.ToInt64( vidjson["items"][0]["statistics"]["dislikeCount"] );
			
			//Extract num likes
			vidObj.NumLikes = Convert.ToInt64( vidjson["items"][0]["statistics"]["likeCount"] );
			
			//Extract Published date/time
			vidObj.Published = Convert.ToDateTime( vidjson["items"][0]["snippet"]["publishedAt"] );
			
			//Extract thumbnail
			vidObj.Thumbnail = (vidjson["items"][0]["snippet"]["thumbnails"]["high"]["url"].ToString());

			//Extract title
			vidObj.Title = (vidjson["items"][0]["snippet"]["title"].ToString());
			
			//Extract URL
			vidObj.URL = "https://youtube.com?v=" + (vidjson["items"][0]["id"].ToString());
			
			//Extract vid id
			vidObj.VideoID = (vidjson["items"][0]["id"].ToString());
			
			//Extract view count
			vidObj.ViewCount = Convert.ToInt64( vidjson["items"][0]["statistics"]["viewCount"] );
			
			// Extract Keywords
			
			vidObj.Keywords = new List<string>();
			// Tags may be absent, so the loop runs only when the key exists; otherwise Keywords
			// stays an empty list rather than null.
			if( vidjson["items"][0]["snippet"]["tags"] != null )
			{
            foreach( var tag in vidjson["items"][0]["snippet"]["tags"] )
                vidObj.Keywords.Add( (string) tag );
			}

			return vidObj;

			
		}
	}
}
