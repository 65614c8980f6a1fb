/*
 * Checks how an EffectsPro cross fade moves a renderer material's _Power value over time, through
 * the callback that StartEffect calls each frame. Each test steps frames with TestEnv.FramesUntil
 * until the callback has seen its end frame.
 */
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
        // ended stays -1 until the End frame; max keeps the highest value that any other frame
        // reports.
        float start = Time.time, ended = -1, max = 0;
        go.AddComponent<EffectsPro>().StartEffect(eEffectType.CrossFadeAB, 0.5f, 2f, EffectBase.eAmortissement.Linear,
            (p, v, pp, f) => { if (f == EffectBase.eFrameType.End) ended = Time.time - start; else max = System.Math.Max(max, v); return true; });
        TestEnv.FramesUntil(() => ended >= 0);
        // Starting from power 0.5 after a 0.5 s wait, half of the 2 s fade is left, so the end
        // comes near 0.5 + 1 = 1.5 s.
        Assert.InRange(ended, 1.4f, 1.9f);
        // The power goes from where it was up to 1, no further.
        Assert.InRange(max, 0.5f, 1f);
    }

    [Fact]
    public void ACrossFadeOutFromFullPowerStartsNearFullAndEndsAtZero()
    {
        Loop.Frame();
        var go = new GameObject("fadeOut");
        var mat = go.AddComponent<Renderer>().sharedMaterial;
        mat.SetFloat("_Power", 1f);
        float first = -1;
        bool ended = false;
        go.AddComponent<EffectsPro>().StartEffect(eEffectType.CrossFadeBA, 0f, 2f, EffectBase.eAmortissement.Linear,
            (p, v, pp, f) => { if (f == EffectBase.eFrameType.First) first = v; if (f == EffectBase.eFrameType.End) ended = true; return true; });
        TestEnv.FramesUntil(() => ended);
        // Fading from full power, the first frame reports a value close to 1, and the material is
        // left at exactly 0.
        Assert.InRange(first, 0.8f, 1f);
        Assert.Equal(0f, mat.GetFloat("_Power"));
    }
}
