using UnityEngine;

/// Base class for displaying a popup
public class TTPopupBase : TTUIBase
{
	private bool _wasBackButtonVisibleOnOpen = true;
	protected bool _allowClose = true;
	
	protected virtual void PopupInit(bool allowClose = true)
	{
		// Turn off the HUD back button
		if (HUDScript.Instance != null)
		{
			_wasBackButtonVisibleOnOpen = HUDScript.Instance.BackButton.activeSelf;
			HUDScript.Instance.DisableBackButton();
			ScreenManager.Instance.IsPopupActive = true;
		}
		
		_allowClose = allowClose;
		
		// Raise event for input handling
		ScreenManager.RaiseScreenChange();
	}
	
	void OnDestroy()
	{
	}
	
	void Update()
	{
		// See if Back / ESC was pressed
		if (Input.GetKeyUp(KeyCode.Escape) && _allowClose == true)
		{
			ClosePopup();
		}
	}
	
	public virtual void ClosePopup()
	{
		ScreenManager.Instance.IsPopupActive = false;
		
		if (HUDScript.Instance != null && _wasBackButtonVisibleOnOpen == true)
		{
			HUDScript.Instance.EnableBackButton();
		}
		
		Destroy(gameObject);
	}
}
