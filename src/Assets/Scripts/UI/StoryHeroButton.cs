/*
 * Drives the look of a story-mode hero button. Selecting it plays a background fade, a container
 * scale-up to 1.25 and a hero colour tween forward, and deselecting plays them in reverse. Locking
 * shows the lock image at 30% alpha.
 */
using UnityEngine;
using UnityEngine.UI;

public class StoryHeroButton : MonoBehaviour {
	public Image imgLock;
	public TweenScale twnScale_container;
	public TweenPosition twnPos_hero;
	public TweenAlpha twnAlpha_bg;
	public TweenColor twnColor_hero;

	bool _isSelected = false;
	bool _isLocked = false;

	// Use this for initialization
	void Start () {
		// These durations and the scale target are set at runtime, so they override the tween
		// components' own settings.
		twnAlpha_bg.duration = 0.3f;
		twnColor_hero.duration = 0.3f;
		twnScale_container.duration = 0.1f;
		twnScale_container.to = Vector3.one * 1.25f;
	}

	// Update is called once per frame
	void Update () {
	}

	public bool isSelected{
		set{
			_isSelected = value;
			if(_isSelected){
				twnAlpha_bg.PlayForward();
				twnScale_container.PlayForward();
				twnColor_hero.PlayForward();
			}else{
				twnAlpha_bg.PlayReverse();
				twnScale_container.PlayReverse();
				twnColor_hero.PlayReverse();
			}
		}
		get{
			return _isSelected;
		}
	}

	public void PlayHeroIntro(){
		twnPos_hero.PlayFromStart();
	}

	public bool isLocked{
		set{
			_isLocked = value;
			imgLock.SetAlpha(_isLocked ? 0.3f : 0f);
		}
		get{
			return _isLocked;
		}
	}
}
