/*
 * Serializable layout choices for comic planes: five half-screen and two wide-screen.
 */
using UnityEngine;
using System;

[Serializable]
public enum PlaneComicType {HalfScreen1,HalfScreen2,HalfScreen3,HalfScreen4,HalfScreen5,WideScreen1,WideScreen2}
