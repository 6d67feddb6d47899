/*
 * Drives ShenShiZhiTaLevel through Host's simulated frames: one tick places it 200 units below its
 * anchor, and MoveOver then fades its label by 0.2 per step until the object is destroyed.
 */
using UnityEngine;
using Xunit;

public class EngineTests
{
    public EngineTests()
    {
        Host.Reset();
    }

    [Fact]
    public void TowerLevelStartsBelowItsAnchorThenFadesOutAndIsDestroyed()
    {
        GameObject go = new GameObject("level");
        ShenShiZhiTaLevel level = go.AddComponent<ShenShiZhiTaLevel>();
        level.Anchor.localPosition = new Vector3(0, 300, 0);
        Host.Tick(0.033f);
        Assert.Equal(new Vector3(0, 100, 0), go.transform.localPosition);

        level._Label.alpha = 1f;
        level.MoveOver();
        Assert.Equal(0.8f, level._Label.alpha, 3);
        Host.Tick(0.033f);
        Assert.Equal(0.6f, level._Label.alpha, 3);
        Assert.True(go != null);
        // By the fourth of these ticks the still-held reference compares equal to null, as Unity's
        // destroyed objects do.
        for (int i = 0; i < 4; i++) Host.Tick(0.033f);
        Assert.True(go == null);
        Assert.Null(GameObject.Find("level"));
    }
}
