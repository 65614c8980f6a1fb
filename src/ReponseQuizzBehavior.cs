/*
 * Answer component for quiz items. Each colour state sets the colour of the index image and the
 * text, ShowCoupe toggles a "Coupe" marker, ActivButton enables or disables the Button, and
 * SetReponseIndex shows a letter. QuestionQuizz.AddReponse calls Reset on each new answer, which
 * hides the marker, restores normal colours and re-enables clicks.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

        public class ReponseQuizzBehavior : ReponseBaseBehavior
        {
            /// <summary>
            /// Set by QuestionQuizz.AddReponse; this component itself never reads it.
            /// </summary>
            public bool												isCorrect;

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

            public override void Reset()
            {
                ShowCoupe(false);
                SetNormalColorState();
                ActivButton(true);
            }

            /// <summary>
            /// Disabling the Button component stops clicks without hiding the item; QuestionQuizz
            /// uses it to freeze answers after validation.
            /// </summary>
            public void ActivButton(bool activ)
            {
                GetComponent<Button>().enabled = activ;
            }

            public override void SetNormalColorState()
            {
					transform.Find("Content/Index").GetComponent<Image>().color =
							new Color32(0x00, 0x94, 0xda, 255);
							transform.Find("Content/Text").GetComponent<Text>().color =
							new Color32(0x00, 0x94, 0xda, 255);
            }

            /// <summary>
            /// Selected and valid share the same colour, so a selected correct answer keeps its
            /// look after grading.
            /// </summary>
            public override void SetSelectedColorState()
            {
					transform.Find("Content/Index").GetComponent<Image>().color =
							new Color32(0x10, 0xcd, 0xa7, 255);
							transform.Find("Content/Text").GetComponent<Text>().color =
							new Color32(0x10, 0xcd, 0xa7, 255);
            }

            public override void SetValidColorState()
            {
					transform.Find("Content/Index").GetComponent<Image>().color =
							new Color32(0x10, 0xcd, 0xa7, 255);
							transform.Find("Content/Text").GetComponent<Text>().color =
							new Color32(0x10, 0xcd, 0xa7, 255);
            }

            public override void SetUnValidColorState()
            {
					transform.Find("Content/Index").GetComponent<Image>().color =
							new Color32(0xed, 0x14, 0x5b, 255);
							transform.Find("Content/Text").GetComponent<Text>().color =
							new Color32(0xed, 0x14, 0x5b, 255);
            }

            public void ShowCoupe(bool show)
            {
							transform.Find("Content/Coupe").gameObject.SetActive(show);
            }

			/// <summary>
			/// Index 0 gives "A" and 1 gives "B"; indices above 25 give characters past 'Z'.
			/// </summary>
			public override void SetReponseIndex(int idx)
			{
				var lettre = (char)('A' + idx);
					transform.Find("Content/Index/Text").GetComponent<Text>().text = lettre + "";
			}

    }
