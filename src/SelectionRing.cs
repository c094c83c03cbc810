/*
 * Keeps a translucent ring sprite spinning and hides it instantly by zero scale, or grows it back
 * over a quarter second.
 */
using UnityEngine;

using DG.Tweening;

public class SelectionRing : MonoBehaviour {

	private Vector3 _rotVec;

	private UISprite _sp;

	void Awake()
	{
		_sp = gameObject.GetComponent<UISprite>();
		_rotVec = new Vector3(0.0f,0.0f,-360.0f);
	}

	void Start()
	{
		_sp.alpha = 0.33f;
		// -1 loops repeat forever, and the linear ease keeps each ten-second full turn at a steady
		// speed.
		transform.DORotate(_rotVec,10.0f,RotateMode.FastBeyond360).SetLoops (-1,LoopType.Restart).SetEase(Ease.Linear);
	}

	public void HideRing()
	{
		transform.localScale = Vector3.zero;
	}

	public void ShowRing()
	{
		transform.localScale = Vector3.zero;
		transform.DOScale(Vector3.one,0.25f).SetEase (Ease.OutSine);
	}


	void Update () 
	{
	
	}
}
