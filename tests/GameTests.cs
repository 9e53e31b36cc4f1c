/*
 * Each test gets a freshly built scene from the constructor, with console output captured so that
 * printed lines can be matched later. The tests drive time and mouse input only through Game.Run.
 * They then inspect component state reached through Engine.objects and AsteroidManager.instance.
 * The helpers Until, Steer and Projectile run frames until a condition holds, so a condition that
 * never holds surfaces as a failing assertion afterwards rather than as a hang.
 */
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
        // Console must be redirected before Game.Load so the first frame's printed lines are
        // captured.
        Console.SetOut(output);
        Game.Load();
        // One frame builds the scene and runs Awake and Start before instance is read.
        Game.Run(0.02f);
        asteroids = AsteroidManager.instance.badAsteroids;
    }

    /// <summary>
    /// Engine.objects includes inactive objects, so pooled ammo is found too.
    /// </summary>
    static T[] All<T>() => Engine.objects.Select(o => o.GetComponent<T>()).Where(c => c != null).ToArray();

    /// <summary>
    /// First throws if no asteroid's gauge is enabled.
    /// </summary>
    static BadAsteroid Active() => AsteroidManager.instance.badAsteroids.First(a => a.timeGauge.enabled);

    // Runs frames until done holds, for 40 s at most.
    static void Until(Func<bool> done)
    {
        // 2000 frames of 0.02 s make 40 s; the loop returns silently if done never holds.
        for (int i = 0; i < 2000 && !done(); i++) Game.Run(0.02f);
    }

    // Moves the active asteroid into its spawner's line of fire.
    static BadAsteroid Steer()
    {
        var a = Active();
        // 0.14 s is 7 frames with mouse X held at 1 and Y at 0.
        Game.Run(0.14f, 1, 0);
        return a;
    }

    static Ammo Projectile(Func<Ammo, bool> which)
    {
        Ammo found = null;
        // The assignment inside the lambda keeps the match that ended the loop.
        Until(() => (found = All<Ammo>().FirstOrDefault(m => m.tag == "Projectile" && which(m))) != null);
        return found;
    }

    [Fact]
    public void TurnsCountDownDrainTheGaugeAndPassInOrder()
    {
        var first = Active();
        int index = Array.IndexOf(asteroids, first);
        // Index 0 or 1 guarantees that asteroids[index + 1] exists below.
        Assert.InRange(index, 0, 1);
        Game.Run(13.48f);
        Assert.Matches($"{first.name}'s Turn in 5...(.|\n)*{first.name} GO!!!", output.ToString());
        Assert.False(first.turnAnnouncementText.enabled);
        Assert.Equal(0.5f, first.timeGauge.fillAmount, 0.01f);
        Game.Run(7.6f);
        Assert.False(first.timeGauge.enabled || first.GetComponent<Collider2D>().enabled || first.boundingBox.GetComponent<SpriteRenderer>().enabled);
        Assert.Same(asteroids[index + 1], Active());
    }

    [Fact]
    public void TheLaterTopScorerWinsAndTheSceneStartsAgain()
    {
        var manager = AsteroidManager.instance;
        asteroids[0].score = asteroids[2].score = 50;
        // Red and Blue tie at 50; the expected text names Blue, the later of the two.
        Game.Run(210.5f);
        Assert.Equal("Victory for Blue!\nScore: 50", manager.announcementText.text);
        Game.Run(5f);
        // A different instance shows that Engine.Frame cleared the objects and ran Build again.
        Assert.NotSame(manager, AsteroidManager.instance);
        Assert.All(AsteroidManager.instance.badAsteroids, a => Assert.Equal(0, a.score));
    }

    [Fact]
    public void OnlyTheActiveAsteroidFollowsTheMouseWithinItsField()
    {
        var a = Active();
        Game.Run(20f, 1, 1);
        // Local position is relative to the field, so (2.5, 2.5) is measured from the field's
        // centre.
        Assert.Equal(new Vector3(2.5f, 2.5f, 0), a.transform.localPosition);
        Assert.All(asteroids.Where(b => b != a), b => Assert.Equal(new Vector3(), b.transform.localPosition));
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Game.Run(1.1f, -0.1f, -0.1f);
        var end = a.transform.localPosition;
        Game.Run(2f, -1, -1);
        // The position reached after the short move must not change under 2 more seconds of input.
        Assert.Equal(end, a.transform.localPosition);
    }

    [Fact]
    public void SpawnersLaunchAmmoUpAndReuseThePool()
    {
        var spawners = All<AmmoSpawner>();
        Game.Run(2f);
        foreach (var s in spawners)
            Assert.Contains(All<Rigidbody2D>(), m => m.transform.position.x == s.transform.position.x && m.velocity.y is >= 1 and <= 5);

        var pooled = All<Ammo>().First(m => m.gameObject.activeSelf).transform;
        pooled.gameObject.SetActive(false);
        pooled.gameObject.layer = 0;
        pooled.tag = "Projectile";
        // Makes a live object look spent: inactive, on layer 0, tagged Projectile, with scale and
        // position at (0, 9, 0), so that every restored value can be checked.
        pooled.localScale = pooled.position = new Vector3(0, 9, 0);
        // At the front of the shared pool it should be the next object a spawner takes.
        AmmoSpawner.objects.Insert(0, pooled);
        Until(() => pooled.gameObject.activeSelf);
        // Spawners sit at y -4.5, so y below -4 shows it was relaunched from one of them.
        Assert.True(pooled.gameObject.activeSelf && pooled.position.y < -4 && pooled.tag == "Ammo" && pooled.gameObject.layer == LayerMask.NameToLayer("Ammo"));
        Assert.Contains(spawners, s => s.transform.position.x == pooled.position.x);
        // xunit's own Contains would compare transforms by their children.
        Assert.False(AmmoSpawner.objects.Contains(pooled));
        Assert.Equal(spawners[0].prefab[0].transform.localScale, pooled.localScale);
    }

    [Fact]
    public void AmmoTouchingTheActiveAsteroidBecomesItsProjectile()
    {
        var a = Steer();
        var hit = Projectile(m => true);
        Assert.Equal(LayerMask.NameToLayer("Projectile"), hit.gameObject.layer);
        Assert.Same(a, hit.badAsteroid);
        // Compared with the asteroid's screen y now, after the hit.
        Assert.Equal(Camera.main.WorldToScreenPoint(a.transform.position).y, hit.hitScreenY);
    }

    [Fact]
    public void ProjectilesShrinkAwayAndStrayAmmoLeavesTheView()
    {
        Steer();
        // Two may vanish in one frame; the effect plays where the last one was.
        var p = Projectile(m => !m.gameObject.activeSelf && m.transform.position.Equals(DestroyEffect.instance.transform.position));
        Assert.True(p.transform.localScale.x <= 0 && p.transform.position.y < 4);
        // The spent projectile must be back in the pool exactly once.
        Assert.Equal(1, AmmoSpawner.objects.Count(t => t == p.transform));
        Assert.Contains("DestroyEffect plays at", output.ToString());

        Until(() => AmmoSpawner.objects.Any(t => t.tag == "Ammo"));
        var stray = AmmoSpawner.objects.First(t => t.tag == "Ammo");
        // Stray ammo counts as gone only above y 5, past the top of the stub camera's view.
        Assert.True(stray.position.y > 5 && !stray.gameObject.activeSelf);
    }

    [Fact]
    public void ProjectilesScoreForTheirAsteroidButNotDuringTheCountdown()
    {
        var a = Steer();
        a.AddScore(10);
        // Points added during the countdown are dropped.
        Assert.Equal(0, a.score);
        // Targets are created in the same loop as the asteroids, so the indexes match.
        int points = All<TargetEnemy>()[Array.IndexOf(asteroids, a)].score;
        Until(() => a.score > 0);
        // Two projectiles may reach the target in one frame.
        Assert.True(a.score > 0 && a.score % points == 0);
        Assert.Equal($"{a.name}: {a.score:0000}", a.scoreText.text);
    }

    [Fact]
    public void ASpacecraftIsTriggeredWithinTwentySeconds()
    {
        Game.Run(20f);
        Assert.Matches("SpaceCraft [12] trigger Active", output.ToString());
    }

    [Fact]
    public void TheBillboardTakesTheCameraRotation()
    {
        Camera.main.transform.eulerAngles = new Vector3(10, 20, 30);
        Game.Run(0.02f);
        Assert.Equal(Camera.main.transform.eulerAngles, All<Billboard>()[0].transform.eulerAngles);
    }

    [Fact]
    public void ReusedAmmoBelongsToTheAsteroidThatHitsItNow()
    {
        var first = Steer();
        var p = Projectile(m => m.badAsteroid == first && m.gameObject.activeSelf);
        Until(() => !first.timeGauge.enabled);
        var second = Steer();
        Until(() => !second.turnAnnouncementText.enabled);
        int firstScore = first.score;
        // Just reused, it is put in the second asteroid's way.
        Until(() => p.gameObject.activeSelf && p.tag == "Ammo" && p.transform.position.y < -4.3f);
        p.transform.position = second.transform.position - new Vector3(0, 1, 0);
        Game.Run(3f);
        // An unchanged first score shows that the reused projectile now credits only the second
        // asteroid.
        Assert.Equal(firstScore, first.score);
        Assert.True(second.score > 0);
    }
}
