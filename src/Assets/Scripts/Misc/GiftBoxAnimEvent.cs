/*
 * Handles a gift box's animation callbacks. StartCharging plays the charging animation, disables
 * the box's button and blocks keys. OnOpenTop flings the lid with a random impulse and spin
 * mirrored left or right, fades it, and shows the flare over the box. After 0.9 s it freezes the
 * lid, shows the gift popup for packId and unblocks keys. Idle restores the lid for the next use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GiftBoxAnimEvent : MonoBehaviour
{
	public ParticleSystem effectOpen;
	public Animator anim;
	public Image imgTop;
	public Rigidbody2D rigTop;
	public int packId = -1;
	
	public void OnOpenTop()
	{
		AudioManager.instance.Play(GUIManager.instance.formGift.acGiftOpenFinish);
		// One random sign mirrors both the sideways force and the torque, so the lid flies and
		// spins the same way.
		float xFactor = UnityEngine.Random.value > 0.5f ? 1 : -1;
		rigTop.gravityScale = 150.0f;
		// Mostly upward impulse, with 0.1 to 0.3 sideways, scaled by a random 500 to 650.
		rigTop.AddForce(new Vector2(UnityEngine.Random.Range(0.1f, 0.3f) * xFactor, 1.0f) * UnityEngine.Random.Range(500, 650), ForceMode2D.Impulse);
		rigTop.AddTorque(UnityEngine.Random.Range(-30, -90) * xFactor);
		imgTop.CrossFadeAlpha(0.0f, 0.7f, true);
		if (effectOpen != null)
			effectOpen.Play(true);
		
		GUIManager.instance.formGift.twnAlpha_flare.transform.parent.position = transform.position;
		GUIManager.instance.formGift.twnAlpha_flare.gameObject.SetActive(true);
		GUIManager.instance.formGift.twnAlpha_flare.PlayFromStart();
		
		StartCoroutine(QueuePopUp());
	}
	
	IEnumerator QueuePopUp()
	{
		yield return new WaitForSeconds(0.9f);
		// Stops the lid's physics once the popup is due, so it does not keep falling.
		rigTop.gravityScale = 0.0f;
		rigTop.velocity = Vector2.zero;
		rigTop.angularVelocity = 0.0f;
		GUIManager.instance.popUpGift.Show(packId);
		
		GUIManager.instance.DisableKeys(false);
	}

	public void StartCharging()
	{
		anim.Play("StartCharging");
		transform.parent.GetComponent<Button>().interactable = false;
		GUIManager.instance.DisableKeys(true);
		AudioManager.instance.Play(GUIManager.instance.formGift.acGiftOpen);
	}
	
	public void Idle()
	{
		anim.Play("Idle");
		rigTop.gravityScale = 0.0f;
		rigTop.velocity = Vector2.zero;
		rigTop.angularVelocity = 0.0f;
		// Puts the lid back to its resting position and rotation, undoing the throw.
		rigTop.GetComponent<RectTransform>().anchoredPosition = new Vector3(-1, 64.5f, 0);
		rigTop.transform.localRotation = Quaternion.identity;
		imgTop.SetAlpha(1.0f);
		imgTop.gameObject.SetActive(false);
		imgTop.gameObject.SetActive(true);
	}

	void Start()
	{
	}

	void Update()
	{
	}
}
