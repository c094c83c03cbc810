/*
 * At Start, adds end-of-clip animation events to the gallop and gallop_whip clips of this object's
 * Animation component, unless the clip (an asset shared by every boat using it and kept across scene
 * loads) already holds them. Each gallop loop end raises the static OnRunLoop, which is shared by every
 * instance. Each whip end advances a counter that resets after a random threshold.
 */
using UnityEngine;

public class UserHorseAnimListener : MonoBehaviour
{
	public delegate void RunLoopHandler();

	public static event RunLoopHandler OnRunLoop;

	// Call this instead of invoking the event directly.
	public static void RaiseRunLooped(){
		if(OnRunLoop != null){
			OnRunLoop();
		}
	}

	private Animation _animation;
	private int _numWhips = 0;
	private int _maxWhips=6;



	// Use this for initialization
	void Start () {
		_animation = GetComponent<Animation>();
		CreateEvents();
	}

	private void CreateEvents(){
		AnimationEvent e = new AnimationEvent();
		// Setting the event time to the clip length fires it once per pass, at the very end.
		e.time = _animation["gallop"].clip.length;
		e.functionName = "OnHorseRunLoop";
		e.messageOptions = SendMessageOptions.DontRequireReceiver;
		
		if(!System.Array.Exists(_animation["gallop"].clip.events, x => x.functionName == e.functionName))
			_animation["gallop"].clip.AddEvent(e);

		AnimationEvent w = new AnimationEvent();
		w.time = _animation["gallop_whip"].clip.length;
		w.functionName = "OnHorseWhipEnd";
		w.messageOptions = SendMessageOptions.DontRequireReceiver;
		
		if(!System.Array.Exists(_animation["gallop_whip"].clip.events, x => x.functionName == w.functionName))
			_animation["gallop_whip"].clip.AddEvent(w);
	}
	
	public void OnHorseRunLoop(){
		RaiseRunLooped();
	}

	public void OnHorseWhipEnd(){
		_numWhips++;
		if(_numWhips >= _maxWhips){
			_numWhips=0;
			// Int Random.Range excludes 8, so the next threshold is 3 to 7 whips.
			_maxWhips=Random.Range(3,8);
		}
	}
}
