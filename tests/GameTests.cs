using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine's state is static, so every test stays in this one class.
public class GameTests
{
    readonly StringWriter output = new StringWriter();
    readonly BadAsteroid[] asteroids;

    public GameTests()
    {
        Console.SetOut(output);
        Game.Load();
        Game.Run(0.02f);
        asteroids = AsteroidManager.instance.badAsteroids;
    }

    static BadAsteroid Active() => AsteroidManager.instance.badAsteroids.First(a => a.timeGauge.enabled);

    [Fact]
    public void TurnsCountDownDrainTheGaugeAndPassInOrder()
    {
        var first = Active();
        int index = Array.IndexOf(asteroids, first);
        Assert.InRange(index, 0, 1);
        Game.Run(13.48f);
        Assert.Matches($"{first.name}'s Turn in 5...(.|\n)*{first.name} GO!!!", output.ToString());
        Assert.False(first.turnAnnouncementText.enabled);
        Assert.Equal(0.5f, first.timeGauge.fillAmount, 0.01f);
        Game.Run(7.6f);
        Assert.False(first.timeGauge.enabled || first.GetComponent<Collider2D>().enabled || first.boundingBox.GetComponent<SpriteRenderer>().enabled);
        Assert.Same(asteroids[index + 1], Active());
    }
}
