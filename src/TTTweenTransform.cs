using UnityEngine;
using DG.Tweening;

public class TTTweenTransform : MonoBehaviour
{
    public Transform TweenFrom, TweenTo;

    public float Time, StartDelay;

    // Use this for initialization
    void Awake()
    {
        transform.position = TweenFrom.position;
        transform.DOMove(TweenTo.transform.position, Time).SetDelay(StartDelay).SetEase(Ease.InOutSine);
    }

    // Update is called once per frame
    void Update()
    {

    }
}
