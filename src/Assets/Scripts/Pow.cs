/*
 * Holds one hit: its area, the push it gives, damage, invulnerability frames and kind flags; the
 * constructor sets all but reflected, isPropulsionKick, breaksArmor and isBounce, which stay
 * false.
 */
using UnityEngine;

public class Pow
{
	public Rect rect;
	public float xforce;
	public float yforce;
	public float damage;
	public float iframes;
	public bool charged;
	public bool defense;
	public bool reflected;
	public bool isMagic;
	public bool isPropulsionKick;
	public bool breaksArmor;
	public bool isBounce;
	public bool isMelee;
	
	public Pow(Rect rect, float xforce, float yforce, float damage, float iframes, bool charged, bool defense = false, bool isMagic = false, bool isMelee=false)
	{
		this.rect = rect;
		this.xforce = xforce;
		this.yforce = yforce;
		this.damage = damage;
		this.iframes = iframes;
		this.charged = charged;
		this.defense = defense;
		this.isMagic = isMagic;
		this.isMelee = isMelee;
	}
}
