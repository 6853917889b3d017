/*
 * Each test loads a scene through the Play helpers, steps the engine with Play.Wait or
 * Engine.Step, and asserts on the objects that result. The scene-5 tests cover the boss fight
 * (intro, flame, bullets, death and exit) and the breakable boxes, the scene-8 tests cover the
 * survival waves, and the last test covers a scrolling conveyor texture in scene 1. The boss's
 * state is read by reflection from its private field, so renaming that field breaks these tests.
 * Loops that wait for a state set Random.seed first and cap their step count, so a run that never
 * gets there still ends and then fails its assert.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>Boss fight, breakables, survival waves and UV scrolling.</summary>
public class BossTests
{
    private static TRexBot Boss { get { return Play.Find("TRex").GetComponent<TRexBot>(); } }
    /// <summary>
    /// Reads the private instance field named state and compares it through ToString. If that field
    /// is renamed, GetField returns null and GetValue throws.
    /// </summary>
    private static string State(TRexBot boss) { return typeof(TRexBot).GetField("state", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(boss).ToString(); }

    /// <summary>Scene 5 with the player walked into BossStart.</summary>
    private static void StartFight()
    {
        Play.ToControl(5);
        Play.Teleport(545, -7.3f, 0);
    }

    [Fact]
    public void IntroPlaysOnceThenTheBossFightsWithItsBarBossMusicAndBullets()
    {
        StartFight();
        // Walking into BossStart removes it and takes control away for the intro, and the 15.2 s
        // wait is long enough for the intro to end.
        Assert.Null(Play.Find("BossStart"));
        Assert.False(PlayerMove.instance.canControl);
        Play.Wait(15.2f);
        Assert.True(PlayerMove.instance.canControl);
        Assert.Equal(new Vector3(559.5f, -7.7f, -1), Boss.transform.position);
        Assert.NotNull(Play.Find("FireSpray"));
        Assert.NotNull(Play.Drawn("elifeBar"));
        Assert.NotNull(Play.Find("Triangle 0"));

        // A second walk to the same spot must not replay the intro, so control stays with the
        // player.
        Play.Teleport(545, -7.3f, 0);
        Play.Wait(5);
        Assert.True(PlayerMove.instance.canControl);
        Assert.Equal("boss", MusicController.instance.audioSource.clip.name);
        Assert.Equal("SHOOTING", State(Boss));
        PlayerMove.instance.Deactivate();
        Play.Player.transform.position = new Vector3(549, -4.2f, 0.6f);
        Play.Wait(1);
        int health = Play.Player.GetComponent<Health>().currentHealth;
        // Health starts at 10, as the flame test shows; the bullets must have hit, and each hit
        // leaves an even value, such as 8 or 6.
        Assert.True(health < 10 && health % 2 == 0, "health " + health);
        Assert.True(Engine.allObjects.Count(g => g.name == "VulcanImpact") > 1);
    }

    [Fact]
    public void FlameHurtsOnlyInFrontAndAfterAJumpTheBossWaitsForOneMove()
    {
        StartFight();
        Play.Wait(15.2f);
        TRexBot boss = Boss;
        Health player = Play.Player.GetComponent<Health>();
        PlayerMove.instance.Deactivate();
        // A 90° turn about y points the boss's forward along +x. With the boss at x 559.5, the
        // player at 556 is behind it and takes no damage, and at 563 is in front and is hurt.
        boss.transform.rotation = Quaternion.Euler(0, 90, 0);
        Play.Player.transform.position = new Vector3(556, -7.3f, -1);
        Play.Wait(0.2f);
        Assert.Equal(10, player.currentHealth);
        Play.Player.transform.position = new Vector3(563, -7.3f, -1);
        Play.Wait(0.2f);
        Assert.True(player.currentHealth < 10);

        Random.seed = 3;
        // The 3000-step cap ends the loop even if JUMP never comes. Half a second after the jump
        // the boss must be back in IDLE.
        for (int i = 0; i < 3000 && State(boss) != "JUMP"; i++) Engine.Step();
        Play.Wait(0.5f);
        Assert.Equal("IDLE", State(boss));
    }

    [Fact]
    public void ShotDownTheBossOpensTheWayToTheExit()
    {
        StartFight();
        Play.Wait(15.5f);
        Health health = Boss.health;
        Input.SetButton("Shoot", true);
        // Holds Shoot for at most 1800 steps or until the boss's health reaches 0. The extra step
        // lets the death take effect before the asserts.
        for (int i = 0; i < 1800 && health.currentHealth > 0; i++) Engine.Step();
        Input.SetButton("Shoot", false);
        Engine.Step();
        Assert.False(Boss.enabled);
        Assert.Null(Play.Drawn("elifeBar"));
        Assert.False(PlayerMove.instance.canControl);
        Play.Wait(6);
        Assert.True(PlayerMove.instance.canControl);
        // The last argument is a precision in decimal places, so any z angle that rounds to 270.0
        // passes.
        Assert.Equal(270, Play.Find("Barrier").transform.eulerAngles.z, 1);
        Play.Teleport(584, -7.3f, 0);
        Play.Wait(7);
        Assert.Equal(6, Application.loadedLevel);
    }

    [Fact]
    public void BossDiesFromEveryActiveState()
    {
        // StartFight reloads scene 5 on each pass, so every state begins from a fresh fight.
        foreach (string state in new[] { "FIREFLAMING", "SHOOTING", "COMBAT_IDLE", "JUMP" })
        {
            StartFight();
            Random.seed = 3;
            TRexBot boss = Boss;
            for (int i = 0; i < 3000 && State(boss) != state; i++) Engine.Step();
            boss.health.currentHealth = 0;
            Engine.Step();
            Assert.Equal("DEAD", State(boss));
        }
    }

    [Fact]
    public void BoxesBreakIntoTrianglesInSlowMotionOrIntoTheirPieces()
    {
        Play.ToControl(5);
        Transform wall = Engine.allObjects.First(g => g.name == "WoodBoxesWall").transform;
        wall.gameObject.SetActive(true);
        GameObject meshBox = wall.GetChild(0).gameObject, piecesBox = wall.GetChild(1).gameObject;
        Engine.Step();
        meshBox.GetComponent<SplitMeshIntoTriangles>().Explode();
        piecesBox.GetComponent<SplitMeshIntoTriangles>().Explode();
        Assert.False(piecesBox.renderer.enabled || piecesBox.collider.enabled);
        Assert.Equal(piecesBox.transform.position, Play.Find("Plank").transform.position);
        Assert.Equal(piecesBox.transform.position, Play.Find("Board").transform.position);

        GameObject[] triangles = Engine.allObjects.Where(g => g.name.StartsWith("Triangle ")).ToArray();
        // In slow motion the time scale stays at 0.2 until the pieces have flown apart, and then
        // returns to 1. The triangles are gone last, after the mesh box.
        Assert.Equal(12, triangles.Length);
        Assert.Equal(0.2f, Time.timeScale);
        Play.Wait(0.9f);
        Assert.True(piecesBox.audio.isPlaying);
        Play.Wait(2.6f);
        Assert.Equal(0.2f, Time.timeScale);
        Assert.True(triangles.All(t => Vector3.Distance(t.transform.position, meshBox.transform.position) > 0.3f));
        Play.Wait(1);
        Assert.Equal(1, Time.timeScale);
        Assert.False(meshBox);
        Play.Wait(3.3f);
        Assert.True(triangles.Any(t => t));
        Play.Wait(1.1f);
        Assert.False(triangles.Any(t => t));
        Assert.False(piecesBox);
    }

    private static Health[] Enemies()
    {
        return Engine.allObjects.Where(g => g.activeInHierarchy && g.tag == "Enemy").Select(g => g.GetComponent<Health>()).ToArray();
    }

    [Fact]
    public void SurvivalSpawnsSixRoundsAndAKillDropsThreeCoinsAndCountsDown()
    {
        Play.ToControl(8);
        Assert.Equal(12, Enemies().Length);
        Assert.True(Play.Shows("12 robots left"));
        Vector3[] spots = Engine.allObjects.Where(g => g.transform.parent && g.transform.parent.name.StartsWith("Spawn")).Select(g => g.transform.position).ToArray();
        // Each enemy must stand exactly on the position of an object whose parent's name starts
        // with Spawn.
        Assert.True(Enemies().All(e => spots.Contains(e.transform.position)));

        int coins = GameObject.FindGameObjectsWithTag("Coin").Length;
        Input.SetButton("Shoot", true);
        for (int i = 0; i < 300 && Enemies().Length == 12; i++) Engine.Step();
        Input.SetButton("Shoot", false);
        Engine.Step();
        Engine.Step();
        Assert.Equal(11, Enemies().Length);
        Assert.True(Play.Shows("11 robots left"));
        // A single kill lowers the count by one, updates the label and adds three Coin-tagged
        // objects.
        Assert.Equal(coins + 3, GameObject.FindGameObjectsWithTag("Coin").Length);
    }

    [Fact]
    public void ANewWaveOfThreeToElevenRoundsComesWhenNoneAreLeft()
    {
        Play.ToControl(8);
        foreach (Health enemy in Enemies()) enemy.currentHealth = 0;
        Play.Wait(0.2f);
        int count = Enemies().Length;
        // Each round brings two enemies, so three to eleven rounds give an even count from 6 to
        // 22. In the same way, the opening twelve are six rounds.
        Assert.True(count >= 6 && count <= 22 && count % 2 == 0, count + " enemies");
        Assert.True(Play.Shows(count + " robots left"));
    }

    [Fact]
    public void ScrollingTextureMovesByItsRateEveryFrame()
    {
        Play.From(1);
        Play.Wait(1);
        Material material = Play.Find("Conveyor").renderer.material;
        for (int i = 0; i < 3; i++)
        {
            float before = material.GetTextureOffset("_MainTex").x;
            Engine.Step();
            // The offset must grow by exactly that frame's deltaTime, to four decimal places,
            // which is a rate of 1 per second.
            Assert.Equal(before + Time.deltaTime, material.GetTextureOffset("_MainTex").x, 4);
        }
    }
}
