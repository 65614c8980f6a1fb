/**
 * @brief Enum that just contains 6 kind of effects which can be elligible to a transition action.
 */
public enum eEffectType {
    /// <summary>
    /// Two non-visual kinds followed by the four fade variants.
    /// </summary>
    JustCount, JustProcess,
     FadeIn, FadeOut, CrossFadeAB, CrossFadeBA,
}
