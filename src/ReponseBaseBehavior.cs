/*
 * Base component for answer buttons. Subclasses supply the four colour states, Reset returns the
 * button to the normal state, and SetReponseIndex does nothing unless overridden.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

    public abstract class ReponseBaseBehavior : MonoBehaviour
    {
        public abstract void SetNormalColorState();
        public abstract void SetSelectedColorState();
        public abstract void SetValidColorState();
        public abstract void SetUnValidColorState();

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        public virtual void Reset()
        {
            SetNormalColorState();
        }

        public virtual void SetReponseIndex(int idx)
        {
        }
    }
