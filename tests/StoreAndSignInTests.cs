/*
 * Tests for the remove-ads purchase, signing in through the GAME_PLAYER variable, and the layout
 * of encrypted tokens. They check whether the purchase succeeds or is refused, the saved NoAds
 * pref, and how many ads five level loads show.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class StoreAndSignInTests : Play
{
	void PlayLevelLoads(int loads)
	{
		// Loads the Level scene the given number of times on level 1x1. Five loads show one ad
		// when ads are not removed.
		Levels.currentLevelName = "1x1";
		for (int i = 0; i < loads; i++)
			Load("Level");
	}

	[Fact]
	public void RemoveAdsIsRefusedAndTheAdsGoOn()
	{
		PlayerPrefs.SetInt("noMoreRateUs", 1);
		Load("Menu", 0.5f);
		Click("REMOVE ADS");
		Assert.Equal(0, PlayerPrefs.GetInt("NoAds", 0));
		Assert.True(Shows("\"REMOVE ADS\""));
		PlayLevelLoads(5);
		Assert.Equal(1, UnityEngine.Advertisements.Advertisement.shown);
	}

	[Fact]
	public void PaidRemoveAdsHidesTheButtonAndStopsTheAds()
	{
		PlayerPrefs.SetInt("noMoreRateUs", 1);
		Load("Menu", 0.5f);
		// Makes the purchase answer paid. The finally block turns this off again, even if the
		// click fails, so other tests see refusals.
		UnityPurchasing.AnswerPaidInTest(true);
		try
		{
			Click("REMOVE ADS");
		}
		finally
		{
			UnityPurchasing.AnswerPaidInTest(false);
		}
		Assert.Equal(1, PlayerPrefs.GetInt("NoAds", 0));
		Load("Menu", 0.5f);
		Assert.False(Shows("\"REMOVE ADS\""));
		PlayLevelLoads(5);
		Assert.Equal(0, UnityEngine.Advertisements.Advertisement.shown);
	}

	[Fact]
	public void SignedInPlayerLogsInAndOut()
	{
		Environment.SetEnvironmentVariable("GAME_PLAYER", "alice");
		Load("options");
		Click("LOGIN");
		Assert.True(Shows("\"LOGOUT\""));
		Assert.True(MyGPG.ok);
		Assert.Equal("alice", MyGPG.id);
		// A match arrives, as the platform reports it.
		MyGPG.OnGotMatch(null, false);
		Engine.Frame();
		Assert.True(Shows("matchButton"));
		Click("LOGOUT");
		Assert.True(Shows("\"LOGIN\""));
		Assert.False(MyGPG.ok);
		Assert.False(Shows("matchButton"));
	}

	[Fact]
	public void WithoutAPlayerSignInFails()
	{
		Load("options");
		Click("LOGIN");
		Assert.True(Shows("\"LOGIN\""));
		Assert.False(MyGPG.ok);
		Click("backButton");
		Assert.Equal("Menu", Application.loadedLevelName);
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void EncryptedTokenDecryptsWithTheSameKey()
	{
		// Output is base64 of a 16-byte IV followed by AES-CBC ciphertext under Encryptation.key.
		// A fresh IV each time is why two encryptions of the same text differ.
		string sent = Encryptation.Encrypt("idtoken-alice");
		Assert.NotEqual("idtoken-alice", sent);
		Assert.NotEqual(sent, Encryptation.Encrypt("idtoken-alice"));
		byte[] all = Convert.FromBase64String(sent);
		using (Aes aes = Aes.Create())
		{
			aes.Key = Encryptation.key;
			byte[] plain = aes.DecryptCbc(all.AsSpan(16).ToArray(), all.AsSpan(0, 16).ToArray());
			Assert.Equal("idtoken-alice", Encoding.UTF8.GetString(plain));
		}
	}
}
