/*
 * Turns animation clip events into static events. Start adds an end-of-clip event to the gallop
 * and gallop_whip clips of this object's Animation. Each gallop loop raises OnRunLoop.
 * OnWhipComplete is raised only after a run of whip cycles: 15 the first time, then a random 12 to
 * 20.
 */
using UnityEngine;
using System;

public class CPUHorseAnimListener : MonoBehaviour {
    /// <summary>
    /// Static, so every listener instance raises the same events; subscribers must unsubscribe
    /// themselves.
    /// </summary>
    public static event RunLoopHandler OnRunLoop;
    public delegate void RunLoopHandler();
    public static event WhipEndHandler OnWhipComplete;
    public delegate void WhipEndHandler();
    
    private Animation _animation;
    private int _numWhips = 0;
    private int _maxWhips = 15;
    
    public static void RaiseRunLooped()
    {
        if(OnRunLoop != null)
            OnRunLoop();
    }
    
    public static void RaiseWhipEnd()
    {
        if(OnWhipComplete != null)
            OnWhipComplete();
    }
    
    void Start()
    {
        // This object must have an Animation with both clips, or CreateEvents throws.
        _animation = GetComponent<Animation>();
        CreateEvents();
    }
    
    void CreateEvents()
    {
        AnimationEvent evt = new AnimationEvent();
        // Placing the event at the clip's length makes it fire at the end of every cycle.
        evt.time = _animation["gallop"].clip.length;
        evt.functionName = "OnHorseRunLoop";
        evt.messageOptions = SendMessageOptions.DontRequireReceiver;
        // Clip assets are shared, so this check stops several listeners, or repeated starts, from
        // adding duplicate events to the same clip.
        if(!Array.Exists(_animation["gallop"].clip.events, e => e.functionName == evt.functionName))
            _animation["gallop"].clip.AddEvent(evt);
        
        AnimationEvent evtWhip = new AnimationEvent();
        evtWhip.time = _animation["gallop_whip"].clip.length;
        evtWhip.functionName = "OnHorseWhipEnd";
        evtWhip.messageOptions = SendMessageOptions.DontRequireReceiver;
        if(!Array.Exists(_animation["gallop_whip"].clip.events, e => e.functionName == evtWhip.functionName))
            _animation["gallop_whip"].clip.AddEvent(evtWhip);
    }
    
    public void OnHorseRunLoop()
    {
        RaiseRunLooped();
    }
    
    public void OnHorseWhipEnd()
    {
        // For example, after the 15th whip ends the event is raised, the count goes back to 0, and
        // the next threshold might be 17.
        _numWhips++;
        if(_numWhips >= _maxWhips) {
            RaiseWhipEnd();
            _numWhips = 0;
            _maxWhips = UnityEngine.Random.Range(12, 21);
        }
    }
    
}
