/*
 * Checks that the screen-change message rescales an ExpController from its anchors and that a
 * destroyed controller no longer reacts to it. The constructor resets Host, and xUnit builds one
 * instance per fact, so each fact starts from a fresh host.
 */
using AFEngine;
using UnityEngine;
using Xunit;

public class MsgDispatchTests
{
    public MsgDispatchTests()
    {
        Host.Reset();
    }

    [Fact]
    public void ScreenChangeMessageRescalesTheExperienceBar()
    {
        ExpController exp = new GameObject("exp").AddComponent<ExpController>();
        exp.leftAnchor.localPosition = new Vector3(-320, 0, 0);
        exp.rightAnchor.localPosition = new Vector3(320, 0, 0);
        // With anchors at -320 and 320 the message sets x scale to 0.5.
        MsgDispatch.SendMsg(ActionDef.MainUIScreenChange);
        Assert.Equal(0.5f, exp.transform.localScale.x, 3);

        Transform bar = exp.transform;
        // After destroying the controller, a reset scale of 1 must survive the same message.
        Object.DestroyImmediate(exp.gameObject);
        bar.localScale = Vector3.one;
        MsgDispatch.SendMsg(ActionDef.MainUIScreenChange);
        Assert.Equal(1f, bar.localScale.x, 3);
    }
}
