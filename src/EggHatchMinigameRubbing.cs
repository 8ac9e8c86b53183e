/*
 * Runs the rubbing step: while the pointer is held over the egg collider, screen movement between
 * frames is scaled by frame time and summed until a set total finishes the minigame. Each rub also
 * drives the egg's spring wobble, the rub particles and a looping sound. A saturation value rises
 * and falls with rubbing and switches the camera's Rubbing state. Without rubbing, the egg springs
 * back and the inactivity cue counts up.
 */
using UnityEngine;

public class EggHatchMinigameRubbing : EggHatchMinigame
{
    float rubbingBeforeCompletion;
    float totalRubbingDone;

    bool isDragging;

    float rubThreshold = 1f;
    float rubSaturationSpeed = 0.75f;
    float rubSaturation;
    float eggRollDamp;
    bool firstRub = true;

    Camera mainCam;
    EggHatchingArt egg;

    Collider eggCollider;
    Animator eggAnimator;

    Vector3 lastMousePos = Vector3.zero;
    Vector3 currentMousePos;
    Ray ray;

    RaycastHit hitInfo;

    float timeSinceMovement = 1f;

    // Constructor
    public EggHatchMinigameRubbing(MinigameHatching _manager, Camera _cam, Collider _collider, float _rubbingBeforeCompletion, float _eggRollDamp, EggHatchingArt _egg)
    {
        manager = _manager;
        mainCam = _cam;
        egg = _egg;

        eggRollDamp = _eggRollDamp;
        // Starts with a damp of 10 and swaps to the configured damp on the first real rub below.
        egg.SetRollDamp(10);

        firstRub = true;
        
        eggCollider = _collider;

        rubbingBeforeCompletion = _rubbingBeforeCompletion;
    }

    public override void StartMinigame()
    {
        base.StartMinigame();

        eggCollider.enabled = true;
    }

    #region Update Method
    public override void UpdateMinigame(float _dTime)
    {
        // Rub amounts and saturation use Time.deltaTime; _dTime goes only to the base hook,
        // inactivity and RollEgg.
        float dTime = Time.deltaTime;

        if(!isDragging && Input.GetMouseButtonDown(0))
        {
            isDragging = true;
        }
        else if(isDragging && !Input.GetMouseButton(0))
        {
            isDragging = false;
            // Vector3.zero marks that no earlier point exists, so the first held frame after a
            // release only records a point.
            lastMousePos = Vector3.zero;
        }

        base.UpdateMinigame(_dTime);

        bool rubbed = false;
        // Transform input into 3D position
        if(Input.GetMouseButton(0))
        {
            currentMousePos = Input.mousePosition;
            ray = mainCam.ScreenPointToRay(currentMousePos);
            
            ray.direction *= 100f;
            Debug.DrawRay(ray.origin, ray.direction, Color.red, 100f);

            if(eggCollider.Raycast(ray, out hitInfo, 100f))
            {
                // if there's a second point recorded
                if(lastMousePos != Vector3.zero)
                {
                    if(firstRub)
                    {
                        egg.SetRollDamp(eggRollDamp);
                        firstRub = false;
                    }
                    Vector3 delta = currentMousePos - lastMousePos;
                    float amt = Vector3.Magnitude(delta);
                    // Progress is pixels moved times frame time. A 50-pixel drag over a 0.016 s
                    // frame adds 0.8, so a target of 40 needs about 50 such frames.
                    totalRubbingDone += dTime * amt;

                    // Moves of one pixel or less still add progress but don't count as rubbing for
                    // sound and saturation.
                    rubbed = amt > rubThreshold;

                    egg.UpdateRubFXPos(hitInfo.point);
                    egg.SpringEgg(dTime, delta, amt);
                    

                    // Complete the minigame if we reach N rubbing
                    if (totalRubbingDone >= rubbingBeforeCompletion)
                    {
                        manager.FinishMinigame();
                        rubbed = false;
                        egg.ToggleRubFX(false);
                        // Returning here skips RollEgg and the camera update on the finishing
                        // frame.
                        return;
                    }
                    else
                    {
                        inactiveTimer = 0f;
                    }                   
                }
                if(isDragging)
                {
                    //Play Rub PFX
                    egg.ToggleRubFX(true);
                }
                
            }

            // The position is stored even when the ray misses, so the next delta is measured from
            // the last held position.
            lastMousePos = currentMousePos;
        }

        if(rubbed)
        {
            // timeSinceMovement is above zero only on the first rubbing frame after a non-rubbing
            // one, or at start when it is 1, so the idle noise fires once per burst of rubbing.
            if (timeSinceMovement > 0)
            {
                if (!AudioController.IsPlaying("Egg_Rub_Lp"))
                {
                    AudioController.Play("Egg_Rub_Lp");
                }

                AudioController.Play("Egg_IdleNoise");
            }

            timeSinceMovement = 0f;

            // Saturation rises 0.75 per second and can pass 1 for one frame before it is clamped;
            // it falls 1 per second when idle. The camera flag needs more than 0.1, about 0.13 s
            // of rubbing from zero.
            if (rubSaturation < 1f)
            {
                rubSaturation += dTime * rubSaturationSpeed;
            }
            else if (rubSaturation > 1f)
            {
                rubSaturation = 1f;
            }
        }
        else
        {
            UpdateInactivity(_dTime);

            if (rubSaturation > 0f)
            {
                rubSaturation -= dTime;
            }
            else if (rubSaturation < 0f)
            {
                rubSaturation = 0f;
            }

            rubbed = true;

            // Zero delta and zero speed let SpringEgg run the wobble timer down.
            egg.SpringEgg(dTime, MeldaRia.Consts.Vec3Zero, 0);
            timeSinceMovement += Time.deltaTime;
            // Run for 200 ms after cessation of movement
            if (timeSinceMovement > 0.2f)
            {
                rubbed = false;
                AudioController.Stop("Egg_Rub_Lp");
            }
        }

        egg.RollEgg(_dTime);

        manager.cameraAnim.SetBool("Rubbing", rubSaturation > 0.1f);

        // Rub effects go on only while dragging over the egg and go off as soon as the button is
        // released.
        if(!isDragging)
            egg.ToggleRubFX(false);
    }
    #endregion

    public override float GetMinigameProgress()
    {
        return totalRubbingDone / rubbingBeforeCompletion;
    }

    public override void StartEndMinigame()
    {
        base.StartEndMinigame();
        eggCollider.enabled = false;
        AudioController.Stop("Egg_Rub_Lp");
    }
}
