/*
 * Animates the clutter on a landscape plot clearing away when the plot unlocks. Init sorts the
 * tween targets farthest-first from this object, gives each a staggered start on a shared progress
 * timeline, hides the clutter if the plot is already unlocked, and disables the component. Unlock
 * either hides the clutter at once, or snaps the camera to the plot and calls AnimateOff, which
 * fades the cloud particles and swaps in a private grass material. After that, each UpdateArt call
 * advances UpdateTweenOff until progress reaches 1, then disables the component and hides the
 * clutter.
 */
using UnityEngine;
using MeldaRia;
using System.Collections.Generic;

public class LandscapePlotBgArt : MonoBehaviour
{
	[Header("Landscape Plot")]
	[SerializeField]
	private Landscape.GridPlotIDs plotId = Landscape.GridPlotIDs.Invalid;

	[Header("Animation")]
	[SerializeField]
	private GameObject clutter;
	[SerializeField]
	private Transform[] tweenTargets;
	[SerializeField]
	private ParticleSystem pfxClouds;
	[SerializeField]
	private ParticleSystem pfxCleared;
	[SerializeField]
	private Renderer clutterGrassRenderer;

	private int propCount = 0;
	private float tweenTime;
	private float tweenProgress;
	private float tweenTimeSpacing;
	private bool complete = false;
	private bool clearPFXPlayed = false;

	private List<TweenProp> tweenProps;

	private Material clutterGrassMat;

	private float startGrassBloatVal = 4f;
	private float endGrassBloatVal;

	private float cloudOffDuration = 0.5f;
	private float clearPFXDelay = 0.35f;

	private AnimationCurve scaleFadeOffCurve =
		new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 0f));

	private bool isUnlocking;

	public Landscape.GridPlotIDs GetPlotID {
		get { return plotId; }
	}

	private GlobalResourcesDatabase.PlotAnimData animData
	{
		get { return DataLoader.GlobalResources.plotAnimData; }
	}

	public void Init()
	{
		propCount = tweenTargets.Length;
		// The spacing makes the last target's shrink window end exactly at the end of the
		// animation: with totalAnimDuration 2, shrinkDuration 0.5 and four targets, spacing is 1.5
		// / 3 = 0.5 seconds.
		tweenTimeSpacing = (animData.totalAnimDuration - animData.shrinkDuration) / (propCount - 1);
		tweenProps = new List<TweenProp>();

		for(int i = 0; i < propCount; i++)
		{
			TweenProp tweenProp = new TweenProp();
			tweenProp.trans = tweenTargets[i];
			tweenProp.distToRoot = Vector3.Distance(tweenProp.trans.position, transform.position);

			tweenProps.Add(tweenProp);
		}

		// Sorted by descending distance, so the farthest target gets offset 0 and shrinks first,
		// and the nearest shrinks last.
		tweenProps.Sort((TweenProp tp1, TweenProp tp2) =>
			{ return tp2.distToRoot.CompareTo(tp1.distToRoot); });

		for(int i = 0; i < propCount; i++)
		{
			// Offsets are normalised to the timeline; in the example they are 0, 0.25, 0.5 and
			// 0.75, and each window is 0.5 / 2 = 0.25 wide.
			tweenProps[i].progressOffset = tweenTimeSpacing * i / animData.totalAnimDuration;
		}

		// This is a per-instance copy, so once AnimateOff assigns it, the _AlphaBloat changes
		// touch only this plot's grass.
		clutterGrassMat = Instantiate(clutterGrassRenderer.sharedMaterial);

		clutter.SetActive(
			GameMaster.PlacementManagerLandscape.GetPlotUnlockedStatus(plotId) !=
			PlacementItemLandscapePlot.PlotStates.Unlocked);

		enabled = false;
	}

	public void Unlock(bool _immediately)
	{
		if(_immediately)
		{
			clutter.SetActive(false);
			return;
		}

		GameMaster.PinchZoom.StartSnappingTo(
			GameMaster.PlacementManagerLandscape.GetPlotLocator(plotId).transform.position,
			GameMaster.PinchZoom.MinZoom);

		AnimateOff();
		// Until this is set, UpdateArt does nothing.
		isUnlocking = true;
	}

	public void UpdateArt()
	{
		if(isUnlocking)
		{
			if(complete)
			{
				enabled = false;
				clutter.SetActive(false);
			}
			else
			{
				UpdateTweenOff();
			}
		}
	}

	public void AnimateOff()
	{
		enabled = true;

		AudioController.Play("SFX_UnlockPlotAnim_Clouds");

		// Chang the PFX emission life time to match the duration
		var particles = new ParticleSystem.Particle[pfxClouds.particleCount];
		int n = pfxClouds.GetParticles(particles);
		var sol = pfxClouds.sizeOverLifetime;
		var size = sol.size;
		size.curve = scaleFadeOffCurve;
		sol.size = size;

		for(int i = 0; i < n; i++)
		{
			// Each particle keeps its remaining fraction of life while its lifetime shrinks to
			// cloudOffDuration: 3 of 6 seconds left becomes 0.25 of 0.5.
			float progress = particles[i].remainingLifetime / particles[i].startLifetime;
			particles[i].startLifetime = cloudOffDuration;
			particles[i].remainingLifetime = progress * particles[i].startLifetime;
		}

		pfxClouds.SetParticles(particles, n);
		pfxClouds.Stop();

		AudioController.Play("SFX_UnlockPlotAnim_RockSlam");

		// Stop the grass bloating
		clutterGrassRenderer.sharedMaterial = clutterGrassMat;
	}

	private void UpdateTweenOff()
	{
		//update total progress
		tweenTime += Time.deltaTime;
		// Completion depends on the curve's value reaching 1, not on elapsed time passing
		// totalAnimDuration.
		tweenProgress = animData.offProgressOverTime.Evaluate(tweenTime / animData.totalAnimDuration);

		if(tweenProgress >= 1f)		// If it's complete
		{
			tweenProgress = 1f;
			complete = true;
		}

		// Unlocked plot PFX
		if(!clearPFXPlayed && tweenProgress >= clearPFXDelay)
		{
			pfxCleared.Play();
			GameMaster.PinchZoom.ShakeCamera(animData.unlockShake, 2f);
			clearPFXPlayed = true;
		}

		for(int i = 0; i < propCount; i++)
		{
			if(tweenProps[i].complete) continue;	// Already done

			float start = tweenProps[i].progressOffset;
			float end = start + animData.shrinkDuration / animData.totalAnimDuration;

			// The value is clamped, so a target stays at local 0 before its window and at 1 after
			// it.
			float localProgress = Map(tweenProgress, start, end, 0f, 1f, true);

			if(localProgress >= 1f)
			{
				localProgress = 1f;
				tweenProps[i].complete = true;
			}

			float scale = animData.offScaleOverTime.Evaluate(localProgress);
			Vector3 setScale = Consts.Vec3One * scale;
			tweenProps[i].trans.localScale = setScale;
		}

		// The bloat moves from startGrassBloatVal toward endGrassBloatVal and reaches it when
		// progress is 1.
		clutterGrassMat.SetFloat("_AlphaBloat", Mathf.Lerp(startGrassBloatVal, endGrassBloatVal, tweenProgress));
	}

	public float Map(float x, float in_min, float in_max, float out_min, float out_max, bool clamp = false)
	{
		if(clamp)
		{
			x = Mathf.Max(in_min, Mathf.Min(x, in_max));
		}
		// A linear remap: Map(0.5, 0.2, 0.6, 0, 1, true) gives 0.3 / 0.4 = 0.75.
		return (x - in_min) * (out_max - out_min) / (in_max - in_min) + out_min;
	}

	public class TweenProp
	{
		public bool complete = false;
		public float progressOffset;
		public float distToRoot;
		public Transform trans;
	}

}
