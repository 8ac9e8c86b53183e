/*
 * A row for one saved login: Init keeps the details and shows their world name, and pressing it
 * asks the title screen to view that world.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_AccountListEntry : MonoBehaviour
{
	public UILocLabelBase usernameLabel;

	public PlayFabManager.PlayFabLoginDetails LoginDetails { get; private set; }

	public void Init(PlayFabManager.PlayFabLoginDetails _details)
	{
		LoginDetails = _details;
		usernameLabel.SetTextDirectly(_details.worldName);
	}

    public void OnPressed()
    {
        UIMaster.TitleScreen.ViewWorld(LoginDetails);
    }
}
