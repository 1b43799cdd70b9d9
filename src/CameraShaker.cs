using UnityEngine;

public class CameraShaker : MonoBehaviour
{
    #region Properties
    /// Transform of the camera to shake. Grabs the gameObject's transform
    /// if null.
    public Transform camTransform;

    /// How long the object should shake for.
    public float shakeDuration = 0f;

    /// Amplitude of the shake. A larger value shakes the camera harder.
    public float shakeAmount = 0.7f;
    public float fadeFactor = 1f;
    public float decreaseFactor = 1f;

    Vector3 originalPos;
    float shakeTimeLeft;
    float currentShakeAmount;
    #endregion

    #region Unity Lifecycle
    void Awake()
    {
        if (camTransform == null)
        {
            camTransform = GetComponent(typeof (Transform)) as Transform;
        }
    }

    /// <summary>
    /// Each enable starts a new shake from the current position, which OnDisable restores.
    /// </summary>
    void OnEnable()
    {
        originalPos = camTransform.localPosition;
        shakeTimeLeft = shakeDuration;
        currentShakeAmount = shakeAmount;
    }

    void OnDisable()
    {
        camTransform.localPosition = originalPos;
    }

    void Update()
    {
        if (shakeTimeLeft > 0.0f)
        {
            // The offset stays within radius currentShakeAmount, which shrinks at fadeFactor per
            // second while shakeTimeLeft counts down at decreaseFactor.
            camTransform.localPosition = originalPos + Random.insideUnitSphere*currentShakeAmount;
            if (currentShakeAmount > 0)
                currentShakeAmount -= Time.deltaTime*fadeFactor;

            shakeTimeLeft -= Time.deltaTime*decreaseFactor;
        }
        else
        {
            shakeTimeLeft = 0f;
            camTransform.localPosition = originalPos;
        }
    }
    #endregion
}
