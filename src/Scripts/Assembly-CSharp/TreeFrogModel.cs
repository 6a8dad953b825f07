/*
 * A hopping monster that alternates between two states. While ATTACKING it sits still and counts
 * AttackTimer down, and a tongue hitbox is briefly live. At zero it switches to JUMPING and leaps
 * toward the player, falling under gravity until it lands on floor and attacks again. The
 * countdown starts only after the frog has been inside the camera once. Through PlayAnimation,
 * "Portal" freezes it and makes it immune to damage and unable to hurt the player. The nested view
 * picks sprites from the state, the vertical speed and timer thresholds tied to MaxAttackTimer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TreeFrogModel : MonsterModel{
	/// <summary>
	/// Half of this width, 0.82500005, is the side offset used by the hitbox and all tile probes.
	/// </summary>
	public const float TREE_FROG_WIDTH=1.6500001f;
	public const float TREE_FROG_HEIGHT=1.21f;

	public bool facingRight;
	/// <summary>
	/// Counts down in fixed-step units from MaxAttackTimer. The tongue hitbox exists only while the
	/// timer is between 14 and 18.
	/// </summary>
	public float AttackTimer;
	public float MaxAttackTimer=98f;
	/// <summary>
	/// Holds one placeholder Rect so GetMonsterPows can return the same list each call. Because
	/// Rect is a struct, the updated tonguePow must be written back into index 0.
	/// </summary>
	private List<Rect> pows=new List<Rect>();
	private Rect tonguePow;
	private bool hasBeenSeen;
	private bool isPortal;
	/// <summary>
	/// Defaults to JUMPING, the first enum member, so a new frog falls until it first lands.
	/// </summary>
	public TreeFrogModel.BehaviorStates behaviorState;

	public TreeFrogModel(LevelModel level,float startX,float startY):base(level,startX,startY){
		dead=false;
		
		type="tree_frog";
		
		shadowScale=1.5f;


		this.pows.Add(this.tonguePow);
	}

	public override void Damage(Pow pow){
		if(this.isPortal){
			return;
		}
		if(!dead){
			PlayDamageSound();
			this.velocity.x=pow.xforce*0.75f;
			this.velocity.y=pow.yforce*0.75f;
			dead=true;
		}
	}

	public override void Draw(){
		this.view=new TreeFrogView(this,this.position.x,this.position.y);
	}

	public override Rect GetHitbox(){
		float hitboxY=this.position.y;
		// Both branches add 1.32, so a jumping frog's hitbox is raised whenever vertical speed is
		// above -8, and sits at its feet only when falling faster.
		if(this.behaviorState==TreeFrogModel.BehaviorStates.JUMPING){
			if(this.velocity.y>5f){
				hitboxY+=1.32f;
			}else if(this.velocity.y>-8f){
				hitboxY+=1.32f;
			}
		}
		Rect result=new Rect(this.position.x-0.82500005f,hitboxY,TreeFrogModel.TREE_FROG_WIDTH,TreeFrogModel.TREE_FROG_HEIGHT);
		return result;
	}

	public override void Move(bool blockControls){
		float deltaTimeRate=Time.deltaTime/Time.fixedDeltaTime;
		// Portal mode zeroes velocity and returns before FixedUpdateMovement, so the frog does not
		// move at all.
		if(this.isPortal){
			this.velocity=new Vector2(0f,0f);
			return;
		}
		if(!this.dead){
			// Once set, this flag is never cleared, which lets the attack countdown run from then
			// on.
			if(this.level.IsInCameraStrict(this,0f,0f,0f,0f)){
				this.hasBeenSeen=true;
			}
			if(this.behaviorState==TreeFrogModel.BehaviorStates.JUMPING){
				bool wallLeft=this.level.tiles.getObstacle(this.position.x-0.82500005f-0.05f,this.position.y+0.2f,false,true,false);
				bool wallRight=this.level.tiles.getObstacle(this.position.x+0.82500005f+0.05f,this.position.y+0.2f,false,true,false);
				if(this.facingRight){
					this.velocity.x=5f;
				}else{
					this.velocity.x=-5f;
				}
				// Jump gravity is 1 per fixed step with a -14 cap, stronger than the 0.75 used
				// after death.
				this.velocity.y-=1f*deltaTimeRate;
				if(this.velocity.y<-14f){
					this.velocity.y=-14f;
				}
				// When moving into a wall, the frog snaps against it. With tileWidth 1 and x 4.7
				// facing left, x becomes 4 + 0.825 + 0.1 = 4.925. Facing right with x 4.3, x
				// becomes 5 - 0.825 - 0.1 = 4.075.
				if(!this.facingRight&&wallLeft){
					this.velocity.x=0f;
					this.position.x=(float)(((int)Math.Floor((double)(this.position.x/(base.level.tiles.tileWidth))))*(base.level.tiles.tileWidth))+0.82500005f+0.1f;
				}else if(this.facingRight&&wallRight){
					this.velocity.x=0f;
					this.position.x=(float)((((int)Math.Floor((double)(this.position.x/(base.level.tiles.tileWidth))))+1)*(base.level.tiles.tileWidth))-TreeFrogModel.TREE_FROG_WIDTH*0.5f-0.1f;
				}
				bool floorLeft=this.level.tiles.getObstacle(this.position.x-0.82500005f-0.05f,this.position.y-0.1f,false,true,false);
				bool floorRight=this.level.tiles.getObstacle(this.position.x+0.82500005f+0.05f,this.position.y-0.1f,false,true,false);
				// Landing counts only while descending, so floor probes hit on the way up are
				// ignored.
				if(floorLeft||floorRight){
					if(this.velocity.y<0f){
						this.velocity.x=0f;
						this.velocity.y=0f;
						this.behaviorState=TreeFrogModel.BehaviorStates.ATTACKING;
						this.AttackTimer=this.MaxAttackTimer;
						if(this.level.chris.position.x>this.position.x){
							this.facingRight=true;
						}else{
							this.facingRight=false;
						}
						float landingY=this.position.y;
						// For y at or below 0, landingY climbs a unit at a time while floor is
						// still found under it. Y then snaps to ceil(landingY - 0.1) - 1 + 0.05.
						// For example, y -3.3 with floor under it but none under -2.3 ends at
						// -2.95. For y 5.2 the loop is skipped and the result is 5.05.
						while(landingY<=0f&&(this.level.tiles.getObstacle(this.position.x-0.82500005f-0.05f,landingY-0.1f,false,true,false)||this.level.tiles.getObstacle(this.position.x+0.82500005f+0.05f,landingY-0.1f,false,true,false))){
							landingY+=1f;
						}
						this.position.y=(float)((int)Math.Ceiling((double)(landingY-0.1f))-1)+0.05f;
						TilesModel.TileSoundClass soundClass=this.level.tiles.getSoundClass(this.position.x,this.position.y-0.5f);
						// The landing sound is chosen from the surface half a unit below the feet.
						SoundManager.PlaySound(this.level.gm.soundManager.GetLandSound(soundClass),this.view.audioSource,0.45f,0.6f,0.8f,1.2f,true,this.position);
					}
				}
				bool ceilingLeft=this.level.tiles.getObstacle(this.position.x-0.82500005f-0.05f,this.position.y+TreeFrogModel.TREE_FROG_HEIGHT+0.1f,false,true,false);
				bool ceilingRight=this.level.tiles.getObstacle(this.position.x+0.82500005f+0.05f,this.position.y+TreeFrogModel.TREE_FROG_HEIGHT+0.1f,false,true,false);
				// A ceiling cancels only upward speed, so the frog drops straight back down.
				if(ceilingLeft||ceilingRight){
					if(this.velocity.y>0f){
						this.velocity.y=0f;
					}
				}
			}else if(this.behaviorState==TreeFrogModel.BehaviorStates.ATTACKING){
				this.velocity.x=0f;
				this.velocity.y=0f;
				// The countdown pauses until the frog has been seen. At zero it launches at 17
				// toward the player's current side.
				if(this.AttackTimer>0f&&this.hasBeenSeen){
					this.AttackTimer-=deltaTimeRate;
					if(this.AttackTimer<=0f){
						this.AttackTimer=0f;
						this.behaviorState=TreeFrogModel.BehaviorStates.JUMPING;
						this.velocity.y=17f;
						SoundManager.PlaySound(this.level.gm.soundManager.superBounceStartSound,this.view.audioSource,0.25f,0.4f,1.7f,1.9f,true,this.position);
						if(this.level.chris.position.x>this.position.x){
							this.facingRight=true;
						}else{
							this.facingRight=false;
						}
					}else if(this.AttackTimer<=18f&&!this.view.audioSource2.isPlaying){
						SoundManager.PlaySound(this.level.gm.soundManager.whipSound,this.view.audioSource2,0.15f,0.3f,1.9f,2.1f,true,this.position);
					}
				}
			}
		}else{
			// The dead frog falls at 0.75 per fixed step, capped at -14.
			this.velocity.y-=1f*deltaTimeRate*0.75f;
			if(this.velocity.y<-14f){
				this.velocity.y=-14f;
			}
		}
		this.FixedUpdateMovement();
	}

	public override void OnDamageChris(){
	}
	
	public override void PlayAnimation(string animationName){
		if(animationName=="Portal"){
			this.isPortal=true;
		}else if(animationName=="Unportal"){
			this.isPortal=false;
		}
	}

	/// <summary>
	/// Only a dead frog is removed on deactivation.
	/// </summary>
	public override void Deactivate(){
		base.Deactivate();
		if(this.dead){
			this.level.RemoveMonster(this);
		}
	}

	public override MonsterModel.Sharpness GetSharpness(){
		return MonsterModel.Sharpness.SHARP;
	}

	/// <summary>
	/// Returns null outside ATTACKING and outside the timer window of 14 to 18. Inside the window,
	/// the tongue is a 2-wide box on the facing side, 0.4 above the feet. For example, facing left
	/// at x 10, it spans 7.175 to 9.175.
	/// </summary>
	public override List<Rect> GetMonsterPows(){
		if(this.behaviorState!=TreeFrogModel.BehaviorStates.ATTACKING){
			return null;
		}
		if(this.AttackTimer<18f && this.AttackTimer>14f){
			if(this.facingRight){
				this.tonguePow.x=this.position.x+TreeFrogModel.TREE_FROG_WIDTH*0.5f;
				this.tonguePow.y=this.position.y+0.4f;
				this.tonguePow.width=2f;
				this.tonguePow.height=TreeFrogModel.TREE_FROG_HEIGHT;
				this.pows[0]=this.tonguePow;
			}else{
				this.tonguePow.x=this.position.x-TreeFrogModel.TREE_FROG_WIDTH*0.5f-2f;
				
				this.tonguePow.y=this.position.y+0.4f;
				this.tonguePow.width=2f;
				this.tonguePow.height=TreeFrogModel.TREE_FROG_HEIGHT;
				this.pows[0]=this.tonguePow;
			}
			return this.pows;
		}
		return null;
	}

	public override bool CanHurtChris(){
		if(this.isPortal){
			return false;
		}
		return true;
	}

	
	private class TreeFrogView : MonsterView{
		private TreeFrogModel treeFrogModel;
		
		public TreeFrogView(TreeFrogModel monsterModel,float startX,float startY):base(monsterModel,startX,startY){
			this.treeFrogModel=monsterModel;
			// Draws the frog at 110% size.
			this.monsterPrefab.transform.localScale=new Vector3(1.1f,1.1f);
		}
		
		public override void Update(){
			this.monsterPrefab.transform.position=monsterModel.GetInterpolatedUpdatePosition();
			Vector3 position=this.monsterPrefab.transform.position;
			// The sprite sits 0.2 below the model position.
			position.y-=0.2f;
			this.monsterPrefab.transform.position=position;
			string overrideLightTexture=null;
			if(this.monsterModel.IsDead()){
				this.spriteRenderer.sprite=this.monsterModel.level.gm.spriteManager.treeFrog[10];
				if(this.monsterModel.velocity.x<0f){
					this.spriteRenderer.flipX=false;
				}else{
					this.spriteRenderer.flipX=true;
				}
			}else if(this.treeFrogModel.isPortal){
				this.spriteRenderer.sprite=this.monsterModel.level.gm.spriteManager.treeFrog[15];
			}else{
				if(this.treeFrogModel.facingRight){
					this.spriteRenderer.flipX=false;
				}else{
					this.spriteRenderer.flipX=true;
				}
				if(this.treeFrogModel.behaviorState==TreeFrogModel.BehaviorStates.JUMPING){
					// Speed 16 or more matches the first steps after the 17 launch, mid-air above
					// -8 uses sprite 2, and faster falls use sprite 3.
					if(this.treeFrogModel.velocity.y>=16f){
						this.spriteRenderer.sprite=this.monsterModel.level.gm.spriteManager.treeFrog[1];
					}else if(this.treeFrogModel.velocity.y>-8f){
						this.spriteRenderer.sprite=this.monsterModel.level.gm.spriteManager.treeFrog[2];
					}else{
						this.spriteRenderer.sprite=this.monsterModel.level.gm.spriteManager.treeFrog[3];
					}
				}else if(this.treeFrogModel.behaviorState==TreeFrogModel.BehaviorStates.ATTACKING){
					// The early attack thresholds scale with MaxAttackTimer. At 98,
					// extraAttackFrames is 72, giving cut points 83.6, 80.72, 54.8, 51.92 and 26.
					// Sprites 6 to 9 also use the "TreeFrogAttack1" light texture. The fixed cut
					// points from 22 down to 10 follow, and sprite 13 covers about the tongue
					// window.
					float extraAttackFrames=this.treeFrogModel.MaxAttackTimer-26f;
					if(this.treeFrogModel.AttackTimer>26f+extraAttackFrames*0.8f){
						this.spriteRenderer.sprite=this.monsterModel.level.gm.spriteManager.treeFrog[0];
					}else if(this.treeFrogModel.AttackTimer>26f+extraAttackFrames*0.76f){
						this.spriteRenderer.sprite=this.monsterModel.level.gm.spriteManager.treeFrog[6];
						overrideLightTexture="TreeFrogAttack1";
					}else if(this.treeFrogModel.AttackTimer>26f+extraAttackFrames*0.4f){
						this.spriteRenderer.sprite=this.monsterModel.level.gm.spriteManager.treeFrog[7];
						overrideLightTexture="TreeFrogAttack1";
					}else if(this.treeFrogModel.AttackTimer>26f+extraAttackFrames*0.36f){
						this.spriteRenderer.sprite=this.monsterModel.level.gm.spriteManager.treeFrog[8];
						overrideLightTexture="TreeFrogAttack1";
					}else if(this.treeFrogModel.AttackTimer>26f){
						this.spriteRenderer.sprite=this.monsterModel.level.gm.spriteManager.treeFrog[9];
						overrideLightTexture="TreeFrogAttack1";
					}else if(this.treeFrogModel.AttackTimer>22f){
						this.spriteRenderer.sprite=this.monsterModel.level.gm.spriteManager.treeFrog[11];
					}else if(this.treeFrogModel.AttackTimer>18f){
						this.spriteRenderer.sprite=this.monsterModel.level.gm.spriteManager.treeFrog[12];
					}else if(this.treeFrogModel.AttackTimer>14f){
						this.spriteRenderer.sprite=this.monsterModel.level.gm.spriteManager.treeFrog[13];
					}else if(this.treeFrogModel.AttackTimer>10f){
						this.spriteRenderer.sprite=this.monsterModel.level.gm.spriteManager.treeFrog[14];
					}else{
						this.spriteRenderer.sprite=this.monsterModel.level.gm.spriteManager.treeFrog[0];
					}
				}
			}
			// Passes the attack light override, or null when none was chosen this frame.
			this.UpdateShadingAndLighting(null,overrideLightTexture,false,false,1f);
		}
	}

	public enum BehaviorStates{
		JUMPING,
		ATTACKING
	}
}
