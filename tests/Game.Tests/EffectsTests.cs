using UnityEngine;
using Xunit;

public class EffectsTests
{
    [Fact]
    public void ACrossFadeFromHalfWayWaitsThenTakesHalfItsDuration()
    {
        Loop.Frame(); // the frame time counts from the last frame, which an earlier test may have run long ago
        var go = new GameObject("fade");
        go.AddComponent<Renderer>().sharedMaterial.SetFloat("_Power", 0.5f);
        float start = Time.time, ended = -1;
        go.AddComponent<EffectsPro>().StartEffect(eEffectType.CrossFadeAB, 0.5f, 2f, EffectBase.eAmortissement.Linear,
            (p, v, pp, f) => { if (f == EffectBase.eFrameType.End) ended = Time.time - start; return true; });
        TestEnv.FramesUntil(() => ended >= 0);
        Assert.InRange(ended, 1.4f, 1.9f);
    }
}
