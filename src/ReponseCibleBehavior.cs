/*
 * Answer button that recolours its Button's ColorBlock. The normal and selected states set it
 * straight to white. The valid and invalid states fade from white to colours taken from
 * MimeVex.Settings over AnimDurationOnQuestion, using an EffectsPro component that Start finds or
 * adds.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

    public class ReponseCibleBehavior : ReponseBaseBehavior
    {
        private EffectsPro mEffect = null;

        // Use this for initialization
        void Start()
        {
            mEffect = GetComponent<EffectsPro>();
            if (mEffect == null)
                mEffect = gameObject.AddComponent<EffectsPro>();
        }

        // Update is called once per frame
        void Update()
        {

        }

        public override void SetNormalColorState()
        {
            ColorBlock colors = GetComponent<Button>().colors;
            // Lerp with t = 0 returns the first colour, so this is plain white. Pressed and
            // highlighted copy it, so hover and press show no tint.
            colors.normalColor = Color.Lerp(Color.white, Color.red, 0f);
            colors.pressedColor = colors.normalColor;
            colors.highlightedColor = colors.normalColor;

            GetComponent<Button>().colors = colors;
        }

        /// <summary>
        /// Identical to the normal state, so a selected answer looks the same as an unselected one.
        /// </summary>
        public override void SetSelectedColorState()
        {
            ColorBlock colors = GetComponent<Button>().colors;
            colors.normalColor = Color.Lerp(Color.white, Color.red, 0f);
            colors.pressedColor = colors.normalColor;
            colors.highlightedColor = colors.normalColor;

            GetComponent<Button>().colors = colors;
        }

        public override void SetValidColorState()
        {
            // mEffect is only set in Start, so this needs Start to have run. Each Normal frame
            // lerps by progress; for example, progress 0.5 gives the colour halfway from white.
            // The End frame changes nothing, so the last Normal frame's colour remains.
            mEffect.StartEffect(eEffectType.JustCount, MimeVex.Settings.AnimDurationOnQuestion, EffectBase.eAmortissement.SmoothOut, (float progress, float value, float previousProgress, EffectBase.eFrameType type) =>
            {
                if (type == EffectBase.eFrameType.Normal)
                {
                    ColorBlock colors = GetComponent<Button>().colors;
                    colors.normalColor = Color.Lerp(Color.white, MimeVex.Settings.ColorForRightOnQuestion, progress);
                    colors.pressedColor = colors.normalColor;
                    colors.highlightedColor = colors.normalColor;

                    GetComponent<Button>().colors = colors;
                }
                return true;
            });
        }
				
        public override void SetUnValidColorState()
        {
            // Mirrors SetValidColorState, using the wrong-answer colour.
            mEffect.StartEffect(eEffectType.JustCount, MimeVex.Settings.AnimDurationOnQuestion, EffectBase.eAmortissement.SmoothOut, (float progress, float value, float previousProgress, EffectBase.eFrameType type) =>
            {
                if (type == EffectBase.eFrameType.Normal)
                {
                    ColorBlock colors = GetComponent<Button>().colors;
                    colors.normalColor = Color.Lerp(Color.white, MimeVex.Settings.ColorForWrongOnQuestion, progress);
                    colors.pressedColor = colors.normalColor;
                    colors.highlightedColor = colors.normalColor;

                    GetComponent<Button>().colors = colors;
                }
                return true;
            });
        }
    }
