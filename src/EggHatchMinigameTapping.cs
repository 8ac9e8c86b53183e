/*
 * Runs the tapping step: three tap colliders, one drawn from each row of the egg, are shown. Each
 * click ray that hits one plays tap feedback, hides and forgets that collider, and counts it. The
 * third hit asks the manager to finish.
 */
using UnityEngine;

public class EggHatchMinigameTapping : EggHatchMinigame
{
    /// <summary>
    /// Matches the three colliders that GetTapColliders returns.
    /// </summary>
    const int pointsToTouch = 3;
    int pointsTouched;

    Camera mainCam;
    EggHatchingArt egg;

    Collider[] tapPoints;

    Vector3 currentMousePos;
    Ray ray;

    RaycastHit hitInfo;

    public EggHatchMinigameTapping(MinigameHatching _manager, Camera _cam, EggHatchingArt _egg)
    {
        manager = _manager;
        mainCam = _cam;
        egg = _egg;

        egg.SetRollDamp(1);

        tapPoints = _egg.GetTapColliders();
        for (int i = 0; i < tapPoints.Length; i++)
        {
            tapPoints[i].gameObject.SetActive(true);
        }

        egg.instructionLocator.SetActive(true);
    }

    #region Start/Update
    public override void StartMinigame()
    {
        base.StartMinigame();

        AudioController.Play("Egg_TapMoment_Lp");
        AudioController.Play("Egg_TapMoment_Start");
    }

    public override void UpdateMinigame(float _dTime)
    {
        base.UpdateMinigame(_dTime);

        if (Input.GetMouseButtonDown(0))
        {
            // Transform input into 3D position
            currentMousePos = Input.mousePosition;
            ray = mainCam.ScreenPointToRay(currentMousePos);

            // Check for each tap location
            for (int i = 0; i < tapPoints.Length; i++)
            {
                // TouchCompleted sets touched colliders to null, so each point counts only once.
                if (tapPoints[i] != null)
                {
                    // One click can hit several overlapping points in this loop, and each one
                    // counts.
                    if (tapPoints[i].Raycast(ray, out hitInfo, 100f))
                    {
                        egg.OnTapSuccessful(hitInfo.point);

                        TouchCompleted(i);
                        inactiveTimer = 0f;
                    }
                }
            }
        }

        egg.RollEgg(_dTime);
    }

    private void TouchCompleted(int _index)
    {
        // The sound, haptics and hiding still run after FinishMinigame for the last point.
        if(++pointsTouched >= pointsToTouch)
        {
            manager.FinishMinigame();
        }

        AudioController.Play("Egg_TapMoment_Tap");
        Haptics.Play(HapticTypes.MediumImpact);
        manager.cameraAnim.SetTrigger("Tapped");

        tapPoints[_index].gameObject.SetActive(false);
        tapPoints[_index] = null;
    }
    #endregion

    public override float GetMinigameProgress()
    {
        // For example, 2 points touched gives 2/3, about 0.67.
        return (float)pointsTouched / pointsToTouch;
    }

    public override void StartEndMinigame()
    {
        base.StartEndMinigame();
        egg.instructionLocator.SetActive(false);

        AudioController.Stop("Egg_TapMoment_Lp");
    }
}
