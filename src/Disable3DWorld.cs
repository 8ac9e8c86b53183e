/*
 * Hides the outdoor 3D world half a second after this object is enabled, and shows it again when
 * the attached Panel reports its transition off. Awake needs a Panel on the same object and throws
 * otherwise. OnDisable and Enable3DWorld both stop a hide that is still pending, so closing
 * quickly does not hide the world after it has been restored.
 */
using System.Collections;
using UnityEngine;

public class Disable3DWorld : MonoBehaviour
{
	private Panel panel = null;
	private Coroutine disableCoroutine = null;

	// ------------------------------------

	private void Awake()
	{
		panel = GetComponent<Panel>();
		if (panel == null)
		{
			throw new UnityException("Could not find panel on '" + MeldaRia.Transforms.GetFullName(transform) + "', needed by Disable script");
		}

		panel.onTransitionOff.AddListener(Enable3DWorld);
	}

	private void OnEnable()
	{
		disableCoroutine = StartCoroutine(DisableAfterDelay(0.5f));
	}

	private IEnumerator DisableAfterDelay(float _time)
	{
		yield return new WaitForSeconds(_time);

		if (GameMaster.PlayFabManager != null && GameMaster.PlacementManager.CurrentEnvironmentType == EnvironmentTypes.Outdoor)
		{
			GameMaster.PlacementManagerLandscape.Set3DWorldVisibility(false);
		}

		// Cleared so later calls can tell that no hide is pending.
		disableCoroutine = null;
	}

	private void OnDisable()
	{
		if (disableCoroutine != null)
		{
			StopCoroutine(disableCoroutine);
		}
	}

	private void Enable3DWorld()
	{
		if (disableCoroutine != null)
		{
			StopCoroutine(disableCoroutine);
		}

		if (GameMaster.PlayFabManager != null && GameMaster.PlacementManager != null && GameMaster.PlacementManager.CurrentEnvironmentType == EnvironmentTypes.Outdoor)
		{
			GameMaster.PlacementManagerLandscape.Set3DWorldVisibility(true);
		}
	}
}
