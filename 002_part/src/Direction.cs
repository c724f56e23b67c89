/*
 * Declares a serializable enum of the four screen directions.
 */
using UnityEngine;

[System.Serializable]
public enum Direction{Up,Down,Left,Right};
