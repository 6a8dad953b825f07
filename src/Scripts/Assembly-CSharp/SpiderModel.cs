/*
 * A ground monster that walks left and right at a fixed speed and turns back at walls and ledges
 * until it is hit. Once hit it falls under gravity and is removed on deactivation. PlayAnimation
 * sets the waiting, boss and meanBoss flags, and Move reads them on every step. Damage marks the
 * spider dead. The nested view reads the dead flag and the horizontal velocity each frame to
 * choose a sprite and its flip.
 */
using UnityEngine;

public class SpiderModel : MonsterModel{
	/// <summary>
	/// Half of this width, 0.86249995, is the offset GetHitbox and the edge probes in Move use, so
	/// the spider is centred on position.x.
	/// </summary>
	public const float SPIDER_WIDTH=1.7249999f;
	public const float SPIDER_HEIGHT=0.99f;

	public bool facingRight;
	public bool waiting;
	public bool boss;
	public bool meanBoss;

	public SpiderModel(LevelModel level,float startX,float startY):base(level,startX,startY){
		dead=false;
		
		type="spider";
		
		shadowScale=1.5f;
	}
	
	public override void Damage(Pow pow){
		if(!dead){
			// A mean boss ignores any hit of damage 1 or less: it only plays a clink and stays
			// alive.
			if(meanBoss && pow.damage<=1f){
				SoundManager.PlaySound(this.level.gm.soundManager.metalClinkSound,this.view.audioSource,0.9f,1f,0.95f,1.05f,true,this.position);
				return;
			}
			PlayDamageSound();
			// Knockback is 75% of the hit's force, and Move's dead branch then adds gravity to it.
			this.velocity.x=pow.xforce*0.75f;
			this.velocity.y=pow.yforce*0.75f;
			dead=true;
		}
	}

	public override void Draw(){
		this.view=new SpiderView(this,this.position.x,this.position.y);
	}

	public override Rect GetHitbox(){
		Rect result=new Rect(this.position.x-0.86249995f,this.position.y,SpiderModel.SPIDER_WIDTH,SpiderModel.SPIDER_HEIGHT);
		return result;
	}

	public override void Move(bool blockControls){
		// Converts frame time into fixed-step units. For example, a 0.01 s frame with a 0.02 s
		// fixed step gives 0.5.
		float deltaTimeRate=Time.deltaTime/Time.fixedDeltaTime;
		if(!this.dead){
			// A living spider has no vertical motion, so it never falls off anything.
			this.velocity.y=0f;
			if(!this.waiting){
				if(this.facingRight){
					this.velocity.x=3f;
				}else{
					this.velocity.x=-3f;
				}
				// A mean boss paces at 12 instead of 3.
				if(this.meanBoss){
					this.velocity.x*=4f;
				}
				// Each side is probed 0.05 beyond the hitbox edge. A point 0.2 above the feet
				// finds a wall, and a point 0.3 below finds floor, so no floor there counts as a
				// ledge.
				bool wallLeft=this.level.tiles.getObstacle(this.position.x-0.86249995f-0.05f,this.position.y+0.2f,false,true,false);
				bool ledgeLeft=!this.level.tiles.getObstacle(this.position.x-0.86249995f-0.05f,this.position.y-0.3f,false,true,false);
				bool wallRight=this.level.tiles.getObstacle(this.position.x+0.86249995f+0.05f,this.position.y+0.2f,false,true,false);
				bool ledgeRight=!this.level.tiles.getObstacle(this.position.x+0.86249995f+0.05f,this.position.y-0.3f,false,true,false);
				// A turn resets speed to the plain 3 even for a mean boss, and the next Move call
				// multiplies it by 4 again in the new direction.
				if(this.velocity.x<0f){
					if(wallLeft||ledgeLeft){
						this.facingRight=true;
						this.velocity.x=3f;
					}
				}else if(this.velocity.x>0f){
					if(wallRight||ledgeRight){
						this.facingRight=false;
						this.velocity.x=-3f;
					}
				}
			}
		}else{
			// Falls at 0.75 per fixed step, down to a cap of -14.
			this.velocity.y-=1f*deltaTimeRate*0.75f;
			if(this.velocity.y<-14f){
				this.velocity.y=-14f;
			}
		}
		this.FixedUpdateMovement();
	}

	public override void OnDamageChris(){
	}

	/// <summary>
	/// "Wait" freezes the spider in place. "Boss" and "MeanBoss" release it. Other names do
	/// nothing, and "Boss" does not clear an earlier meanBoss.
	/// </summary>
	public override void PlayAnimation(string animationName){
		if(animationName=="Wait"){
			this.waiting=true;
			this.velocity=new Vector2(0f,0f);
		}else if(animationName=="Boss"){
			this.boss=true;
			this.waiting=false;
		}else if(animationName=="MeanBoss"){
			this.boss=true;
			this.meanBoss=true;
			this.waiting=false;
		}
	}

	public override void Deactivate(){
		base.Deactivate();
		// Only a dead spider is removed. Killing a boss also starts the level's victory script.
		if(this.dead){
			this.level.RemoveMonster(this);
			if(this.boss){
				this.level.StartVictoryScript();
			}
		}
	}

	public override MonsterModel.Sharpness GetSharpness(){
		return MonsterModel.Sharpness.SHARP;
	}

	public override float GetDamageToChrisLevel(){
		if(this.meanBoss){
			return 24f;
		}
		return base.GetDamageToChrisLevel();
	}

	private class SpiderView : MonsterView{
		private float frame;
		private float TurnTimer;

		public SpiderView(MonsterModel monsterModel,float startX,float startY):base(monsterModel,startX,startY){
		}
		
		public override void Update(){
			float deltaTimeRate=Time.deltaTime/Time.fixedDeltaTime;
			this.monsterPrefab.transform.position=monsterModel.GetInterpolatedUpdatePosition();
			Vector3 position=this.monsterPrefab.transform.position;
			this.monsterPrefab.transform.position=position;
			// The dead sprite is flipped by knockback direction, the opposite way from the walking
			// flip.
			if(this.monsterModel.IsDead()){
				this.spriteRenderer.sprite=this.monsterModel.level.gm.spriteManager.spider[4];
				if(this.monsterModel.velocity.x<0f){
					this.spriteRenderer.flipX=false;
				}else{
					this.spriteRenderer.flipX=true;
				}
			}else{
				// The frame counter runs in fixed-step units and wraps at 24. Each 3-unit slot
				// picks a walk sprite: 0 to 3, then 6 to 9. For example, frame 13.5 shows
				// spider[6].
				this.frame+=deltaTimeRate;
				if(this.frame>24f){
					this.frame-=24f;
				}
				if(this.frame<3f){
					this.spriteRenderer.sprite=this.monsterModel.level.gm.spriteManager.spider[0];
				}else if(this.frame<6f){
					this.spriteRenderer.sprite=this.monsterModel.level.gm.spriteManager.spider[1];
				}else if(this.frame<9f){
					this.spriteRenderer.sprite=this.monsterModel.level.gm.spriteManager.spider[2];
				}else if(this.frame<12f){
					this.spriteRenderer.sprite=this.monsterModel.level.gm.spriteManager.spider[3];
				}else if(this.frame<15f){
					this.spriteRenderer.sprite=this.monsterModel.level.gm.spriteManager.spider[6];
				}else if(this.frame<18f){
					this.spriteRenderer.sprite=this.monsterModel.level.gm.spriteManager.spider[7];
				}else if(this.frame<21f){
					this.spriteRenderer.sprite=this.monsterModel.level.gm.spriteManager.spider[8];
				}else{
					this.spriteRenderer.sprite=this.monsterModel.level.gm.spriteManager.spider[9];
				}
				// Any change of direction sets TurnTimer to 7, so sprite 5 replaces the walk cycle
				// for about 7 fixed steps.
				if(this.monsterModel.velocity.x<0f){
					if(!this.spriteRenderer.flipX){
						this.TurnTimer=7f;
					}
					this.spriteRenderer.flipX=true;
				}else{
					if(this.spriteRenderer.flipX){
						this.TurnTimer=7f;
					}
					this.spriteRenderer.flipX=false;
				}
				if(this.TurnTimer>0f){
					this.TurnTimer-=deltaTimeRate;
					if(this.TurnTimer<0f){
						this.TurnTimer=0f;
					}
					this.spriteRenderer.sprite=this.monsterModel.level.gm.spriteManager.spider[5];
				}
			}
			this.UpdateShadingAndLighting(null,null,false,false,1f);
		}
	}
}
