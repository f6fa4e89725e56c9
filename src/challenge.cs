/*
 * Declares a Unity component holding public offset, position and texture fields, which Unity
 * serializes and shows in the Inspector, and an empty Main method.
 */
using System;
using UnityEngine;

[Serializable]
public class challenge : MonoBehaviour
{
    public bool web;
    /// <summary>
    /// Starts as an empty UnityScript array, so it holds no names until code adds some.
    /// </summary>
    private UnityScript.Lang.Array friendNames = new UnityScript.Lang.Array();
    private Global global;
    public float offset;
    public float startOffset;
    public float startY;
    public float currentOffset;
    public Texture background;
    public Texture bgBorder;
    private float maxOffset;

    public virtual void Main()
    {
    }
}
