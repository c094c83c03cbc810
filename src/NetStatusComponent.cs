/*
 * Shows a pulsing offline icon while the network tester reports no connection, checking once on
 * Start and every five seconds while visible.
 */
using UnityEngine;
using DG.Tweening;

public class NetStatusComponent : MonoBehaviour {

	public UISprite StatusIcon;
	
	private bool _isVisible = false;
	private float _elapsed = 0f;
	private bool _isOnline = true;
		
	public void Start() {
		CheckStatus();
	}

	public void SetVisibility(bool vis) {
		_isVisible = vis;
	}

	void Update() {
		if (_isVisible) {
			_elapsed += Time.deltaTime;

			if (_elapsed > 5f) {
				_elapsed = 0f;
				CheckStatus();
			}
		}
	}

	void CheckStatus() {				
		// _isOnline makes this branch run only on the change to offline, so checks made while
		// still offline don't restart the pulse tween.
		if (_isOnline && !TTNetworkTester.IsOnline()) {
			_isOnline = false;
			StatusIcon.gameObject.SetActive(true);
			StatusIcon.DOKill();

			StatusIcon.color = new Color(1f, 1f, 1f, 0.5f);
			
			// Pulse the icon's alpha
			DOTween.ToAlpha(
				()=> { return StatusIcon.color; },
				x=> { StatusIcon.color = x; },
				0f,
				1f
			).SetLoops(-1, LoopType.Yoyo).SetTarget(StatusIcon);
						
		} else if (TTNetworkTester.IsOnline()) {
			_isOnline = true;
			StatusIcon.gameObject.SetActive(false);
			StatusIcon.DOKill();
		}

	}
}
