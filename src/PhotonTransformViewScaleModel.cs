/*
 * Serializable scale-sync settings. By default sync is off, the option is Disabled (the first enum
 * value), the Lerp speed is 0 and the MoveTowards speed is 1.
 */
using System;
using UnityEngine;
 
#pragma warning disable 1591 // disable warning for missing API comment.
 
[Serializable]
public class PhotonTransformViewScaleModel
{
    public enum InterpolateOptions
    {
        Disabled,
        MoveTowards,
        Lerp,
    }
 
    public bool SynchronizeEnabled;
    
    public InterpolateOptions InterpolateOption;
    
    public float InterpolateLerpSpeed;

    /// <summary>
    /// Units per second, used only by MoveTowards.
    /// </summary>
    public float InterpolateMoveTowardsSpeed = 1f;
}
