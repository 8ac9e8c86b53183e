/*
 * Animates the interior camera between zoomed-out and zoomed-in field of view and local height,
 * driving each with its own animation curve per direction. Awake publishes the component as a
 * static instance. ZoomIn runs only while zoomed out and ZoomOut only while zoomed in, and
 * isZoomedIn flips only when a coroutine finishes. Each requires the camera to be set and both
 * curves for that direction to have keys.
 */
using System.Collections;
using UnityEngine;

public class InteriorCamera : MonoBehaviour
{
    /// <summary>
    /// Set by Awake, so the most recently awakened camera becomes the instance.
    /// </summary>
    public static InteriorCamera instance;

    [Header("References")]
    [SerializeField] Camera myCam;

    [Header("Curves")]
    [SerializeField] AnimationCurve zoomInFOVCurve;
    [SerializeField] AnimationCurve zoomInHeightCurve;
    [SerializeField] AnimationCurve zoomOutFOVCurve;
    [SerializeField] AnimationCurve zoomOutHeightCurve;
    bool isZoomedIn;

    [Header("Settings")]
    [SerializeField] float outFov = 20f;
    [SerializeField] float zoomedFOV = 24f;
    [SerializeField] float outHeight = 2.4f;
    [SerializeField] float zoomedHeight = 2f;

    private void Awake()
    {
        instance = this;
    }

    public void ZoomIn()
    {
        if (!isZoomedIn && myCam && zoomInFOVCurve.keys.Length > 0 && zoomInHeightCurve.keys.Length > 0)
        {
            StartCoroutine(ZoomInCoroutine());
        }
    }

    IEnumerator ZoomInCoroutine()
    {
        // Runs for the longer curve: an FOV curve ending at 0.5 s and a height curve ending at 0.8
        // s give 0.8 s, with the FOV curve holding its last value after 0.5 s.
        float totalTime = Mathf.Max(zoomInHeightCurve.keys[zoomInHeightCurve.keys.Length - 1].time,
            zoomInFOVCurve.keys[zoomInFOVCurve.keys.Length - 1].time);

        float timer = 0f;

        // Copied once so x and z are kept and only y is written each frame.
        Vector3 camLocalPos = myCam.transform.localPosition;

        while (timer < totalTime)
        {
            // Advanced before evaluating, so the first frame is already past time zero and the
            // last frame may overshoot totalTime.
            timer += Time.deltaTime;

            // The curve value is the blend factor: 0 gives outFov and 1 gives zoomedFOV;
            // Mathf.Lerp clamps it to that range.
            myCam.fieldOfView = Mathf.Lerp(outFov, zoomedFOV, zoomInFOVCurve.Evaluate(timer));

            camLocalPos.y = Mathf.Lerp(outHeight,zoomedHeight,zoomInHeightCurve.Evaluate(timer));

            myCam.transform.localPosition = camLocalPos;

            yield return null;
        }
        isZoomedIn = true;
    }


    public void ZoomOut()
    {
        if (isZoomedIn && myCam && zoomOutFOVCurve.keys.Length > 0 && zoomOutHeightCurve.keys.Length > 0)
        {
            StartCoroutine(ZoomOutCoroutine());
        }
    }

    IEnumerator ZoomOutCoroutine()
    {
        float totalTime = Mathf.Max(zoomOutHeightCurve.keys[zoomOutHeightCurve.keys.Length - 1].time,
            zoomOutFOVCurve.keys[zoomOutFOVCurve.keys.Length - 1].time);

        float timer = 0f;

        Vector3 camLocalPos = myCam.transform.localPosition;

        while (timer < totalTime)
        {
            timer += Time.deltaTime;

            // Endpoints are reversed here, so a curve value of 1 means fully zoomed out.
            myCam.fieldOfView = Mathf.Lerp(zoomedFOV, outFov, zoomOutFOVCurve.Evaluate(timer));

            camLocalPos.y = Mathf.Lerp(zoomedHeight, outHeight, zoomOutHeightCurve.Evaluate(timer));

            myCam.transform.localPosition = camLocalPos;

            yield return null;
        }
        isZoomedIn = false;
    }
}
