/*
 * Plays numbered clips on the AnimationManager attached to the same object, either at once or
 * after a delay, and can return to clip 0 after a set time. Each Play overload sets currentClip
 * and then reaches the parameterless Play, either directly or by name through Invoke.
 */
using UnityEngine;
using System;

public class AnimClips : MonoBehaviour {

    public UnityEngine.Object[] animClips;
    public TextAsset[] textAssets;
    public int currentClip;

    private AnimationManager animationManager;
    private MapItem mapItem;
    private float defaultDuration;
	// Use this for initialization
	public void Start () {
        animationManager = gameObject.GetComponent<AnimationManager>();
        mapItem = this.transform.parent.GetComponent<MapItem>();
        AnimationType animationType = new AnimationType(ref textAssets[1]);
        // Clip length is frame count at 30 frames per second, read from textAssets[1]; 45 frames
        // gives 1.5 seconds.
        defaultDuration = animationType.GetFrames() * 1f / 30f;
	
	}
	
	public void Play(int index, float delay, float duration = 0){
        if (duration == 0)
        {
            duration = defaultDuration;
        }
        currentClip = index;
        // Drops pending Play or Play0 calls, so an earlier return to clip 0 cannot cut this clip
        // short.
        CancelInvoke();
        if (delay == 0)
        {
            Play();
        }else{
            Invoke("Play",delay);
        }
        // With delay 0.5 and duration 1.5, clip 0 resumes after 2 seconds.
        Invoke("Play0",delay+duration);
    }

    public void Play0(){
        currentClip = 0;
        Play();
    }

    public void Play(int index, float delay=0)
    {
        currentClip = index;
        CancelInvoke();
        Invoke("Play", delay);
    }

    public void Play(int index)
    {
        currentClip = index;
        Play();
    }

    public void Play()
    {
        if (animationManager != null)
        {
            animationManager.Stop();
            animationManager.currentFrame = 0;
            // Indexes below textAssets.Length use text data; higher indexes use animClips at that
            // index.
            if (textAssets.Length - 1 >= currentClip)
            {
                animationManager.SwitchAnimation(ref textAssets[currentClip]);
            }
            else
            {
                animationManager.SwitchAnimation(animClips[currentClip].name);
            }
            animationManager.Play();
        }
    }
}
