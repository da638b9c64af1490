/*
 * Plays the game through Host's text commands and checks the printed screens. The tests cover the
 * menu, waves, the enemy path, building, the turret menu, combat, results, the camera and hover
 * colour. Play restarts at the menu, presses Start and returns only the screen after its last
 * line. A test can then call Host.Run to keep going in the same game. Host and the engine keep
 * their state in static fields, which is why the assembly turns off parallel runs.
 */
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class JobTests
{
    static string Play(params string[] lines)
    {
        Host.Start();
        // The seed is the screen after Start, so Play() with no lines returns the first game
        // frame.
        return lines.Aggregate(Host.Run("press Start"), (screen, line) => Host.Run(line));
    }

    [Fact]
    public void MenuStartsAndExits()
    {
        Assert.Contains("\"￥1000\"", Play());
        Host.Start();
        Assert.Equal("quit", Host.Run("press Exit"));
    }

    [Fact]
    public void WavesComeAndTheLastClearedWins()
    {
        Assert.Contains("Enemy(Clone) (-24, 0, 6)", Play());
        // Builds standard turrets on Tile1 and Tile3, then waits 25 seconds for the win text.
        Assert.Contains("胜  利", Play("press Standard", "click -4 0", "click 4 0", "wait 25"));
    }

    [Fact]
    public void EnemyWalksThePathAndFailsAtItsEnd()
    {
        // (12, 0, 9.8) is 39.8 units along the path: 12 to Waypoint0, 24 to Waypoint1 and 3.8
        // toward Waypoint2.
        Assert.Contains("Enemy(Clone) (12, 0, 9.8)", Play("wait 10"));
        Assert.Contains("失  败", Host.Run("wait 4"));
        Assert.DoesNotContain("Enemy(Clone)", Host.Run("wait 20"));
    }

    [Fact]
    public void ChosenTurretIsBuiltUntilTheMoneyIsSpent()
    {
        // Standard costs 250, so four tiles spend the 1000 and the fifth click, at x 8, builds
        // nothing.
        var screen = Play("press Standard", "click -8 0", "click -4 0", "click 0 0", "click 4 0", "click 8 0");
        Assert.Contains("BuildEffect(Clone) (4, 0, 0)", screen);
        Assert.Contains("\"￥0\" flash", screen);
        Assert.DoesNotContain("(Clone) (8, 0, 0)", screen);
    }

    [Fact]
    public void NoTurretChosenOrPointerOverUiBuildsNothing()
    {
        Assert.DoesNotContain("(Clone) (0, 0, 0)", Play("click 0 0"));
        // The ui word marks the pointer as over UI, which must block building.
        Assert.DoesNotContain("(Clone) (0, 0, 0)", Play("press Laser", "click 0 0 ui"));
    }

    [Fact]
    public void TurretMenuUpgradesOnceRemovesAndCancels()
    {
        // No tag after the position means the menu is shown. Clicking the same turret again hides
        // it.
        Assert.Contains("TurretMenu (-4, 5, 0)\n", Play("press Standard", "click -4 0", "click -4 0"));
        Assert.Contains("TurretMenu (-4, 5, 0) hidden", Host.Run("click -4 0"));
        Host.Run("click -4 0");
        Host.Run("click 0 0");
        Assert.Contains("StandardTurretUp(Clone) (-4, 0, 0)", Host.Run("press Upgrade"));
        Assert.Contains("Upgrade (-4, 5, 0) greyed", Host.Run("click -4 0"));
        Assert.Contains("\"￥300\"", Host.Run("press Destroy"));
        Assert.Contains("StandardTurret(Clone) (-4, 0, 0)", Host.Run("click -4 0"));
        var screen = Play("press Laser", "click 0 0", "click 0 0", "press Cancel", "click 0 0", "press Destroy");
        Assert.Contains("TurretMenu (0, 5, 0) hidden", screen);
        Assert.DoesNotContain("LaserBeam(", screen);
    }

    [Fact]
    public void TurretsHurtAndKillEnemiesWithBulletsAndTheLaser()
    {
        Play("press Standard", "click -8 0", "press Laser", "click 8 0");
        // Three hundred one-frame lines cover 15 seconds. Joining every screen catches states that
        // last only a few frames.
        var screens = string.Concat(Enumerable.Range(0, 300).Select(i => Host.Run("wait 0.05")));
        // (8, 1, 1) is the BulletPos of the laser turret built at (8, 0, 0): 1 up and 1 ahead.
        Assert.Contains("beam (8, 1, 1) -> ", screens);
        Assert.Contains("Bullet(Clone)", screens);
        Assert.Contains("hp 0.5", screens);
        Assert.Contains(") playing", screens);
        Assert.DoesNotContain(" beam ", Host.Run("wait 10"));
    }

    [Fact]
    public void ResultScreenRetriesAndGoesToTheMenu()
    {
        var screen = Play("wait 14", "press Standard", "click 0 0", "press Retry");
        Assert.Contains("\"￥1000\"", screen);
        Assert.DoesNotContain("StandardTurret", screen);
        Host.Run("wait 14");
        Assert.Contains("MainScene", Host.Run("press Menu"));
    }

    [Fact]
    public void CameraMovesAndChangesTheTileHit()
    {
        // Each key line runs one frame. The axes are zeroed afterwards so the camera stops before
        // the click.
        var screen = Play("key Horizontal 1", "key Mouse ScrollWheel -1", "key Horizontal 0", "key Mouse ScrollWheel 0", "press Standard", "click 0 0");
        Assert.Contains("Camera (8, 10, 0)", screen);
        // With the camera at (8, 10, 0), "click 0 0" casts straight down from x 8 onto Tile4.
        Assert.Contains("StandardTurret(Clone) (8, 0, 0)", screen);
    }

    [Fact]
    public void OnlyAnEmptyTileUnderThePointerTurnsRed()
    {
        Assert.Contains("Tile0 (-8, 0, 0) red", Play("hover -8 0"));
        Assert.Contains("Tile0 (-8, 0, 0) white", Host.Run("hover -4 0"));
        Assert.DoesNotContain("red", Play("press Standard", "click 0 0", "hover 4 0 ui", "hover 0 0"));
    }

    [Fact]
    public void DeadEnemyTakesNoSecondHitAndCountsOnce()
    {
        Play();
        var enemy = UnityEngine.Object.FindObjectsOfType<EnemyController>().Single();
        // Enemy hp is 40, so the first hit kills. The second hit must not count the death again.
        enemy.MakeDamage(40);
        enemy.MakeDamage(40);
        Assert.Equal(1, EnemyManager.enemyCount);
    }

    [Fact]
    public void ToggleDeselectChangesNothing()
    {
        Play("press Standard");
        // A false from the Laser toggle must leave Standard chosen, as the build at 0 0 shows.
        UnityEngine.Object.FindObjectsOfType<TurretBuild>().Single().OnSelectLaser(false);
        Assert.Contains("StandardTurret(Clone)", Host.Run("click 0 0"));
    }
}
