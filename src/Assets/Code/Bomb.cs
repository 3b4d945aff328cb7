/*
 * Decides what a projectile does on contact by checking the tag of what it touched and its own
 * tag. Player shots damage and push enemies, and enemy shots either hit the player or are dodged.
 * Walls, corridors, objects and bosses stop any projectile. Each stopping hit goes through
 * spawnEffect, which leaves a short-lived effect and deactivates the projectile.
 */
using UnityEngine;

public class Bomb : MonoBehaviour
{
	public GameObject hitEffect;
	
	/// <summary>
	/// Drawn once in Start, so each projectile's dodge outcome is fixed: a roll of 0.15 against a
	/// DodgeChance of 0.2 means this shot is dodged.
	/// </summary>
	private float roll; //dodgeChance is spontaneous
	private bool beenDodged; //can only be dodged once
	
	private void Start()
    {
		roll = Random.value; 
    }
	protected virtual void OnTriggerEnter2D(Collider2D collision)
	{
		if(collision.gameObject.tag == "Enemy")
		{
			if(gameObject.tag =="Projectile"){
				
					// With a DoubleDamageChance of 0.25, a draw below 0.25 deals 2 damage and any
					// other draw deals 1.
					if(Random.value < PlayerStats.Instance.DoubleDamageChance){
						collision.gameObject.GetComponent<Enemy>().getHit(2);
					}else {
						collision.gameObject.GetComponent<Enemy>().getHit(1);
					}
					collision.gameObject.GetComponent<Enemy>().knockback(0.5f*transform.GetComponent<Rigidbody2D>().velocity);
				spawnEffect();
			}
		} else if(collision.gameObject.tag == "Player")
		{
			if(gameObject.tag =="EnemyProjectile"){
				if(roll > PlayerStats.Instance.DodgeChance){
					collision.gameObject.GetComponent<PlayerController>().getHit();
					spawnEffect();
				}else{
					// A dodged shot is not deactivated and keeps going; the flag stops dodge from
					// being called again if it touches the player again.
					if(!beenDodged){
						beenDodged = true;
						collision.gameObject.GetComponent<PlayerController>().dodge();
					}
				}
					
				
			} 
		} else if(collision.gameObject.tag == "Map" || collision.gameObject.tag == "Corridor")
		{
			spawnEffect();
		} else if(collision.gameObject.tag == "Object")
		{
			collision.gameObject.GetComponent<Object>().getHit(1, transform.GetComponent<Rigidbody2D>().velocity);
			spawnEffect();
		} else if(collision.gameObject.tag == "Boss")
		{
			spawnEffect();
			collision.gameObject.GetComponent<Boss>().getHit(1);
		}
	}
	public virtual void spawnEffect(){
	 	GameObject effect = Instantiate(hitEffect, transform.position, transform.rotation);
            effect.transform.Rotate(new Vector3(0,0,90));
            Destroy(effect, 0.4f);
            gameObject.SetActive(false);
	}
}
