/*
 * At start, slides the sun and three animals along local x over 20 or 30 seconds, the animals at a
 * linear pace, and slows each animal's gallop clip, so each Animation needs a clip named gallop.
 */
using DG.Tweening;
using UnityEngine;

public class CheesySunsetController : MonoBehaviour {

    public Animation HorseOneAnimation;
    public Animation HorseTwoAnimation;
    public Animation FoalAnimation;

    public GameObject Sunset;
    public GameObject Camera;
	// Use this for initialization
	void Start () {
        Sunset.transform.DOLocalMoveX(-.75f, 20);
        HorseOneAnimation.gameObject.transform.DOLocalMoveX(10.15f, 20).SetEase(Ease.Linear);
        HorseTwoAnimation.gameObject.transform.DOLocalMoveX(8.15f, 20).SetEase(Ease.Linear);
        FoalAnimation.gameObject.transform.DOLocalMoveX(7.15f, 30).SetEase(Ease.Linear);
        
        HorseOneAnimation["gallop"].speed = .17f;
        HorseTwoAnimation["gallop"].speed = .25f;
        FoalAnimation["gallop"].speed = .16f;
	}
	
	// Update is called once per frame
	void Update () {
        
	}
}
