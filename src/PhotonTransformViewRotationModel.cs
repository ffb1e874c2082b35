/*
 * Serializable settings that PhotonTransformViewRotationControl reads. By default synchronization
 * is off and rotation uses RotateTowards at 180.
 */
using System;
using UnityEngine;
 
#pragma warning disable 1591 // disable warning for missing API comment.
 
[Serializable]
public class PhotonTransformViewRotationModel
{
    public enum InterpolateOptions
    {
        Disabled,
        RotateTowards,
        Lerp,
    }
 
    public bool SynchronizeEnabled= false;

    public InterpolateOptions InterpolateOption = InterpolateOptions.RotateTowards;
 
    /// <summary>
    /// Degrees per second, used only by RotateTowards.
    /// </summary>
    public float InterpolateRotateTowardsSpeed = 180f;
    
    /// <summary>
    /// Multiplied by deltaTime to give the Lerp factor.
    /// </summary>
    public float InterpolateLerpSpeed = 5f;
}
