/*
 * Syncs scale over a Photon stream and smooths it locally, using its model's settings.
 * OnPhotonSerializeView sends the current scale when the stream is writing and stores the received
 * scale otherwise. GetScale runs each frame to return the scale to apply. The target starts at
 * Vector3.one, so until data arrives, Disabled returns unit scale and the other options move
 * toward it.
 */
using UnityEngine;
using ExitGames.Client.Photon;
 
public class PhotonTransformViewScaleControl
{
    private PhotonTransformViewScaleModel  m_Model;
    
    private Vector3 m_NetworkScale = Vector3.one; // used for smoothing
 
    public PhotonTransformViewScaleControl (PhotonTransformViewScaleModel model)
    {
        m_Model = model;
    }
 
    public Vector3 GetScale (Vector3 currentScale)
    {
        switch (m_Model.InterpolateOption)
        {
            default:
            case PhotonTransformViewScaleModel.InterpolateOptions.Disabled:
                return m_NetworkScale;
            case PhotonTransformViewScaleModel.InterpolateOptions.MoveTowards:
                // Moves at most speed × deltaTime in vector length; for example, 1 × 0.02 gives
                // 0.02 this frame.
                return Vector3.MoveTowards(currentScale, m_NetworkScale, m_Model.InterpolateMoveTowardsSpeed * Time.deltaTime);
            case PhotonTransformViewScaleModel.InterpolateOptions.Lerp:
                // The model's InterpolateLerpSpeed defaults to 0, which makes the factor 0 and
                // keeps the current scale unless the speed is set.
                return Vector3.Lerp(currentScale, m_NetworkScale, m_Model.InterpolateLerpSpeed * Time.deltaTime);
        }
    }
 
    public void OnPhotonSerializeView (Vector3 currentScale, PhotonStream stream, PhotonMessageInfo info)
    {
        if (m_Model.SynchronizeEnabled == false)
        {
            return;
        }
 
        if (stream.isWriting == true)
        {
            // We own this player: send the others our data
            stream.SendNext(currentScale);
        }
        else
        {
            // Network player, receive data
            m_NetworkScale = (Vector3)stream.ReceiveNext();
        }
    }
}
