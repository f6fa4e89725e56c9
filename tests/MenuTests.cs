using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests : Play
{
	[Fact]
	public void SplashFadesAndOpensTheMenu()
	{
		Load("Splash", 1);
		Assert.Contains("texture splashScreen 200 125 400 250", Engine.screen);
		Engine.Run(0.9f);
		Assert.Contains(Engine.screen, l => l.StartsWith("texture splashScreen") && l.Contains(" a=0.5"));
		Engine.Run(0.15f);
		Assert.Equal("Menu", Application.loadedLevelName);
	}
}
