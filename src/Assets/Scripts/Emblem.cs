/*
 * Shows a floating particle emblem that follows a BaseCharacter. Init must run before Update uses
 * it: it loads the emblem texture by id, binds the owner, resets position and tweens, and tints
 * the particles with the owner's main color. Each frame Update eases the emblem toward a point
 * offset from the current owner. Capture hands the emblem to the owner's enemy and pulls it in
 * closer. Explode waits one second, then freezes the emblem, stops its particles and spawns a
 * pooled explosion tinted with the alive color.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Emblem : MonoBehaviour
{
	public ParticleSystemRenderer psrEmblem, psrEmblemG;
	public BaseCharacter owner;
	
	public TweenPosition twnPosH;
	public TweenPosition twnPosV;
	public ParticleSystem ps;

	public GameObject prefabExplosion;
	public string emblemId;
	public bool isDead;

	private bool isOwnerChanged;
	private GameObject effectExplosion;
	
	public TweenColor twnColor;
	public Color colorAlive, colorDead;

	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		// While the color tween runs, its current value is pushed into the particle tint every
		// frame.
		if (twnColor.enabled) {
			SetColor(twnColor.value);
		}
		
		if (isDead)
		{
			return;
		}
		
		// By default the offset is 0.7 toward the side the owner faces (the sign of localScale.x),
		// 1.5 up and 2 in z.
		Vector3 offsetPos = new Vector3(owner.transform.localScale.x > 0 ? 0.7f : -0.7f, 1.5f, 2f);
		if(isOwnerChanged)
		{
			offsetPos = Vector3.up * 0.75f;
		}
		
		Vector3 targetPos = owner.transform.position + offsetPos;
		// Each frame covers deltaTime*5 of the remaining gap, about 8% at 60 fps, so the emblem
		// eases in rather than snapping.
		transform.position = Vector3.Lerp(transform.position, targetPos, Time.deltaTime * 5f);
		
		// After a capture, emission stops once the emblem is within 1 unit of its new holder.
		if(isOwnerChanged && ps.isPlaying && Vector3.Distance(targetPos, transform.position) < 1 )
		{
			ps.Stop();
		}
	}
	
	public void Init(string id, Transform target)
	{
		emblemId = id;
		isOwnerChanged = false;
		isDead = false;
	
		psrEmblem.material.mainTexture = Resources.Load<Texture>("Prefabs/GUI/Equip/Emblem/Ingame/" + id);
		psrEmblemG.material.mainTexture = psrEmblem.material.mainTexture;
		
		owner = target.GetComponent<BaseCharacter>();
		colorAlive = owner.mainColor;
		
		transform.localPosition = new Vector3(1,1,2f);
		twnPosH.enabled = true;
		twnPosV.enabled = true;
		
		ps.Play(true);
		twnColor.enabled = false;
		SetColor(colorAlive);
	}
	
	public void Capture()
	{
		owner = owner.bcEnemy;
		isOwnerChanged = true;
	}
	
	public void Explode()
	{
		StartCoroutine(DelayExplode());
	}
	
	IEnumerator DelayExplode()
	{
		yield return new WaitForSeconds(1f);
		
		isDead = true;
		twnPosH.enabled = false;
		twnPosV.enabled = false;
		StartCoroutine(DelayStop());
		
		effectExplosion = PoolManager.GetObject(prefabExplosion);
		effectExplosion.transform.SetParent(GameManager.instance.projectileContainer);
		effectExplosion.transform.position = ps.transform.position;
		effectExplosion.GetComponent<ParticleSystem>().TintColor(colorAlive, true);
		effectExplosion.SetActive(true);
	}
	
	IEnumerator DelayStop()
	{
		yield return new WaitForSeconds(0.3f);
		ps.Stop(true);
	}
	
	public void SetColor(Color c)
	{
		ps.TintColor(c, true);
	}
}
