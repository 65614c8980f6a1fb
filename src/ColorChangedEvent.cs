using UnityEngine;
using UnityEngine.Events;

//serializable for inspector, generic to allow being passed into coroutines without knowing the parameter as an object

[System.Serializable]
public class ColorChangedEvent : UnityEvent<Color> { }
