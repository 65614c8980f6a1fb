/*
 * A serializable UnityEvent whose listeners receive three float arguments.
 */
using UnityEngine;
using UnityEngine.Events;

public class HSVChangedEvent : UnityEvent<float, float, float> { }
