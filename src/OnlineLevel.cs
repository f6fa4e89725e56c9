using System;
using UnityEngine;

/// <summary>
/// A level on the server, as the level list and the match screen show it.
/// </summary>
[Serializable]
public class OnlineLevel
{
	public string levelName = string.Empty;
	public int id;
	public string description = string.Empty;
	public string author = string.Empty;
	public string url = string.Empty;
	public string imageUrl = string.Empty;
	public int rating;
	public int liked;
	public float bestTime;
	public int finished;
	[NonSerialized]
	public Texture image;

	public OnlineLevel()
	{
	}

	public OnlineLevel(string levelName, int id, string description, string author, string url, string imageUrl, int rating, int liked, float bestTime, int finished)
	{
		this.levelName = levelName;
		this.id = id;
		this.description = description;
		this.author = author;
		this.url = url;
		this.imageUrl = imageUrl;
		this.rating = rating;
		this.liked = liked;
		this.bestTime = bestTime;
		this.finished = finished;
	}

	// Loads the image once, the first time it is asked for.
	public virtual void urlToImage()
	{
		if (image || imageUrl == string.Empty)
			return;
		image = new WWW(imageUrl).texture;
	}
}
