/*
 * Plays scenes 0 to 8 for five seconds each, checking each stays loaded and logs no exception.
 */
using UnityEngine;
using Xunit;

public class SceneTests
{
    [Fact]
    public void EveryScenePlaysAFewSecondsWithNoLoggedException()
    {
        for (int scene = 0; scene <= 8; scene++)
        {
            Play.From(scene);
            Play.Wait(5);
            Assert.Equal(scene, Application.loadedLevel);
            Assert.Equal(0, Engine.exceptions);
        }
    }
}
