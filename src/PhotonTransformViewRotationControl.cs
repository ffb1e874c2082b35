/*
 * Holds the last rotation received over a Photon stream and moves a local rotation toward it each
 * frame, following the model's interpolation option. OnPhotonSerializeView sends the current
 * rotation when the stream is writing and stores the incoming one when it is reading. GetRotation
 * is then called once per frame with the object's current rotation and returns the rotation to
 * apply.
 */
using UnityEngine;
 
public class PhotonTransformViewRotationControl
{
    private PhotonTransformViewRotationModel m_Model;
 
    /// <summary>Internally used to smooth well.</summary>
    private Quaternion m_NetworkRotation;
 
    public PhotonTransformViewRotationControl(PhotonTransformViewRotationModel model)
    {
        m_Model = model;
    }
 
    public Quaternion GetRotation(Quaternion currentRotation)
    {
        switch (m_Model.InterpolateOption)
        {
            // Unknown options act like Disabled and snap straight to the received rotation.
            default:
            case PhotonTransformViewRotationModel.InterpolateOptions.Disabled:
                return m_NetworkRotation;
            case PhotonTransformViewRotationModel.InterpolateOptions.RotateTowards:
                // The speed is in degrees per second; for example, 180 with a deltaTime of 0.02
                // turns at most 3.6 degrees this frame.
                return Quaternion.RotateTowards(currentRotation, m_NetworkRotation, m_Model.InterpolateRotateTowardsSpeed * Time.deltaTime);
            case PhotonTransformViewRotationModel.InterpolateOptions.Lerp:
                // The factor is speed times deltaTime; for example, 5 × 0.02 = 0.1 covers 10% of
                // the remaining gap, and Lerp clamps the factor to 1.
                return Quaternion.Lerp(currentRotation, m_NetworkRotation, m_Model.InterpolateLerpSpeed * Time.deltaTime);
        }
    }
 
    public void OnPhotonSerializeView(Quaternion currentRotation, PhotonStream stream, PhotonMessageInfo info)
    {
        // When disabled, nothing is written to the stream and nothing is read from it.
        if (m_Model.SynchronizeEnabled == false)
        {
            return;
        }
 
        if (stream.isWriting == true)
        {
            stream.SendNext(currentRotation);
        }
        else
        {
            m_NetworkRotation = (Quaternion)stream.ReceiveNext();
        }
    }
}
