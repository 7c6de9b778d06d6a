/*
 * One recorded key hold: its button and its down and up frames.
 */
using UnityEngine;
using System;


public class MemoryEntry {

    public int up;
    public int down;
    public string button;

    public override string ToString()
    {
        return button + " at " + down + ", to " + up;
    }

    /// <summary>
    /// Compares buttons only, ignoring frames.
    /// </summary>
    public bool Equals(MemoryEntry other)
    {
        if (other == null) return false;
        return (this.button.Equals(other.button));
    }
}
