/*
 * A slot with a fixed activity that holds at most one egg and passes its per-frame update on; the
 * egg itself calls SetHatchimal and RemoveHatchimal.
 */
using UnityEngine;

public class EggSittingLocator : MonoBehaviour 
{
	[SerializeField]
	private MinigameEggSitting.ActivityType activity;
    public MinigameEggSitting.ActivityType Activity => activity;
     
	private EggSittingHatchimal myHatchimal;

	public EggSittingHatchimal MyHatchimal => myHatchimal;
    /// <summary>
    /// Unity's overloaded == means a destroyed egg also counts as free.
    /// </summary>
    public bool IsFree => myHatchimal == null;

    public void UpdateHatchimal(float _dTime)
	{
        // This also skips an egg that destroyed itself after finishing and so left a stale
        // reference here.
        if(!myHatchimal)
        {
            return;
        }

		myHatchimal.UpdateHatchimal(_dTime);
	}
	public void RemoveHatchimal()
	{
		myHatchimal = null;
	}

	public void SetHatchimal(EggSittingHatchimal _hatchimal)
	{
		myHatchimal = _hatchimal;
	}
}
