// The host's part: builds the scene in code, runs 0.02 s frames, feeds the mouse from standard input.
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// Game.Load only queues the "Main" scene, so nothing is built until the first frame of the first
// Game.Run.
Game.Load();
string line;
while ((line = System.Console.ReadLine()) != null)
{
    // Each line is seconds, mouse X and mouse Y, split on spaces; RemoveEmptyEntries lets repeated
    // spaces pass, but a line with fewer than three words throws at words[2].
    var words = line.Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
    Game.Run(float.Parse(words[0]), float.Parse(words[1]), float.Parse(words[2]));
}

public static class Game
{
    public static void Load()
    {
        // The builder must be registered before LoadScene, because Engine.Frame looks the pending
        // name up in scenes when it rebuilds.
        SceneManager.scenes["Main"] = Build;
        SceneManager.LoadScene("Main");
    }

    public static void Run(float seconds, float mouseX = 0, float mouseY = 0)
    {
        Input.mouseX = mouseX;
        Input.mouseY = mouseY;
        // Seconds round to the nearest whole number of 0.02 s frames: 0.14 gives 7.5 and so 7
        // frames, 0.009 gives 0.95 and so none; the mouse values stay set after the call returns.
        for (int i = 0; i < (int)(seconds / 0.02f + 0.5f); i++) Engine.Frame(0.02f);
    }

    static T Add<T>(string name, Transform parent = null) where T : Component, new()
    {
        var o = new GameObject(name);
        // Uses the implicit bool conversion, so a null parent leaves the object at the root.
        if (parent) o.transform.SetParent(parent);
        return o.AddComponent<T>();
    }

    static void Build()
    {
        Add<Camera>("Main Camera").transform.position = new Vector3(0, 0, -10);
        Add<ParticleSystem>("DestroyEffect").gameObject.AddComponent<DestroyEffect>();
        // The ammo template stays inactive so it takes no part in frames; NameToLayer gives "Ammo"
        // a layer index on first use.
        var ammo = new GameObject("Ammo") { tag = "Ammo", layer = LayerMask.NameToLayer("Ammo") };
        ammo.transform.localScale = Vector3.one * 0.2f;
        ammo.AddComponent<Rigidbody2D>();
        ammo.AddComponent<Collider2D>();
        ammo.AddComponent<SpriteRenderer>();
        ammo.AddComponent<Ammo>();
        ammo.SetActive(false);

        var manager = Add<AsteroidManager>("AsteroidManager");
        // Starts disabled, so the stub Text prints nothing when it is set until it is enabled.
        manager.announcementText = Add<Text>("Victory");
        manager.announcementText.enabled = false;
        manager.badAsteroids = new BadAsteroid[3];
        // All three asteroids share this one turn text.
        var turnText = Add<Text>("Announcement");
        string[] names = { "Red", "Green", "Blue" };
        for (int i = 0; i < 3; i++)
        {
            var field = new GameObject(names[i] + " Field").transform;
            // Fields sit at x = -5, 0 and 5.
            field.position = new Vector3(i * 5 - 5, 0, 0);
            var a = manager.badAsteroids[i] = Add<BadAsteroid>(names[i], field);
            a.gameObject.AddComponent<Rigidbody2D>();
            a.gameObject.AddComponent<Collider2D>();
            a.boundingBox = Add<SpriteRenderer>(names[i] + " Box", field).transform;
            a.scoreText = Add<Text>(names[i] + " Score");
            a.turnAnnouncementText = turnText;
            a.timeGauge = Add<Image>(names[i] + " Gauge");

            // The line of fire passes 1.5 right of the asteroid's start, within its reach of 2.5.
            var spawner = Add<AmmoSpawner>(names[i] + " Spawner");
            spawner.prefab = new[] { ammo };
            spawner.transform.position = field.position + new Vector3(1.5f, -4.5f, 0);
            var target = Add<TargetEnemy>(names[i] + " Target");
            // Targets are worth 10, 20 and 30 points for Red, Green and Blue.
            target.score = 10 * (i + 1);
            target.transform.position = field.position + new Vector3(1.5f, 2.5f, 0);
            // The target has a collider but no Rigidbody2D, so the stub never moves it.
            target.gameObject.AddComponent<Collider2D>();
        }

        var crafts = Add<SpaceCraftManager>("SpaceCraftManager").transform;
        Add<Animator>("SpaceCraft 1", crafts);
        Add<Animator>("SpaceCraft 2", crafts);
        Add<Billboard>("Billboard");
    }
}
